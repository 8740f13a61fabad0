/// <summary>
/// A UI button that carries a GameButtonId, so one handler can tell the buttons apart.
/// </summary>
public interface IGameUIButtonIdentifier
{
	GameButtonId ButtonId { get; }
}
