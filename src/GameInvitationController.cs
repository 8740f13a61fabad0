/*
 * Drives the invitation UI. While the GroomDress scene is closed, it places a countdown label
 * under a parent object. It also shows the daily present popup through a GameInvitationPresent
 * that it creates. Callbacks report when the popup closes, with the clicked button, and when the
 * countdown reaches zero.
 */
using UnityEngine;
using RenreRia.GlobalCommon;
using System.Collections;

public class GameInvitationController : MonoBehaviour {
	
	public delegate void OnInvitationFinished(GameButtonId pGameButtonId);
	public delegate void OnRemainingLabelFinished();
	
	public GameObject cardPrefab;
	public GameObject remainTimePrefab;
	public GameObject dailyPresentObjectPrefab;
	
	public OnInvitationFinished onInvitationFinished;
	public OnRemainingLabelFinished onRemainingLabelFinished;
	
	private GameInvitationPresent mInvitationPresent;
	private GameData mData;
	
	private Transform mCardPositionTrans;
	private bool mDailyPresentIsShowing;
	
	private bool mNeedShowDailyPresent;
	
	private GameObject mRemainingTimeLabel;
	
	private PopupMessageTypes mPopupMessageTypes;
	
	// Use this for initialization
	void Start () 
	{
		mData = GameData.SharedData;
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	/// <summary>
	///  初始化数据
	/// </summary>
	public void Init ()
	{
		// Repeats the assignment made in Start, so mData is set for callers that need it before
		// Start runs.
		mData =  GameData.SharedData;
	}

	/// <summary>
	/// Returns true when an open popup took the back press, so the caller should not handle it
	/// further.
	/// </summary>
	public bool ProcessBackEvent()
	{
		if (mInvitationPresent != null) 
		{
			mInvitationPresent.ProcessBackEvent();
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Called by the present's coroutine after its popup hides; it clears the showing flag before
	/// passing the clicked button on.
	/// </summary>
	private void OnPresentPopupClosed(GameButtonId pButtonId)
	{
		Destroy(mInvitationPresent.gameObject);
		mInvitationPresent = null;
		mDailyPresentIsShowing = false;
		if(onInvitationFinished != null){onInvitationFinished(pButtonId);}
	}
	
	public bool DailyPresentIsProcessing
	{
		get {return mDailyPresentIsShowing;}
	}
	
	public GameObject InvitationParentObject {private get;set;}
	public void ShowInvitationCardOrRemainTime()
	{
		// Nothing is shown once the invitation limit is released, and a second label is refused
		// while one exists.
		if(mData.InvitationTimesLimitationIsReleased){return;}
		if(mRemainingTimeLabel!= null)
		{
			Debug.LogError("RemainTimeLabel has Exist.");return ;
		}
		if(InvitationParentObject == null)
		{
			Debug.LogError("InvitationCardObjectPrefab is null.");return ;
		}
		
		// GetComponentsInChildren includes the parent itself; the first transform whose lowercased
		// name contains cardposition wins. A position found by an earlier call is kept if none is
		// found now.
		Transform[] trans = InvitationParentObject.GetComponentsInChildren<Transform>();
		foreach (Transform tran in trans)
		{
			string name = tran.name.ToLower();
			if(name.Contains("cardposition"))
			{
				mCardPositionTrans = tran ; 
				break;
			}
		}
		if(mCardPositionTrans == null)
		{
			Debug.LogError("CardPosition Object is null.");return ;
		}
		
		if(!mData.IsSceneAllowEnter(GameSceneId.GroomDress))
		{
			mRemainingTimeLabel = RenreRia.GlobalCommon.TallenorGlobalDefs.AddChild(InvitationParentObject,remainTimePrefab);
			if(mRemainingTimeLabel != null)
			{
				mRemainingTimeLabel.transform.localPosition = new Vector3(-2f,-161f,0f);
				StartCoroutine(UpdateRemainingTimeLabel(mRemainingTimeLabel.GetComponentInChildren<UILabel>()));
			}
		}
	}
	
	
	
	/// <summary>
	/// Waits for the end of one frame, then refreshes the label once a second from
	/// UnlockRemainingTimespan; 3725 seconds shows as 01:02:05. When the span reaches zero, the
	/// label is destroyed and onRemainingLabelFinished fires.
	/// </summary>
	private IEnumerator UpdateRemainingTimeLabel(UILabel pRemainingTimeLabel)
	{
		yield return new WaitForEndOfFrame();
		
		if(pRemainingTimeLabel == null)
		{
			yield break;
		}
		
		System.TimeSpan remainingTime = GameData.SharedData.UnlockRemainingTimespan ;
		
		while (remainingTime.TotalSeconds > 0)
		{
			string timeText = string.Format("{0:D2}:{1:D2}:{2:D2}" ,
			                                remainingTime.Hours,
			                                remainingTime.Minutes,
			                                remainingTime.Seconds);
			pRemainingTimeLabel.text = timeText;
			
			yield return new WaitForSeconds(1.0f);
			
			remainingTime = GameData.SharedData.UnlockRemainingTimespan ;
		}
		
		Destroy(mRemainingTimeLabel);
		mRemainingTimeLabel = null ; 
		
		if(onRemainingLabelFinished != null){onRemainingLabelFinished();}
	}
	
	/// <summary>
	/// Removes the label ahead of the countdown once the limit is released.
	/// </summary>
	public void UpdateRemainingTimeLabelStatus()
	{
		if(mData.InvitationTimesLimitationIsReleased && mRemainingTimeLabel != null)
		{
			Destroy(mRemainingTimeLabel);
			mRemainingTimeLabel = null ; 
		}
	}
	
	public void ShowMessage()
	{
		// The message type is taken from GameData before the popup exists and is passed to the
		// present, which uses it to choose its analytics events.
		PopupMessageTypes tType = mData.GetNextMessageType();
		GameObject tGameObject = Instantiate(dailyPresentObjectPrefab) as GameObject;
		
		if(tGameObject != null)
		{
			mInvitationPresent = tGameObject.GetComponent<GameInvitationPresent>();
			mDailyPresentIsShowing = true;
			
			// A single presentation with the tip at the screen origin; OnPresentPopupClosed runs
			// when it ends.
			StartCoroutine(mInvitationPresent.PresentInvitation(1,Vector3.zero,OnPresentPopupClosed,tType));
			
			if(RenreRia.GlobalCommon.TallenorGlobalDefs.Settings_MusicIsOn)
				mInvitationPresent.GetComponent<AudioSource>().Play();
		}
	}
}
