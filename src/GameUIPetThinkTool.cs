/*
 * Keeps this object at a followed transform plus a per-pet offset, which is scaled each frame by
 * the x scale of the character root's parent. Nothing moves until SetFollowTargetTrans is called.
 */
using UnityEngine;

public class GameUIPetThinkTool : MonoBehaviour {
	
	//需要跟随的目标
	private Transform targetFollowTrans;

	public Vector3 offestPos;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(targetFollowTrans == null)
		{
			return;
		}
		float scale = GameMainController.SharedController.SceneCharacterRootTrans.parent.localScale.x;

		// With scale 2 and offset (-0.10, 0.02, 0.12), the object sits at the target plus (-0.20,
		// 0.04, 0.24).
		transform.position = targetFollowTrans.position + ((offestPos) * scale);
	}

	public void SetFollowTargetTrans(Transform pTargetTrans, PetType pTargetPetType)
	{
		targetFollowTrans = pTargetTrans;
		switch (pTargetPetType)
		{
		case PetType.Pony:
			offestPos = new Vector3(-0.10f, 0.02f, 0.12f);

			break;
		case PetType.Bunny:
			offestPos = new Vector3(-0.11f, 0.10f, 0.12f);

			break;
		case PetType.Kitty:
			offestPos = new Vector3(-0.11f, 0.10f, 0.12f);

			break;
		case PetType.Puppy:
			offestPos = new Vector3(-0.11f, 0.10f, 0.12f);
		
			break;
		// Unlisted pet types keep whatever offset was already set.
		default:
			break;
		}
	}
}
