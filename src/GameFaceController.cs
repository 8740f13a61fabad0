using System.Reflection;
using UnityEngine;
using RenreRia.DressOrganization;

/// <summary>
/// The character's face: a scene asks for a face update with ChanceFaceType and the request is
/// taken on the next frame, putting the current player's face values (GameData.CurrentPlayerType)
/// on the dressed face's morph channels, which are named as those values.
/// </summary>
public class GameFaceController : MonoBehaviour
{
	public enum PlayStatus
	{
		None,
		UpDate
	}

	private static GameFaceController mSharedController;

	private PlayStatus mPlayStatus = PlayStatus.None;

	public static GameFaceController SharedController
	{
		get { return mSharedController; }
	}

	public PlayStatus ChanceFaceType
	{
		set { mPlayStatus = value; }
	}

	void Awake()
	{
		mSharedController = this;
	}

	void Update()
	{
		if (mPlayStatus == PlayStatus.UpDate) {
			mPlayStatus = PlayStatus.None;
			UpdateFace();
		}
	}

	/// <summary>
	/// Gives the current player the face values of the role type (those named after it, e.g. BiZi:
	/// bizishang, bizixia, ...) of the player preset at pIndex, and shows them on the face.
	/// </summary>
	public void SetTypeMegaMorph(RoleTypes pType, int pIndex)
	{
		GameData data = GameData.SharedData;
		GamePlayerDataModel player = data.CurrentPlayerDatas(data.CurrentPlayerType);
		GamePlayerDataModel source = data.RolePlayerPresets()[pIndex];
		string prefix = pType.ToString().ToLower();
		foreach (FieldInfo field in typeof(GamePlayerDataModel).GetFields()) {
			if (field.FieldType == typeof(float) && field.Name.StartsWith(prefix)) {
				field.SetValue(player, field.GetValue(source));
			}
		}
		UpdateFace();
	}

	private void UpdateFace()
	{
		SkinnedMeshRenderer face;
		if (!TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers.TryGetValue("face", out face) || face == null) {
			return;
		}
		MegaMorph morph = face.GetComponent<MegaMorph>();
		GamePlayerDataModel player = GameData.SharedData.CurrentPlayerDatas(GameData.SharedData.CurrentPlayerType);
		for (int i = 0; i < morph.channels.Count; i++) {
			FieldInfo field = typeof(GamePlayerDataModel).GetField(morph.channels[i].name);
			if (field != null) {
				morph.SetPercent(i, (float)field.GetValue(player));
			}
		}
	}
}
