/*
 * Builds a ring of color buttons for one dress icon from two JSON files in streaming assets, and
 * animates the ring in and out. Awake keeps a single persistent instance and starts a coroutine
 * that loads both files. SetTargetData must then supply the icon name and item data. Create reads
 * that icon's colorLock string, looks up each color's sprite and RGBA value, and instantiates one
 * button per color under the given parent. Store purchase events and UpdateButtonsStatus change
 * the lock flag on the buttons in IconColorBtns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class GameIconColorButtonController : MonoBehaviour {

	/// <summary>
	/// Backing field for ShareController; the first Awake sets it and nothing here clears it.
	/// </summary>
	private static GameIconColorButtonController gameIconColorBtnController;

	/// <summary>
	/// Parsed color_mapping.json, keyed by color name; each entry needs texture and color fields.
	/// It stays null until PrepareJsonFile has loaded it, and Create warns and returns while it is
	/// null.
	/// </summary>
	private JsonData colorMapping;
	/// <summary>
	/// Parsed dress_color_config.json, keyed by icon name; each entry needs a colorLock string.
	/// </summary>
	private JsonData colorBtnConfig;

	private static string colorMappingName = "color_mapping.json";
	private static string colorBtnConfigName = "dress_color_config.json";

	private static string colorConfigKey = "colorLock";
	private static string colorMapingKeyTexture = "texture";
	private static string colorMapingKeyColor = "color";
	/// <summary>
	/// Indexed by a color's position in the colorLock string, so an icon can list at most five
	/// colors before colorButtonPos[i] goes out of range.
	/// </summary>
	private Vector3[] colorButtonPos;

	public GameObject unLockDressEffectPrefab ;
	public GameObject IconColorBtnPerfab;

	/// <summary>
	/// Button objects made by Create; OnStoreFinishedEvent and UpdateButtonsStatus walk this list
	/// and skip null or destroyed entries.
	/// </summary>
	private List<GameObject> IconColorBtns;

	public static GameIconColorButtonController ShareController
	{
		get
		{
			return gameIconColorBtnController;
		}
	}

	IconColorBtnsDataModel mCurColorBtnDatas ;

	private Transform mColorButtonParent;

	/// <summary>
	/// Copied into each new button's isPersonOrPet, just as targetItemData goes into ItemData.
	/// </summary>
	private bool targetIsPerson{get;set;}
	private RenreRia.DressOrganization.TallenorDressIconCategoryItemData targetItemData;

	private string mCurIconName ;

	public string CurIconName 
	{ 
		get{ return mCurIconName ;}
		set{ mCurIconName = value ;}
	}

	/// <summary>
	/// A second instance destroys only its own component, not its GameObject, so ShareController
	/// keeps returning the first instance.
	/// </summary>
	private void Awake()
	{
		if(gameIconColorBtnController != null)
		{
			Destroy(this);
			return ;
		}

		gameIconColorBtnController = this;
		// The instance and its loaded JSON survive scene loads, so the files are read once per
		// run.
		DontDestroyOnLoad(gameObject);

		IconColorBtns = new List<GameObject>();

		colorButtonPos = new Vector3[]
		{
			new Vector3(12f,174f,0f),
			new Vector3(-4f,87f,0f),
			new Vector3(-10f,0f,0f),
			new Vector3(-1f,-85f,0f),
			new Vector3(15f,-172f,0f),
		};

		// Loading is asynchronous; calls to Create made before it completes find null JSON and
		// build nothing.
		StartCoroutine(PrepareJsonFile());
	}

	/// <summary>
	/// Records whether OnStoreFinishedEvent is subscribed. Create then subscribes only once, and
	/// OnDestroy unsubscribes only what was added.
	/// </summary>
	private bool mIsTracked;
	private void OnDestroy()
	{
		if(mIsTracked)
		{
			GameStoreController.SharedController.onStoreEvent -= OnStoreFinishedEvent;
		}
	}

	#region public function

	public void ShowColorBtn()
	{
		if(mColorButtonParent == null)
		{
			return ;
		}

		// Starts from almost zero scale (0.001) and grows to full size over 0.3 s; easeOutBack
		// briefly overshoots 1 before settling.
		mColorButtonParent.localScale = Vector3.one * 0.001f;
		iTween.ScaleTo(mColorButtonParent.gameObject,iTween.Hash("scale",Vector3.one,"time",0.3f,"easetype",iTween.EaseType.easeOutBack));
	}

	/// <summary>
	/// Passing a parent replaces the stored one, so the ring can be hidden even if Create never
	/// stored it; with neither, nothing happens.
	/// </summary>
	public void HideColorBtn(Transform pColorButtonParent = null)
	{
		if(pColorButtonParent != null)
		{
			mColorButtonParent = pColorButtonParent;
		}

		if(mColorButtonParent == null)
		{
			return ;
		}

		iTween.ScaleTo(mColorButtonParent.gameObject,iTween.Hash("scale",Vector3.one * 0.001f,"time",0.3f,"easetype",iTween.EaseType.easeInBack));

		Distory();
	}


	/// <summary>
	/// Needs both JSON files loaded, a non-null parent, and a non-empty icon name from
	/// SetTargetData or CurIconName; any miss logs a warning and returns before anything is built.
	/// </summary>
	public void Create(Transform pBtnsParentTrans,bool pFoceUnLock = false)
	{
		if(!mIsTracked)
		{
			mIsTracked = true ;
			GameStoreController.SharedController.onStoreEvent += OnStoreFinishedEvent;
		}

		if(colorMapping == null)
		{
			Debug.LogWarning("colorMapping is null");
			return ;
		}

		if(colorBtnConfig == null)
		{
			Debug.LogWarning("colorBtnConfig is null");
			return ;
		}

		if(pBtnsParentTrans == null)
		{
			Debug.LogWarning("pBtnsParentTrans is null");
			return ;
		}

		if(string.IsNullOrEmpty(mCurIconName))
		{
			Debug.LogWarning("mCurIconName is null ");
			return ;
		}

		// Buttons from the previous call are destroyed, and their list slots are set to null; new
		// buttons are appended after them.
		if(IconColorBtns != null && IconColorBtns.Count > 0)
		{
			for(int i = 0 ; i < IconColorBtns.Count ; i ++)
			{
				Destroy(IconColorBtns[i]);
				IconColorBtns[i] = null;
			}
		}

		JsonData colorBtnConfigJsonData = GetDesigncolorBtnConfig(mCurIconName);
		if(colorBtnConfigJsonData == null)
		{
			Debug.LogWarning(mCurIconName + " can't found in " + colorBtnConfigName);
			return ;
		}

		if(!colorBtnConfigJsonData.Contains(colorConfigKey))
		{
			Debug.LogWarning(colorConfigKey + " can't found in " + colorBtnConfigName);
			return ;
		}

		// The parent is stored only after the icon's config is found, so a failed lookup keeps the
		// previous parent for ShowColorBtn and HideColorBtn.
		mColorButtonParent = pBtnsParentTrans;

		JsonData currentColorJD = colorBtnConfigJsonData[colorConfigKey];
		// colorLock is a ';'-separated list of name_flag pairs; "default_false;red_true" yields
		// default unlocked and red locked. Each pair must contain '_' for curColor[1] to exist.
		string[] colorGroup = currentColorJD.ToString().Split(';');

		Debug.LogWarning(colorGroup.Length + " -- " + currentColorJD.ToString());
		for(int i = 0 ; i < colorGroup.Length ; i++)
		{
			string[] curColor = colorGroup[i].Split('_');
			string colorName = curColor[0];
			string isLock = curColor[1];

			// A missing or incomplete mapping stops the whole build: buttons already made stay,
			// and the ad refresh and grow-in animation are skipped.
			JsonData colorMappingJsonData = GetDesignColorMapping(colorName);
			if(colorMappingJsonData == null)
			{
				Debug.LogWarning(colorName + " can't found in " + colorMappingName);
				return ;
			}
			if(!colorMappingJsonData.Contains(colorMapingKeyTexture))
			{
				Debug.LogWarning(colorMapingKeyTexture + " can't found in " + colorMappingName);
				return ;
			}
			if(!colorMappingJsonData.Contains(colorMapingKeyColor))
			{
				Debug.LogWarning(colorMapingKeyColor + " can't found in " + colorMappingName);
				return ;
			}

			string texName = colorMappingJsonData[colorMapingKeyTexture].ToString();
			string colorValue = colorMappingJsonData[colorMapingKeyColor].ToString();

			string[] colorValueArray = colorValue.Split(',');
			// The color field holds four comma-separated 0–255 numbers in RGBA order;
			// "255,128,0,255" becomes (1, 0.502, 0, 1).
			Color mainColor = new Color(float.Parse(colorValueArray[0]) / 255f, float.Parse(colorValueArray[1]) / 255f, float.Parse(colorValueArray[2]) / 255f, float.Parse(colorValueArray[3]) / 255f);

			// Each button sits inside its own child object named icon_color. The list stores the
			// GameDressColorButton's object found beneath it, not that wrapper.
			GameObject colorBtnParent = RenreRia.GlobalCommon.TallenorGlobalDefs.AddChild(pBtnsParentTrans.gameObject,
			                                                                            mCurIconName + "_" + colorName,
			                                                                            IconColorBtnPerfab);
			GameDressColorButton colorBtn = colorBtnParent.GetComponentInChildren<GameDressColorButton>();

			IconColorBtns.Add (colorBtn.gameObject);

			colorBtn.transform.localPosition = colorButtonPos[i];
			colorBtn.target.spriteName = texName;
			colorBtn.contentData.normalSprite = texName;
			colorBtn.contentData.selectedSprite = texName;
			colorBtn.target.MakePixelPerfect();

			colorBtn.ItemData = targetItemData;
			colorBtn.isPersonOrPet = targetIsPerson;
			colorBtn.mainColor = mainColor;
			colorBtn.mainColorName = colorName;

			// A color named default, in any letter case, starts selected.
			if(colorName.ToLower() == "default")
			{
				colorBtn.Selected = true;
			}

			// A locked color gets FoceUnLock only when the caller passes pFoceUnLock. An unlocked
			// color always gets FoceUnLock and leaves isLocked unset.
			if(isLock == "true")
			{
				if(pFoceUnLock){colorBtn.FoceUnLock = true;}
				colorBtn.isLocked = true;
			}
			else
			{
				colorBtn.FoceUnLock = true;
			}
		}

		// Reached only after every color was built; then the grow-in animation plays on the stored
		// parent.
		TallenorAdRewardController.SharedController.RefreshAdsEvent();
		ShowColorBtn();
	}

	public void SetTargetData (RenreRia.DressOrganization.TallenorDressIconCategoryItemData pTargetData,string pIconName,bool pIsPerson = false)
	{
		targetItemData = pTargetData;
		mCurIconName = pIconName;
		targetIsPerson = pIsPerson;
	}

	#endregion

	private void Distory()
	{
	}

	#region assist functions

	private void ColorMappingResolve()
	{
		string mappingPath = System.IO.Path.Combine(Application.streamingAssetsPath,colorMappingName);

		if(!System.IO.File.Exists (mappingPath))
		{
			Debug.LogError("Can't find :" + mappingPath);
			return ;
		}
		System.IO.StreamReader colorMappingReader = new System.IO.StreamReader(mappingPath);
		colorMapping = JsonMapper.ToObject(colorMappingReader.ReadToEnd());
	}

	private void ColorBtnConfigResolve()
	{
		string colorConfigPath = System.IO.Path.Combine(Application.streamingAssetsPath,colorBtnConfigName);

		if(!System.IO.File.Exists (colorConfigPath))
		{
			Debug.LogError("Can't find :" + colorConfigPath);
			return ;
		}
		System.IO.StreamReader colorConfigReader = new System.IO.StreamReader(colorConfigPath);
		colorBtnConfig = JsonMapper.ToObject(colorConfigReader.ReadToEnd());
	}

	/// <summary>
	/// Returns null instead of throwing when the name is absent, so the caller can log which file
	/// lacks it.
	/// </summary>
	private JsonData GetDesignColorMapping(string pColorName)
	{
		if(colorMapping.Contains(pColorName))
		{
			return colorMapping[pColorName];
		}

		return null ; 
	}

	private JsonData GetDesigncolorBtnConfig(string pIconName)
	{
		if(colorBtnConfig.Contains(pIconName))
		{
			return colorBtnConfig[pIconName];
		}

		return null ; 
	}
	#endregion


	/// <summary>
	/// Reacts only to BuySuccessful; it then sets isLocked to true on each remaining button, the
	/// same pass UpdateButtonsStatus makes.
	/// </summary>
	private void OnStoreFinishedEvent(GameStoreController.EventState pState)
	{
		if(pState == GameStoreController.EventState.BuySuccessful)
		{
			if(IconColorBtns != null && IconColorBtns.Count > 0)
			{
				for(int i = 0 ; i < IconColorBtns.Count ; i++)
				{
					if(IconColorBtns[i] == null)
					{continue;}
					GameDressColorButton btn = IconColorBtns[i].GetComponent<GameDressColorButton>();
					if(btn != null)
					{btn.isLocked = true;}
				}
			}
		}
	}

	public void UpdateButtonsStatus()
	{
		if(IconColorBtns != null && IconColorBtns.Count > 0)
		{
			for(int i = 0 ; i < IconColorBtns.Count ; i++)
			{
				if(IconColorBtns[i] == null)
				{continue;}
				GameDressColorButton btn = IconColorBtns[i].GetComponent<GameDressColorButton>();
				if(btn != null)
				{btn.isLocked = true;}
			}
		}
	}

	#region 

	/// <summary>
	/// The mapping file finishes loading before the config file starts. Paths containing jar:file
	/// or a scheme, as on Android, cannot be opened through System.IO, so they go through WWW; a
	/// failed request only logs, leaving the field null.
	/// </summary>
	private IEnumerator PrepareJsonFile ()
	{
		string URL = System.IO.Path.Combine(Application.streamingAssetsPath, colorMappingName) ;

		if(URL.Contains("jar:file") || URL.Contains("://"))
		{
			using (WWW www = new WWW(URL))
			{
				yield return www;
				if(!string.IsNullOrEmpty(www.error))
				{
					Debug.LogWarning("ColorMappingResolve " + www.error);
				}
				else
				{
					colorMapping = JsonMapper.ToObject(www.text);
				}
			}
		}
		else if(System.IO.File.Exists (URL))
		{
			System.IO.StreamReader reader = new System.IO.StreamReader(URL) ;
			colorMapping = JsonMapper.ToObject(reader.ReadToEnd());
			reader.Close();
		}



		URL = System.IO.Path.Combine(Application.streamingAssetsPath, colorBtnConfigName) ;
		if(URL.Contains("jar:file") || URL.Contains("://"))
		{
			using (WWW www = new WWW(URL))
			{
				yield return www;
				if(!string.IsNullOrEmpty(www.error))
				{
					Debug.LogWarning("ColorMappingResolve " + www.error);
				}
				else
				{
					colorBtnConfig = JsonMapper.ToObject(www.text);
				}
			}
		}
		else if(System.IO.File.Exists (URL))
		{
			System.IO.StreamReader reader = new System.IO.StreamReader(URL) ;
			colorBtnConfig = JsonMapper.ToObject(reader.ReadToEnd());
			reader.Close();
		}
	}
	#endregion

	public System.Action OnColorButtonClicked;

	/// <summary>
	/// Forwards a click to the OnColorButtonClicked subscribers; with none, it does nothing.
	/// </summary>
	public void ProcessColorButtonClick()
	{
		if ( OnColorButtonClicked != null) {
			OnColorButtonClicked();
		}
	}

}
