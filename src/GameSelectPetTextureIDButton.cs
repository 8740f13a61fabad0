/*
 * A pet-selection button that swaps paired textures when selected, enlarges while pressed and
 * shows a lock marker from the game data's pet unlock flag. Start registers OnButtonClicked for
 * NGUI press events and records the starting scale. Press and release both invoke mClickEvent
 * first, so listeners run even when the button is locked.
 */
using UnityEngine;

public class GameSelectPetTextureIDButton : MonoBehaviour, IGameUIButtonIdentifier
{
	public GameButtonId buttonId;
	public PetType petType;
	public Texture[] normalTextures;
	public Texture[] selectTextures;
	public UITexture[] targetUITextures;
	UITexture target;
	public bool isUsingScale;
	public System.Action<GameSelectPetTextureIDButton> mClickEvent;

	GameButtonId IGameUIButtonIdentifier.ButtonId {
		get {
			return buttonId;
		}
	}

	GameData mData;

	public bool shouldCheckLock;

	public GameObject lockTarget;

	void Start ()
	{
		mData = GameData.SharedData;

		UIEventListener.Get (gameObject).onPress = OnButtonClicked;
		recordScale = transform.localScale;

		if (shouldCheckLock) {
			UpdateFlag ();
		}
	}

	public Vector3 selectedScaleRatio = new Vector3 (1.1f, 1.1f, 1.1f);
	Vector3 recordScale = Vector3.one;

	void OnButtonClicked (GameObject pObj, bool pIsPress)
	{
		if (mClickEvent != null) {
			mClickEvent (this);
		}
		if (shouldCheckLock && IsLocked) {
			return;
		}
		if (!isUsingScale) {
			return;
		}
		// Pressed scale becomes selectedScaleRatio itself, not a multiple of recordScale; release
		// restores recordScale.
		transform.localScale = pIsPress ? selectedScaleRatio : recordScale;
	}

	bool mIsSelect;

	public bool IsSelect {
		get {
			return mIsSelect;
		}
		set {
			mIsSelect = value;
			// Textures are matched by index, so both texture arrays need at least as many entries
			// as targetUITextures. If any array is empty, the swap is skipped but mIsSelect still
			// changes.
			if (targetUITextures.Length == 0 || normalTextures.Length == 0 || selectTextures.Length == 0) {
				return;
			}
			for (int i = 0, length = targetUITextures.Length; i < length; ++i) {
				targetUITextures [i].mainTexture = mIsSelect ? selectTextures [i] : normalTextures [i];
			}
		}
	}

	bool mIsLocked;

	public bool IsLocked {
		get {
			// Reads PetsIsUnlock on every access, so IsLocked follows unlocking without
			// UpdateFlag.
			mIsLocked = !mData.PetsIsUnlock;
			return mIsLocked;
		}
	}

	public void UpdateFlag ()
	{
		if (!shouldCheckLock)
			return;

		mIsLocked = !mData.PetsIsUnlock;
		if (lockTarget != null)
			lockTarget.SetActive (mIsLocked);
	}
}
