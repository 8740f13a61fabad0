/*
 * Toggles the renderer's main texture between normal and selected, showing lightTrans only while
 * selected; IsSelected compares the current texture with selected.
 */
using UnityEngine;

public class ToggleTexture : MonoBehaviour {

    public Texture normal;

    public Texture selected;

    public Transform lightTrans;

    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public bool IsSelected
    {
        get
        {
            // Reading and writing material uses this renderer's own material instance.
            return (this.GetComponent<Renderer>().material.mainTexture == selected);
        }
        set
        {
            if (value)
            {
                this.lightTrans.gameObject.SetActive(true);
                this.GetComponent<Renderer>().material.mainTexture = selected;
            }
            else
            {
                this.lightTrans.gameObject.SetActive(false);
                this.GetComponent<Renderer>().material.mainTexture = normal;
            }
        }
    }
}
