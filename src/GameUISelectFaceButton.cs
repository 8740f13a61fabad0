/*
 * On Start, sets the head sprite to the one for GameData's current player type, from a map of four
 * face types to sprite names. The sprite is left unchanged when there is no UISprite or the type
 * is not in the map.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameUISelectFaceButton : MonoBehaviour {

	private GameData mData;

	private Dictionary<GamePlayerTypes, string> mFaceTypeSpriteNames;
	
	public UISprite headerSprite;
	// Use this for initialization
	void Start () 
	{
		mData = GameData.SharedData;

		if (headerSprite == null)
		{
			headerSprite = transform.GetComponent<UISprite>();
	    }
		
		mFaceTypeSpriteNames = new Dictionary<GamePlayerTypes, string>();
		mFaceTypeSpriteNames.Add(GamePlayerTypes.Face1,      "map_head_01");
		mFaceTypeSpriteNames.Add(GamePlayerTypes.Face2,      "map_head_02");
		mFaceTypeSpriteNames.Add(GamePlayerTypes.Face3,      "map_head_03");
		mFaceTypeSpriteNames.Add(GamePlayerTypes.Face4,      "map_head_04");
		
		// The sprite is set only here at Start, so later player-type changes do not update it.
		UpdateFaceSprite();
	    
	}
	
	// Update is called once per frame
	void Update () 
	{
	    
	}
	
	private void UpdateFaceSprite()
	{
		if (headerSprite != null) 
		{
			if (mFaceTypeSpriteNames.ContainsKey(mData.CurrentPlayerType)) 
			{
				headerSprite.spriteName = mFaceTypeSpriteNames[mData.CurrentPlayerType];
			}
		}
    }	

}
