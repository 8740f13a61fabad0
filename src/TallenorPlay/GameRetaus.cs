using System;
using UnityEngine;
using RenreRia.GlobalCommon;

namespace TallenorPlay
{
	/// <summary>
	/// The rate-us popup: Rate opens the game's page in the store and the popup is not shown again;
	/// Later and the back key only close it. Either way it raises onRetausProcessFinished and goes.
	/// </summary>
	public class GameRetaus : MonoBehaviour
	{
		public TallenorUISpriteButton rateButton;
		public TallenorUISpriteButton laterButton;
		public string rateUrl;

		public event Action onRetausProcessFinished;

		void Start()
		{
			rateButton.onWidgetClicked += OnRateClicked;
			laterButton.onWidgetClicked += OnLaterClicked;
		}

		public void ProcessBackEvent()
		{
			Finish();
		}

		private void OnRateClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton)
		{
			GameData.SharedData.RateusIsRated = true;
			Application.OpenURL(rateUrl);
			Finish();
		}

		private void OnLaterClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton)
		{
			Finish();
		}

		private void Finish()
		{
			if (onRetausProcessFinished != null) {
				onRetausProcessFinished();
			}
			Destroy(gameObject);
		}
	}
}
