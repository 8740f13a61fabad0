/*
 * Drives a bird that flies in carrying a letter and later flies off after the letter opens, with
 * mBirdStatus as a small state machine. Awake keeps the first instance, places parentObj near the
 * top-right of the camera view and hides the bird and letter. PlayInAnim runs only from Outing and
 * ends in Standing. PlayOutAnim runs only from Standing, sends the letter to the screen centre and
 * hands off to PlayOutEnd, which returns the state to Outing. Playing blocks both entry points
 * while a transition runs.
 */
using UnityEngine;
using System.Collections;

public class GameMailController : MonoBehaviour 
{
    /// <summary>
    /// Outing means no bird is shown and a fly-in may start, Standing means the bird waits with its
    /// collider on, and Playing marks a transition in progress; None is never assigned here.
    /// </summary>
    public enum BirdStatus
    {
        None,
        Playing,
        Standing,
        Outing,
    }

    public Camera mailCamera;
    public GameObject parentObj;  //存放信件用的空物件
    public Animation birdAnim;    //小鸟动画
    public Animation mailAnim;    //小鸟飞出来的信件
    public Animation tree;        //小鸟站的树
    public Transform mailParent;  //mailAnim的父物件
    
    static GameMailController gameMailController = null;
	static public GameMailController ShareController
	{
		get
		{
            return gameMailController;
		}
	}

    /// <summary>
    /// Starts at Outing so the first PlayInAnim call is accepted.
    /// </summary>
    BirdStatus mBirdStatus = BirdStatus.Outing;
    public BirdStatus PlayStatus { get { return mBirdStatus; } }

    void Awake()
    {
        // A later instance removes only this component, not its GameObject, and returns before the
        // placement below.
        if (gameMailController != null)
        {
            GameObject.Destroy(this);
            return;
        }
        else
        {
            gameMailController = this;
        }

        //摆放parentObj位置
        Vector3 pos = mailCamera.ViewportToScreenPoint(new Vector3(0.9f, 0.85f, 0));  
        // Viewport (0.9, 0.85) is 90% across and 85% up. ScreenToWorldPoint reads the screen
        // point's z as distance from the camera, so parentObj's z is borrowed as that depth. The
        // result's z is then overwritten so the object keeps its own world z.
        pos.z = parentObj.transform.position.z;      //留意parentObj.transform.position.z 和 pos.z 两个空间的差距 :(
        pos = mailCamera.ScreenToWorldPoint(pos);
        pos.z = parentObj.transform.position.z;

        parentObj.transform.position = pos;

        parentObj.transform.localScale = Vector3.one * 150f;
        
        //隐藏小鸟
        birdAnim.gameObject.SetActive(false);
        mailAnim.gameObject.SetActive(false);
    }

    //小鸟飞进来
    public IEnumerator PlayInAnim()
    {
        //动画已经在播放，不移动
        if (mBirdStatus != BirdStatus.Outing) yield break;

        // Setting Playing first makes a second call during the fly-in return at once.
        mBirdStatus = BirdStatus.Playing;

        //mailParent位置重置
        mailParent.localPosition = Vector3.zero;
        mailParent.localScale = Vector3.one;

        //打开小鸟和小鸟背后的信
        if (!mailAnim.gameObject.activeSelf)
            mailAnim.gameObject.SetActive(true);

        if (!birdAnim.gameObject.activeSelf)
            birdAnim.gameObject.SetActive(true);

        //小鸟不在站立，关闭碰撞
        birdAnim.GetComponentInChildren<CapsuleCollider>().enabled = false;

        //先播放小鸟飞进来
        birdAnim.Play("map_in");
        mailAnim.Play("map_in");

        // Only the bird's clip length is awaited; the letter's map_in runs alongside it.
        yield return new WaitForSeconds(birdAnim["map_in"].length);

        //播放声音
        if (GameMainController.SharedController.MusicIsOn)
            birdAnim.gameObject.GetComponent<AudioSource>().Play();

        //小鸟站立，开启碰撞
        birdAnim.GetComponentInChildren<CapsuleCollider>().enabled = true;
        
        // Looping both standing clips keeps bird and letter idle until PlayOutAnim stops the
        // letter.
        birdAnim["map_stand"].wrapMode = WrapMode.Loop;
        birdAnim.Play("map_stand");
        mailAnim["map_stand"].wrapMode = WrapMode.Loop;
        mailAnim.Play("map_stand");

        // Only from here can PlayOutAnim proceed.
        mBirdStatus = BirdStatus.Standing;
    }

    //小鸟打开信后飞走
    public IEnumerator PlayOutAnim()
    {
        Debug.LogWarning("mBirdStatus 1 : " + mBirdStatus);
        //动画没有在站立状态，不移动
        if (mBirdStatus != BirdStatus.Standing) yield break;

        Debug.LogWarning("mBirdStatus 2 : " + mBirdStatus);
        mBirdStatus = BirdStatus.Playing;
        GameMainController.SharedController.MainScreenMask.ColliderEnabled = true;

        //关闭碰撞
        birdAnim.GetComponentInChildren<CapsuleCollider>().enabled = false;

        Vector3 tMailParentOrignPos = mailParent.transform.position;             //mailPanrent 原始坐标
        Vector3 tMailOrignPos = mailAnim.gameObject.transform.position;          //mailAnim 原始坐标
        Vector3 tMailEndPos = mailCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0));
        tMailEndPos.z = mailAnim.gameObject.transform.position.z;                //mailAnim 结束坐标

        //算出mailParent结束坐标
        Vector3 tMailParentEndPos = (tMailParentOrignPos - tMailOrignPos) * 10 + tMailEndPos;

        //打开信需要多少时间？
        float tMailOpenTime = birdAnim["map_out"].length;

        //播放信动画
        mailAnim.Stop();

        //信件飞到相机正中间
        iTween.MoveTo(mailParent.gameObject, tMailParentEndPos, tMailOpenTime / 3);
        // The move takes a third of map_out's length and the scale takes half, so a 3 s clip gives
        // 1 s and 1.5 s.
        iTween.ScaleTo(mailParent.gameObject, mailParent.localScale * 10, tMailOpenTime / 2);
        mailAnim.Play("map_open");

        // PlayOutEnd runs on its own, so the state stays Playing after this coroutine returns.
        StartCoroutine(PlayOutEnd());

        // A caller yielding on this coroutine resumes after a third of the clip.
        yield return new WaitForSeconds(tMailOpenTime / 3);
    }

    IEnumerator PlayOutEnd()
    {
        //等1s后小鸟飞走
        yield return new WaitForSeconds(1);

        birdAnim.Play("map_out");

        // The total wait from PlayOutEnd's start equals map_out's length.
        yield return new WaitForSeconds(birdAnim["map_out"].length - 1);

        //隐藏mailAnim
        mailAnim.gameObject.SetActive(false);

        // Back to Outing, so the next PlayInAnim is accepted.
        mBirdStatus = BirdStatus.Outing;
    }
}
