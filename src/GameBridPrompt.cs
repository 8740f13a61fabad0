using UnityEngine;

/// <summary>
/// The hint that points at the mail bird until the player first taps it: its children show or hide.
/// </summary>
public class GameBridPrompt : MonoBehaviour
{
	public void setPrompt(bool pShow)
	{
		foreach (Transform child in transform) {
			child.gameObject.SetActive(pShow);
		}
	}
}
