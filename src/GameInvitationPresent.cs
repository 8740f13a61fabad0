/*
 * Shows one modal invitation popup and reports which button closed it. PresentInvitation waits
 * until no other screen popup is showing and claims the shared flag. It then instantiates the
 * popup under the screen root, hooks every sprite button, darkens the screen, and waits until the
 * panel hides. Afterwards it releases the flag, adds pPresentTimes to GameData, invokes the
 * callback with the last clicked button, and destroys itself. A click records its button id and
 * starts the disappear animation, during which the panel drifts toward the tip position.
 * Impressions and clicks are counted for four invitation message types.
 */
using UnityEngine;
using System.Collections;
using RenreRia.GlobalCommon;
using RenreRia.DressOrganization;
using LitJson;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Game/Common/Invitation Present")]
public class GameInvitationPresent : MonoBehaviour {

	public GameObject popupObjectPrefab ; 
	
	private TallenorUITransitionPlayer mPopupPanel ;
	
	public AudioClip popupSound;
	
	private bool			 mPopupIsShowing;
	
	
	public GameObject tipObjectPrefab;
	public AudioClip tipSound;
	
	/// <summary>
	/// Target of the closing drift, in the screen root's local space.
	/// </summary>
	private Vector3 mTipPos ;
	
	private FinishedState mFinishedState;
	public enum 	FinishedState
	{
		None , 
		Closed,
		EnterScene,
	}
	
	/// <summary>
	/// Last button clicked; it keeps the enum default if no popup was shown.
	/// </summary>
	private GameButtonId mClickGameButtonId;
	
	private GameMainController mMainController ; 
	private GameData mData;
	private GameUISpriteIDButton mCloseButton;
	
	private PopupMessageTypes mCurMessageType;
	
	public IEnumerator PresentInvitation(int pPresentTimes,Vector3 pTipPos,System.Action<GameButtonId> pOnPresentPopupClosed,PopupMessageTypes pMessageType = PopupMessageTypes.none)
	{
		mMainController = GameMainController.SharedController;		
		mData = GameData.SharedData;
		Transform tScreenRootTrans = mMainController.ScreenRootTrans;
		
		// pTipPos is an offset from the root's world position, converted into the screen root's
		// local space; Vector3.zero therefore targets the root's own position.
		mTipPos = tScreenRootTrans.InverseTransformPoint(pTipPos + tScreenRootTrans.root.position);
		
		mPopupPanel = null;
		mFinishedState = FinishedState.None;
		
		mCurMessageType = pMessageType;
		
		if(pPresentTimes > 0)
		{
			// ScreenPopupIsShowing keeps popups from overlapping: this waits each frame until the
			// flag is clear, then sets it, and clears it only after the panel has hidden.
			while(mMainController.ScreenPopupIsShowing){yield return new WaitForEndOfFrame();}
			
			mMainController.ScreenPopupIsShowing = true;
			
			GameObject popupObj = TallenorGlobalDefs.AddChild(tScreenRootTrans.gameObject,popupObjectPrefab);
			mPopupPanel = popupObj.GetComponent<TallenorUITransitionPlayer>();
			
			// The drift target takes the panel's depth, so the lerp moves the panel only in x and
			// y.
			mTipPos.z = mPopupPanel.transform.localPosition.z;
			
			popupObj.GetComponentInChildren<GameUiInvitationAutoController>().PopupMessageType = pMessageType ; 
			
			PSDKFirstInvitationImpression();
			
			GameUISpriteIDButton[] buttons = mPopupPanel.GetComponentsInChildren<GameUISpriteIDButton>();
			foreach(GameUISpriteIDButton button in buttons)
			{
				button.onWidgetClicked += OnSpriteButtonClicked;
				button.onWidgetPressed += OnSpriteButtonPressed;
				
				if(button.buttonId == GameButtonId.Invitation_Close)
				{
					mCloseButton = button ; 
				}
			}
			
			// The collider mask blocks input behind the popup while the half-transparent black
			// fade is up; both are undone after the panel hides.
			mMainController.MainScreenMask.ColliderEnabled = true ;
			mMainController.ScreenFadeMask(new Color(0,0,0,0.5f), 0.3f);
			
			mPopupPanel.Appear();
			
			if(mMainController.MusicIsOn)
			{
				GetComponent<AudioSource>().PlayOneShot(popupSound);
			}
			
			// The coroutine stays here until a click or back press triggers Disappear and the
			// panel reports hidden.
			while(!mPopupPanel.IsHided){yield return new WaitForEndOfFrame();}
			
			mMainController.MainScreenMask.ColliderEnabled = false ;
			mMainController.ScreenFadeMask(Color.clear, 0.3f);
			
			mPopupPanel = null;
			Destroy(popupObj);
			
			mMainController.ScreenPopupIsShowing = false;
		}
		
		// Runs even when pPresentTimes is zero or less and no popup was shown.
		mData.InvitationAddRemainingTimes(pPresentTimes);
		
		if(pOnPresentPopupClosed != null){pOnPresentPopupClosed(mClickGameButtonId);}
		
		Destroy(gameObject);
	}
	
	
	private void OnPopupOutsideClicked()
	{
		if(mPopupPanel == null)
		{
			return ;
		}
		// Clicks during the appear animation do not close the panel because it is not yet fully
		// shown; the caller has already recorded the clicked id.
		if(!mPopupPanel.IsShowed)
		{
			return ;	
		}
		
		StartCoroutine(ClosePopupByTipPosion());
	}
	
