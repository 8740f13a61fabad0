using System;
using UnityEngine;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// A UI widget with its content data: NGUI's press and click on it raise onWidgetPressed and
	/// onWidgetClicked.
	/// </summary>
	public class TallenorUIWidget<TData> : MonoBehaviour where TData : TallenorUIWidgetData, new()
	{
		public TData contentData = new TData();

		public event Action<TallenorUIWidget<TData>> onWidgetClicked;
		public event Action<TallenorUIWidget<TData>, bool> onWidgetPressed;

		private bool mPressed;
		private int mDepth;

		public virtual bool Pressed
		{
			get { return mPressed; }
			set
			{
				mPressed = value;
				UpdateWidget();
			}
		}

		public virtual int Depth
		{
			get { return mDepth; }
			set { mDepth = value; }
		}

		// Shows the widget's state; each kind of widget draws its own.
		protected virtual void UpdateWidget()
		{
		}

		protected virtual void OnClick()
		{
			if (onWidgetClicked != null) {
				onWidgetClicked(this);
			}
		}

		protected virtual void OnPress(bool pIsDown)
		{
			if (onWidgetPressed != null) {
				onWidgetPressed(this, pIsDown);
			}
		}

		void Awake()
		{
			Init();
		}

		// Prepares the widget when it wakes; each kind of widget finds its own parts.
		protected virtual void Init()
		{
		}
	}
}
