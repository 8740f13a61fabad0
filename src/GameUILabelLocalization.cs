using UnityEngine;

public class GameUILabelLocalization : MonoBehaviour {

	public string mTextTitleStr;

	private UILabel mLabel;

	// Use this for initialization
	void Start () {

		mLabel = GetComponent<UILabel>();

		// The key is read once in Start, so changing mTextTitleStr or the language later does not
		// refresh the label.
		mLabel.text = Localization.Get(mTextTitleStr);

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
