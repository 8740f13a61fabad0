/*
 * Shows one randomly chosen invitation message for the current popup type and keeps countdown
 * labels current. Setting PopupMessageType to a new value runs StatusChangeed, which hides the
 * transforms of other types, activates one random transform of the matching type and restyles it
 * through SetStyle. GameData.SharedData.PreviousInvitationMessage remembers the last name shown to
 * avoid repeats. A coroutine started in Start refreshes the labels every second.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class MessageTypeTransform
{
    /// <summary>
    /// Popup type these transforms belong to, compared with the controller's current type.
    /// </summary>
    public PopupMessageTypes type;
    public Transform[] trans;
}

public class GameUiInvitationAutoController : MonoBehaviour
{
    public MessageTypeTransform[] allTransforms;
    public UILabel[] invitationCountTime;

    private PopupMessageTypes mPopupMessageType;
    private GameObject currMessageObj;

    // Use this for initialization
    private void Start()
    {
        StartCoroutine(UpdateRemainingTimeLabel());
    }

    #region public property
    public PopupMessageTypes PopupMessageType
    {
        set
        {
            // Only a real change of type triggers a new pick, so assigning the same value keeps
            // the shown message.
            if (this.mPopupMessageType != value)
            {
                this.mPopupMessageType = value;
                StatusChangeed();
            }
        }

        get
        {
            return mPopupMessageType;
        }
    }
    #endregion

    #region private method
    private void StatusChangeed()
    {
        currMessageObj = null;
        for (int i = 0; i < allTransforms.Length; i++)
        {
            if (this.mPopupMessageType == allTransforms[i].type)
            {
                // Unity's integer Random.Range excludes the upper bound, so the index runs from 0
                // to Length-1.
                int randomIndex = UnityEngine.Random.Range(0, allTransforms[i].trans.Length);
                // With a single candidate the remembered name is cleared, so it always passes the
                // repeat check below.
                if (allTransforms[i].trans.Length == 1)
                {
                    GameData.SharedData.PreviousInvitationMessage = string.Empty;
                }
                for (int j = 0; j < allTransforms[i].trans.Length; j++)
                {
                    if (j == randomIndex)
                    {
                        if (GameData.SharedData.PreviousInvitationMessage == string.Empty ||
                            GameData.SharedData.PreviousInvitationMessage != allTransforms[i].trans[j].gameObject.name)
                        {
                            GameData.SharedData.PreviousInvitationMessage = allTransforms[i].trans[j].gameObject.name;
                            currMessageObj = allTransforms[i].trans[j].gameObject;
                            currMessageObj.SetActive(true);
                            SetStyle(currMessageObj);
                        }
                        else if (GameData.SharedData.PreviousInvitationMessage == allTransforms[i].trans[j].gameObject.name)
                        {
                            // The random pick matches the last shown message, so the whole method
                            // reruns with a new random index and this pass stops.
                            StatusChangeed();
                            return;
                        }
                    }
                    else
                    {
                        allTransforms[i].trans[j].gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                for (int k = 0; k < allTransforms[i].trans.Length; k++)
                {
                    allTransforms[i].trans[k].gameObject.SetActive(false);
                }
            }
        }
    }

    private void SetStyle(GameObject pMessageObj)
    {
        // Labels are styled by substrings of their object names; labels matching none of them are
        // left untouched.
        UILabel[] eachLbl = pMessageObj.GetComponentsInChildren<UILabel>();
        foreach (UILabel child in eachLbl)
        {
            if (child.name.Contains("classcontent"))
            {
                child.color = Color.white;
                child.effectStyle = UILabel.Effect.Shadow;
                child.effectColor = Color.black;
                child.effectDistance = new Vector2(0f, 1f);
                child.applyGradient = true;
                child.gradientTop = new Color(9f / 255f, 0f / 255f, 255f / 255f, 218f / 255f);
                child.gradientBottom = new Color(204f / 255f, 0f / 255f, 255f / 255f, 78f / 255f);
                child.fontSize = 28;
            }
            else if (child.name.Contains("classbtn"))
            {
                child.fontSize = 18;
                // The button colour depends on the first UISprite under the label's parent; names
                // with neither substring keep their current colour.
                string typeStr = child.transform.parent.GetComponentInChildren<UISprite>().spriteName;

                child.applyGradient = false;
                child.effectStyle = UILabel.Effect.Shadow;
                child.effectDistance = new Vector2(0f, 1f);
                child.effectColor = Color.white;

                if (typeStr.ToLower().Contains("btn_ra"))
                {
                    child.color = new Color(122f / 255f, 11f / 255f, 75f / 255f);
                }
                else if (typeStr.ToLower().Contains("btn_rp"))
                {
                    child.color = new Color(30f / 255f, 100f / 255f, 0f / 255f);
                }
            }
            else if (child.name.Contains("classtime"))
            {
                child.fontSize = 18;
                child.color = Color.black;

                child.applyGradient = false;
                child.effectStyle = UILabel.Effect.None;
            }
        }
    }

    private IEnumerator UpdateRemainingTimeLabel()
    {
        // Waiting for the end of the first frame delays the first read of the shared remaining
        // time.
        yield return new WaitForEndOfFrame();

        TimeSpan remainingTime = GameData.SharedData.UnlockRemainingTimespan;
        // The shared value is re-read after each one-second wait; for example 1:05:09 shows as
        // 01:05:09, and whole days are not part of the text.
        while (remainingTime.TotalSeconds >= 0.0)
        {
            string timeText = string.Format("{0:D2}:{1:D2}:{2:D2}",
                 remainingTime.Hours,
                 remainingTime.Minutes,
                 remainingTime.Seconds);

            for (int i = 0; i < this.invitationCountTime.Length; i++)
            {
                this.invitationCountTime[i].text = timeText;
            }

            yield return new WaitForSeconds(1f);

            remainingTime = GameData.SharedData.UnlockRemainingTimespan;
        }
        // Once the remaining time turns negative the labels are hidden and the coroutine ends.
        for (int i = 0; i < this.invitationCountTime.Length; i++)
        {
            this.invitationCountTime[i].gameObject.SetActive(false);
        }
    }
    #endregion
}
