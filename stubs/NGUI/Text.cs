// Stand-in for NGUI's text side: the label alignments (NGUIText) and UILocalize, which shows the
// localized value of its key on the label beside it. Written from the game's calls.
using UnityEngine;

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }
}

/// <summary>Keeps its label showing the localized value of the key.</summary>
public class UILocalize : MonoBehaviour
{
	[SerializeField] string mKey;

	public string key
	{
		get { return mKey; }
		set
		{
			mKey = value;
			UILabel label = GetComponent<UILabel>();
			if (label != null && !string.IsNullOrEmpty(mKey)) label.text = Localization.Get(mKey);
		}
	}

	void Start() { key = mKey; }
}
