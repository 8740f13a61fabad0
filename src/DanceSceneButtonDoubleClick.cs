using RenreRia.EmbeddedAdvertising;

/// <summary>
/// A dance button taken with two taps; the second one scores.
/// </summary>
public class DanceSceneButtonDoubleClick : DanceSceneButton
{
	public void init()
	{
		StartBeat(2);
	}

	public void setButtonPosition(TallenorDanceTwoButtonClickData pData, bool pCanClick)
	{
		PlaceButton(pData.x, pData.y, pCanClick);
	}
}
