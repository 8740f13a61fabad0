/*
 * Loads an audio clip from Resources by path into this GameObject's AudioSource and plays it when
 * music is on, first unloading any clip the source held. clean does only the unloading.
 */
using UnityEngine;

public class GameUIAnimationScound : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	}

    // Update is called once per frame
    void Update () 
	{
	}

    void playAniSound(string pCurAudioName)
    {
        if (gameObject.GetComponent<AudioSource>().clip != null)
        {
            Resources.UnloadAsset(gameObject.GetComponent<AudioSource>().clip);
            gameObject.GetComponent<AudioSource>().clip = null;
        }
        // If the path loads nothing, the source is left with no clip, since the old one was
        // cleared above.
        AudioClip clip = Resources.Load(pCurAudioName, typeof(AudioClip)) as AudioClip;
        if (clip != null)
        {
            gameObject.GetComponent<AudioSource>().clip = clip;
			if(GameMainController.SharedController.MusicIsOn)
				gameObject.GetComponent<AudioSource>().Play();
        }
		if(GameMainController.SharedController.MusicIsOn)
			GetComponent<AudioSource>().Play();
    }

    void clean()
    {
        if (gameObject.GetComponent<AudioSource>().clip != null)
        {
            Resources.UnloadAsset(gameObject.GetComponent<AudioSource>().clip);
            gameObject.GetComponent<AudioSource>().clip = null;
        }
    }
}
