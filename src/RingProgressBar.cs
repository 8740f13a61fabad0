/*
 * Drives the fill of the ForeGround sprite as a ring progress bar, by elapsed time or by the ratio
 * of mStartNum to mAllNums. Update works only while the status is Work; when the fill reaches 1 it
 * raises RingProgressBarFinlshed once and switches to Stop. The Status property lets other code
 * pause or resume it.
 */
using UnityEngine;

public class RingProgressBar : MonoBehaviour 
{
    public enum CountType
    {
        None,
        NumCount,
        TimeCount
    }

    public enum RingStatus
    {
        None,
        Stop,
        Work
    }

    public delegate void RingProgressBarEventHandle();
    public event RingProgressBarEventHandle RingProgressBarFinlshed;
    public GameObject ForeGround;

    public RingProgressBar.CountType mType;
 
    /// <summary>
    /// (mAllNums = 100%) example: (mAllNums = 5,5/5 == 100%)
    /// can type numbers
    /// </summary>
    private float mAllNums = 5;

    /// <summary>
    /// used time
    /// </summary>
    private float mUseTime = 5f;
    /// <summary>
    /// Seconds accumulated in TimeCount mode; it is not reset, so returning to Work after finishing
    /// leaves the fill unchanged.
    /// </summary>
    private float mStartTime;

    /// <summary>
    /// at first show nums!
    /// </summary>
    public float mStartNum;

    private UISprite mUISprite;

    private RingStatus mStatus = RingStatus.Work;


    private void Start()
    {
        mUISprite = ForeGround.GetComponent<UISprite>();
        // Filled type makes fillAmount control how much of the ring is drawn, starting empty.
        mUISprite.type = UIBasicSprite.Type.Filled;
        mUISprite.fillAmount = 0f;
    }
    private void Update()
    {
        if (mStatus == RingStatus.Work)
        {
            switch (mType)
            {
                case CountType.TimeCount:
                    if (mStartTime < mUseTime)
                    {
                        mStartTime += Time.deltaTime;
                        float fillAmount = mStartTime / mUseTime;
                        // The last frame can push mStartTime past mUseTime, for example 5.01 / 5,
                        // so the fill is capped.
                        if (fillAmount > 1f)
                        {
                            fillAmount = 1f;
                        }
                        mUISprite.fillAmount = fillAmount;

                        if (1f == mUISprite.fillAmount)
                        {
                            if (this.RingProgressBarFinlshed != null)
                            {
                                this.RingProgressBarFinlshed();
                            }
                            mStatus = RingStatus.Stop;
                        }
                    }
                    break;

                case CountType.NumCount:
                    // The fill is mStartNum over mAllNums (5); mStartNum 2 gives 0.4, and 5 or
                    // more fills the ring and finishes it.
                    float fill = mStartNum / mAllNums;
                    if (fill >= 1f)
                    {
                        fill = 1f;
                    }
                    mUISprite.fillAmount = fill;

                    if (1f == mUISprite.fillAmount)
                    {
                        if (this.RingProgressBarFinlshed != null)
                        {
                            this.RingProgressBarFinlshed();
                        }
                        mStatus = RingStatus.Stop;
                    }
                    break;
            }
        }
    }

    public RingStatus Status
    {
        set
        {
            this.mStatus = value;
        }

        get
        {
            return mStatus;
        }
    }
}
