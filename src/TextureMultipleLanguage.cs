/*
 * On Awake, sets this UITexture to the Resources texture named by languageKey's localized string.
 */
using UnityEngine;

public class TextureMultipleLanguage : MonoBehaviour {
    public string languageKey;
	
	void Awake () {
	    if(this.languageKey != null)
	    {
	        this.GetComponent<UITexture>().mainTexture = Resources.Load(Localization.Get(this.languageKey)) as Texture;
	    }
	}
}
