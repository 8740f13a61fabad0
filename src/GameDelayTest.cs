/*
 * Activates the assigned target object once targetTime seconds have passed after Start, using a
 * coroutine.
 */
using UnityEngine;
using System.Collections;

public class GameDelayTest : MonoBehaviour {
	public GameObject targetObj;
	public float targetTime = 2;
	// Use this for initialization
	void Start () {
		StartCoroutine(StartDelay());
	}

	IEnumerator StartDelay(){
		yield return new WaitForSeconds(targetTime);
		targetObj.SetActive(true);
	}
}
