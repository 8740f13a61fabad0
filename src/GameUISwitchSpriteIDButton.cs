/*
 * Switch sprite button carrying an inspector-set GameButtonId. The id is exposed only through the
 * explicit IGameUIButtonIdentifier implementation, so callers must read it through the interface.
 */
using UnityEngine;

using RenreRia.GlobalCommon;

[AddComponentMenu("Game/UI/Sprite Button (ID) - Switch")]
public class GameUISwitchSpriteIDButton : TallenorUISwitchSpriteButton, IGameUIButtonIdentifier
{
	public GameButtonId	buttonId;
	
	// --------------------
	// IGameUIButtonIdentifier interface
	// --------------------
	
	// GameButtonId
	GameButtonId IGameUIButtonIdentifier.ButtonId
	{
		get
		{
			return buttonId;
		}
	}
}
