using System;

namespace RenreRia.SceneManagement
{
	/// <summary>
	/// The parts of a scene that its manager builds and cleans.
	/// </summary>
	[Flags]
	public enum SceneElementType
	{
		None = 0,
		Background = 1,
		Content = 2,
		UI = 4
	}
}
