using UnityEngine;

/// <summary>
/// What the groom says on the dance's score card: one of the bubbles shows, the others hide.
/// </summary>
public class DanceShowPopelTalk : MonoBehaviour
{
	public GameObject mPerfectTalk;
	public GameObject mAwesomeTalk;
	public GameObject mGoodTalk;

	public void setTalkActive(GameObject pTalk)
	{
		foreach (GameObject talk in new GameObject[] {mPerfectTalk, mAwesomeTalk, mGoodTalk}) {
			talk.SetActive(talk == pTalk);
		}
	}
}
