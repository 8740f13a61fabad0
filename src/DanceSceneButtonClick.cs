using RenreRia.EmbeddedAdvertising;

/// <summary>
/// A dance button taken with one tap.
/// </summary>
public class DanceSceneButtonClick : DanceSceneButton
{
	public void Init()
	{
		StartBeat(1);
	}

	public void SetButtonPosition(TallenorDanceOneButtonClickData pData, bool pCanClick)
	{
		PlaceButton(pData.x, pData.y, pCanClick);
	}
}
