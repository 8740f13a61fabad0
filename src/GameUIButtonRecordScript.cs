/*
 * Holds per-button settings for a makeup step: a replacement atlas, the step type, offset,
 * rotation and work-position vectors, and the button's own UISprite, which is cached in Start.
 */
using UnityEngine;

public class GameUIButtonRecordScript : MonoBehaviour 
{
    private UISprite selfRecordUiSprite;
    public UISprite SelfRecordUISprite
    {
        get
        {
            return selfRecordUiSprite;
        }
    }

    public UIAtlas targetReplaceAtlas;
    public MakeupStepType selfMakeupStepType;

    public Vector3 targetOffSetPos;
    public Vector3 targetInitLocalEulr=Vector3.zero;
    public Vector3 targetLocalEulr;

    public Vector3 targetWorkPos;

    void Start()
    {
        selfRecordUiSprite = transform.GetComponent<UISprite>();
    }
}
