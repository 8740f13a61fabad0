using UnityEngine;

public class ToggleSprite : MonoBehaviour
{
    public string normal;

    public string selected;
    private UISprite uiSprite;
    /// <summary>
    /// uiSprite is fetched here, so IsSelected can be used as soon as the object is awake.
    /// </summary>
    void Awake()
    {

        uiSprite = this.GetComponent<UISprite>();

    }
    // Update is called once per frame
    void Update()
    {

    }

    public bool IsSelected
    {
        get
        {
            // The state is read back from the sprite name. If normal equals selected, this is
            // always true.
            return (uiSprite.spriteName == selected);
        }
        set
        {
            if (value)
            {
                uiSprite.spriteName = selected;
            }
            else
            {
                uiSprite.spriteName = normal;
            }
        }
    }

}
