using System.Collections.Generic;

using UnityEngine;

using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;

/// <summary>
/// The spa: the props of SpaPropConfigs, a category at a time. A prop dragged onto the face lays
/// its item on the face's makeup canvas where the prop's point is dropped (an erase item rubs its
/// layer out); each category put on the face scores 100 for the SPA stage when the scene is left.
/// Next goes on to the makeup scene, Back and the back key to the map.
/// </summary>
public class GameSpaSceneManager : GameSceneManagerBase {
	public GameObject					uiCategoryButtonObjectPrefab		= null;
	public GameObject					uiPropItemObjectPrefab				= null;
	public string						backgroundResourceName				= null;

	private TallenorDressController		mDressController					= null;
	private GameMakeupController		mMakeupController					= null;
	private SpaPropManager				mSpaPropManager						= null;
	private HashSet<string>				mUsedCategorys						= new HashSet<string>();

	private UIGrid						mUiCategoryGrid						= null;
	private UIGrid						mUiPropGrid							= null;
	private GameObject					mPlayerDoll							= null;

	#region Override TallenorSceneManagerBase
	protected override void Init() {
		base.Init();

		mDressController		= TallenorDressController.SharedController;
		mMakeupController		= GameMakeupController.SharedController;
		mSpaPropManager			= new SpaPropManager();

		mCharacterRootTrans.gameObject.SetActive(true);
		mCharacterTrans.gameObject.SetActive(true);
	}

	protected override bool IsSceneReadyForInitialization {
		get {
			if(!mDressController.AllBasicDressPrepareIsReady) {
				return false;
			}
			return base.IsSceneReadyForInitialization;
		}
	}

	protected override void InitSceneElementTypes() {
		base.InitSceneElementTypes();
		mOwnedSceneElementTypes |= SceneElementType.UI | SceneElementType.Content | SceneElementType.Background;
	}

	protected override void InitBackground() {
		base.InitBackground();
		GenerateBackgroundUiTexture(Vector3.one, 0, null, backgroundResourceName);
	}

	protected override void InitContent() {
		base.InitContent();
		mDressController.UpdateStyleItems(false, false, true);

		mCharacterRootTrans.localPosition = new Vector3(0.15f, -3.25f, 0f);
		mCharacterRootTrans.localScale = Vector3.one * 6f;
		mCharacterTrans.localEulerAngles = Vector3.zero;
		mPlayerDoll = GameObject.FindWithTag("Player");
		if (mPlayerDoll != null) {
			mPlayerDoll.transform.localScale = Vector3.one * 10f;
		}

		// The face's makeup canvas takes the props.
		mMakeupController.SetMakeupTarget(mCharacterTrans.GetComponentInChildren<MegaMorph>().transform);
	}

	protected override void CleanContent() {
		GameScoreManager.SharedScore.setModelWithoutItem(GameSceneNames.SPA, mUsedCategorys.Count * 100);

		mCharacterTrans.gameObject.SetActive(false);
		mCharacterRootTrans.localPosition = Vector3.zero;
		mCharacterRootTrans.localScale = Vector3.one;
		if (mPlayerDoll != null) {
			mPlayerDoll.transform.localScale = Vector3.one;
			mPlayerDoll = null;
		}
		base.CleanContent();
	}

	protected override void InitUI() {
		base.InitUI();

		foreach (GameUISpriteIDButton btn in mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>()) {
			btn.onWidgetClicked += OnSpriteButtonClicked;
			btn.onWidgetPressed += OnSpriteButtonPressed;
		}

		mUiCategoryGrid = GameObject.FindWithTag("UIPanel_DressCategory").GetComponentInChildren<UIGrid>();
		mUiPropGrid = GameObject.FindWithTag("UIPanel_DressIcon").GetComponentInChildren<UIGrid>();
		foreach (SpaCategoryPropModel category in mSpaPropManager.SpaCategoryPropModels()) {
			TallenorUISpriteButton tCategoryButton = TallenorGlobalDefs.AddChild(mUiCategoryGrid.gameObject, category.category, uiCategoryButtonObjectPrefab).GetComponent<TallenorUISpriteButton>();
			tCategoryButton.target.spriteName = category.category;
			tCategoryButton.onWidgetClicked += OnCategoryButtonClicked;
		}
		mUiCategoryGrid.repositionNow = true;
	}

