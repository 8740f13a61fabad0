/*
 * Shows a positive score as digit sprites on up to three objects, each sprite named after its
 * digit, and plays a scale-from tween on digits that pop. The digits fill the slots from the first
 * object onward, so shorter scores use fewer objects.
 */
using UnityEngine;

public class GameUIScoreEffects : MonoBehaviour 
{
	public GameObject mFirstObj;
	public GameObject mSecondObj;
	public GameObject mThirdObj;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public bool IsEffectShowing()
	{
		return gameObject.activeSelf;
	}
	
	public void showEffect()
	{
		gameObject.SetActive(true);
	}

	public void hideEffect()
	{
		gameObject.SetActive(false);
	}
	
	public void addScoreEffect(int pScore)
	{
		// A zero or negative score hides the whole effect.
		if(pScore <= 0)
		{
			gameObject.SetActive(false);
			return;
		}
		
		// For 205 this gives first 2, second 0, third 5.
		int firstNumber = pScore / 100;
		int secondNumber = pScore / 10%10;
		int thirdNumber = pScore %10;
		
		// For a single digit, only the first slot shows it: the ones digit.
		if(firstNumber == 0 && secondNumber == 0)
		{
			mFirstObj.SetActive(true);
			mSecondObj.SetActive(false);
			mThirdObj.SetActive(false);
			
			mFirstObj.GetComponent<UISprite>().spriteName = thirdNumber.ToString();
			// The scale is reset to one before ScaleFrom, so each pop goes from 2x back to normal
			// size.
			mFirstObj.transform.localScale = Vector3.one;
			iTween.ScaleFrom(mFirstObj, iTween.Hash("scale", Vector3.one * 2, "time", 0.2F, "easetype", iTween.EaseType.easeOutBack));

		}
		else if(firstNumber == 0)
		{
			// For two digits, the first slot shows the tens and the second the ones.
			mFirstObj.SetActive(true);
			mSecondObj.SetActive(true);
			mThirdObj.SetActive(false);
			
			mFirstObj.GetComponent<UISprite>().spriteName = secondNumber.ToString();
			mSecondObj.GetComponent<UISprite>().spriteName = thirdNumber.ToString();

			mFirstObj.transform.localScale = Vector3.one;
			mSecondObj.transform.localScale = Vector3.one;

			// The ones digit always pops, and the tens digit pops too only when the ones digit is
			// 0: 20 pops both, 21 pops only the ones.
			iTween.ScaleFrom(mSecondObj, iTween.Hash("scale", Vector3.one * 2, "time", 0.2F, "easetype", iTween.EaseType.easeOutBack));
			if(thirdNumber == 0)
			{
				iTween.ScaleFrom(mFirstObj, iTween.Hash("scale", Vector3.one * 2, "time", 0.2F, "easetype", iTween.EaseType.easeOutBack));
			}
		}else
		{
			mFirstObj.SetActive(true);
			mSecondObj.SetActive(true);
			mThirdObj.SetActive(true);
			
			mFirstObj.GetComponent<UISprite>().spriteName = firstNumber.ToString();
			mSecondObj.GetComponent<UISprite>().spriteName = secondNumber.ToString();
			mThirdObj.GetComponent<UISprite>().spriteName = thirdNumber.ToString();
			
			mFirstObj.transform.localScale = Vector3.one;
			mSecondObj.transform.localScale = Vector3.one;
			mThirdObj.transform.localScale = Vector3.one;

			// For three digits, the ones digit always pops.
			iTween.ScaleFrom(mThirdObj, iTween.Hash("scale", Vector3.one * 2, "time", 0.2F, "easetype", iTween.EaseType.easeOutBack));

			if(thirdNumber == 0)
			{
				iTween.ScaleFrom(mSecondObj, iTween.Hash("scale", Vector3.one * 2, "time", 0.2F, "easetype", iTween.EaseType.easeOutBack));
			}

			// The hundreds digit pops whenever the tens digit is 0, whatever the ones digit: 305
			// pops the ones and the hundreds, and 300 pops all three.
			if(secondNumber == 0)
			{
				iTween.ScaleFrom(mFirstObj, iTween.Hash("scale", Vector3.one * 2, "time", 0.2F, "easetype", iTween.EaseType.easeOutBack));
			}
		}
	
	}

}