	private void OnSpriteButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton)
	{
		GameUISpriteIDButton button = (GameUISpriteIDButton)pButton;
		
		Debug.LogWarning (button.buttonId);
		mClickGameButtonId = button.buttonId;
		
		if(TallenorGlobalDefs.Settings_MusicIsOn)
		{
			AudioSource buttonAudio =  pButton.GetComponent<AudioSource>();
			if(buttonAudio != null)
				buttonAudio.Play();
		}
		
		OnPopupOutsideClicked();
		
		Debug.LogWarning("invitation button : " + pButton.gameObject.name);
		
		PSDKFirstInvitationClick(button.buttonId);
	}
	private void OnSpriteButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pButton,bool pIsDown)
	{
		pButton.Pressed = pIsDown;
	}
	public void ProcessBackEvent()
	{
		// Treats back as a click on the button whose id is Invitation_Close, which was found while
		// the buttons were hooked.
		OnSpriteButtonClicked(mCloseButton);
	}
	
	
	
	private IEnumerator ClosePopupByTipPosion()
	{
		if(mPopupPanel == null){yield break;}
		
		mPopupPanel.Disappear();
		AnimationClip clip = mPopupPanel.GetComponent<Animation>().GetClip(mPopupPanel.disappearAnimationClip);
		// Without the named disappear clip, the panel still disappears but does not drift.
		if(clip == null){yield break;}
		
		Transform panelTrans = mPopupPanel.transform ;
		Vector3 startPos = panelTrans.localPosition;
		
		while (!mPopupPanel.IsHided)
		{
			yield return new WaitForEndOfFrame();
			
			if(mPopupPanel == null){yield break;}
			
			// As the disappear animation shrinks scale x from 1 toward 0, the position moves from
			// the start toward mTipPos; at scale 0.5 it is halfway there.
			panelTrans.localPosition = Vector3.Lerp(mTipPos, startPos, panelTrans.localScale.x);  
		}
		
		yield return null ; 
	}
	
	private void PSDKFirstInvitationImpression()
	{
		/**
		 *  psdk
		 **/
		if (mCurMessageType == PopupMessageTypes.msg_FirstInvitation 
			|| mCurMessageType == PopupMessageTypes.msg_FinishedInviation
			|| mCurMessageType == PopupMessageTypes.msg_NewInviation 
			||mCurMessageType == PopupMessageTypes.msg_FirstInvitationRemaind ) 
		{
			TallenorAdRewardController.SharedController.ActivitiesNumberCount("Invitation",new Dictionary<string, string>(){
				{"Action","Impression"}});
		}
	}
	
	private void PSDKFirstInvitationClick( GameButtonId pId )
	{
		/**
		 *  psdk
		 **/
		Debug.LogWarning("mCurMessageType : " + mCurMessageType);
		if (mCurMessageType == PopupMessageTypes.msg_FirstInvitation 
			|| mCurMessageType == PopupMessageTypes.msg_FinishedInviation
			|| mCurMessageType == PopupMessageTypes.msg_NewInviation 
			||mCurMessageType == PopupMessageTypes.msg_FirstInvitationRemaind) {
			Debug.LogWarning("PSDKFirstInvitationClick : " + pId);
			
			// Close, Go and Dressup each send their own event; other buttons are not counted.
			switch (pId) {
			case GameButtonId.Invitation_Close:
				TallenorAdRewardController.SharedController.ActivitiesNumberCount("Invitation",new Dictionary<string, string>(){
					{"Action","Close"}});
				break;
			case GameButtonId.Invitation_Go:
				TallenorAdRewardController.SharedController.ActivitiesNumberCount("Invitation_Click",new Dictionary<string, string>(){
					{"Button","Go_Now"}});
				break;
			case GameButtonId.Invitation_Dressup:
				TallenorAdRewardController.SharedController.ActivitiesNumberCount("Invitation_Click",new Dictionary<string, string>(){
					{"Button","Get_Ready"}});
				break;
			default:
				break;
			}
		}
	}
	
}
