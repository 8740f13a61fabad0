// Stand-in for the NGUI user-interface kit: widgets, sprites, textures, labels and atlases, as
// plain state (there is no renderer). Written from the game's calls.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;
	[SerializeField] protected Color mColor = Color.white;
	public Pivot pivot = Pivot.Center;

	/// <summary>
	/// Any value is stored as given, unlike NGUI, which raises a width or height below the widget's
	/// minimum and keeps the pivot in place.
	/// </summary>
	public int width { get { return mWidth; } set { mWidth = value; } }
	public int height { get { return mHeight; } set { mHeight = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Color color { get { return mColor; } set { mColor = value; } }
	public virtual Texture mainTexture { get { return null; } set { } }

	public void SetDimensions(int w, int h) { mWidth = w; mHeight = h; }

	/// <summary>
	/// Does nothing in this stub, unlike NGUI, which rounds the widget's position to whole pixels.
	/// </summary>
	public virtual void MakePixelPerfect() { }

	/// <summary>Whether the widget's box collider follows its size.</summary>
	public bool autoResizeBoxCollider;

	/// <summary>The widget's size in its own space.</summary>
	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }
}

public class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	[SerializeField] protected Type mType = Type.Simple;
	[SerializeField] protected float mFillAmount = 1f;
	public Flip flip = Flip.Nothing;

	public virtual Type type { get { return mType; } set { mType = value; } }
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
	public override Texture mainTexture { get { return mAtlas != null ? mAtlas.texture : null; } }

	/// <summary>Takes the size of the sprite in its atlas, when the atlas holds it.</summary>
	public override void MakePixelPerfect()
	{
		// Takes the atlas entry's width and height alone, without the padding and atlas pixel size
		// that NGUI adds.
		UISpriteData sprite = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
		if (sprite != null && sprite.width > 0) SetDimensions(sprite.width, sprite.height);
	}
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public override Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
	public Rect uvRect { get { return mRect; } set { mRect = value; } }

	/// <summary>Takes the texture's own size.</summary>
	public override void MakePixelPerfect()
	{
		if (mTexture != null) SetDimensions(mTexture.width, mTexture.height);
	}

	public Shader shader { get; set; }
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = string.Empty;
	public string text { get { return mText; } set { mText = value ?? string.Empty; } }
	public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;

	public enum Effect { None, Shadow, Outline }
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	public Vector2 effectDistance = Vector2.one;
	public bool applyGradient;
	public Color gradientTop = Color.white;
	public Color gradientBottom = Color.white;
	public int fontSize = 16;
}

public class UISpriteData
{
	public string name;
	public int width;
	public int height;
}

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();
	public Material spriteMaterial;

	public Texture texture { get { return spriteMaterial != null ? spriteMaterial.mainTexture : null; } }

	public UISpriteData GetSprite(string name)
	{
		foreach (UISpriteData s in spriteList) if (s.name == name) return s;
		return null;
	}
}

/// <summary>Steps a UISprite through the atlas sprites whose names start with the prefix.</summary>
public class UISpriteAnimation : MonoBehaviour
{
	[SerializeField] protected int mFPS = 30;
	[SerializeField] protected string mPrefix = "";
	[SerializeField] protected bool mLoop = true;
	[SerializeField] protected bool mSnap = true;

	protected UISprite mSprite;
	protected float mDelta = 0f;
	protected int mIndex = 0;
	protected bool mActive = true;
	protected List<string> mSpriteNames = new List<string>();

	protected virtual void Start() { RebuildSpriteList(); }

	protected virtual void Update()
	{
		if (mActive && mSpriteNames.Count > 1 && mFPS > 0)
		{
			mDelta += Time.deltaTime;
			float rate = 1f / mFPS;
			if (rate < mDelta)
			{
				mDelta = (rate > 0f) ? mDelta - rate : 0f;
				if (++mIndex >= mSpriteNames.Count) { mIndex = 0; mActive = mLoop; }
				// mSnap is never read here, so the sprite keeps its size, unlike NGUI, which calls
				// MakePixelPerfect after each frame change when snap is on.
				if (mActive) mSprite.spriteName = mSpriteNames[mIndex];
			}
		}
	}

	public void RebuildSpriteList()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		mSpriteNames.Clear();
		if (mSprite != null && mSprite.atlas != null)
		{
			foreach (UISpriteData s in mSprite.atlas.spriteList)
				if (string.IsNullOrEmpty(mPrefix) || s.name.StartsWith(mPrefix)) mSpriteNames.Add(s.name);
			mSpriteNames.Sort();
		}
	}
}