	protected override void PlayStart() {
		base.PlayStart();

		mGameMainController.PlayBgMusic(GameData.SharedData.BgMusicResourceName(GameBgMusicType.Spa), true);
		SwitchPropItems(mSpaPropManager.SpaCategoryPropModels()[0]);
	}

	protected override bool AllowUITouch {
		get {
			if(mSceneStatus != SceneStatus.ScenePlay) {
				return false;
			}
			return base.AllowUITouch;
		}
	}
	#endregion

	#region UI Action
	protected override bool ProcessButtonClick(IGameUIButtonIdentifier pButton) {
		switch(pButton.ButtonId) {
		case GameButtonId.Common_Back:
			PSDKBackToMapFromScene();
			EnterGameScene(GameSceneId.Map);
			return true;
		case GameButtonId.Common_Next:
			GameMainController.SharedController.WillSwitchNextScene(GameSceneId.Makeup);
			PSDKDoneFromScene();
			PlayEnd();
			return true;
		}
		return base.ProcessButtonClick(pButton);
	}

	public override bool ProcessBackEvent() {
		if(!base.ProcessBackEvent() && mSceneStatus == SceneStatus.ScenePlay) {
			PSDKBackToMapFromScene();
			EnterGameScene(GameSceneId.Map);
		}
		return true;
	}

	private void OnCategoryButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton) {
		if(!AllowUITouch) {
			return;
		}
		SwitchPropItems(mSpaPropManager.SpaCategoryPropModels().Find(c => c.category == pButton.name));
	}

	/// <summary>
	/// Puts the category's props in the prop grid in place of the ones shown; each prop follows the
	/// finger while dragged and springs home when let go.
	/// </summary>
	private void SwitchPropItems(SpaCategoryPropModel pCategory) {
		foreach (Transform child in mUiPropGrid.transform) {
			Destroy(child.gameObject);
		}
		foreach (SpaItemPropModel item in pCategory.Items) {
			GameObject tPropObj = TallenorGlobalDefs.AddChild(mUiPropGrid.gameObject, item.name, uiPropItemObjectPrefab);
			tPropObj.GetComponent<UISprite>().spriteName = item.textureUI;
			GameUIMakeUpDragButton tButton = tPropObj.GetComponent<GameUIMakeUpDragButton>();
			tButton.ItemData = item;

			UIEventListener tListener = UIEventListener.Get(tPropObj);
			tListener.onPress += tButton.OnPressItem;
			tListener.onDragStart += tButton.OnDragItemStart;
			tListener.onDrag += tButton.OnDragItemUpdate;
			tListener.onDragEnd += tButton.OnDragItemEnd;
			tListener.onDragEnd += OnPropDragEnd;
		}
		mUiPropGrid.repositionNow = true;
	}

	/// <summary>
	/// The dropped prop's item is laid through the face's paint kit at the prop's point, and its
	/// paint data are let go once the prop is back home.
	/// </summary>
	private void OnPropDragEnd(GameObject pGo) {
		if(!AllowUITouch) {
			return;
		}
		GameUIMakeUpDragButton tButton = pGo.GetComponent<GameUIMakeUpDragButton>();
		SpaItemPropModel tItem = tButton.ItemData;
		tItem.InitPaintKitDates();
		tItem.InitPaintKit(mMakeupController.MakeupKit);

		Vector3 tPointPos = tButton.ObjectCamera.WorldToScreenPoint(tButton.propIcon.transform.TransformPoint(tItem.resPointPos));
		if(mMakeupController.ProcessMakeupUpdate(tPointPos) && !tItem.erase) {
			mUsedCategorys.Add(tItem.mSpaCategoryPropModel.category);
		}
		tButton.onDragEndFinished += tItem.DestoryPaintKit;
	}
	#endregion
}
