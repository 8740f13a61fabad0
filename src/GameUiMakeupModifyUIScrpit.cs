/*
 * Copies the sprite name of the GameUIMakeUpDragButton's UISprite found through
 * GetComponentInParent onto this UISprite at Start.
 */
using UnityEngine;

public class GameUiMakeupModifyUIScrpit : MonoBehaviour {

    void Start()
    {
        //modify ui
        mParentUISprite = transform.GetComponentInParent<GameUIMakeUpDragButton>().gameObject.GetComponent<UISprite>();

        mUISprite = transform.GetComponent<UISprite>();
        transform.GetComponent<UISprite>().spriteName = mParentUISprite.spriteName;
    }
    void Update()
    {
        if (mUISprite.spriteName != mParentUISprite.spriteName)
        {
            transform.GetComponent<UISprite>().spriteName = mParentUISprite.spriteName;
            // After copying one later change, the script disables itself, so further changes are
            // not followed.
            this.GetComponent<GameUiMakeupModifyUIScrpit>().enabled = false;
            return;
        }

	}
    private UISprite mParentUISprite;
    private UISprite mUISprite;
}
