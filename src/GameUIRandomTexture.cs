/*
 * On Start, picks one name at random from targetTexNames and loads that texture from Resources
 * into this UITexture.
 */
using UnityEngine;

public class GameUIRandomTexture : MonoBehaviour {

	public string[] targetTexNames;

	// Use this for initialization
	void Start () 
	{
		int index = Random.Range(0, targetTexNames.Length);

		gameObject.GetComponent<UITexture>().mainTexture = (Texture)Resources.Load(targetTexNames[index], typeof(Texture2D));

	}
}
