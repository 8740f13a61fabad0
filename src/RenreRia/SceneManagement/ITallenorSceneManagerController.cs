using UnityEngine;

namespace RenreRia.SceneManagement
{
	/// <summary>
	/// What a scene manager asks of the controller that loads it: the music switch, the roots its
	/// background, content and UI go under, and the word that the scene has ended.
	/// </summary>
	public interface ITallenorSceneManagerController
	{
		bool MusicIsOn { get; set; }

		Transform SceneRootTrans { get; }

		Transform SceneBackgroundRootTrans { get; }

		Transform SceneUIRootTrans { get; }

		void OnSceneManagerEnded(TallenorSceneManagerBase pSceneManager);
	}
}
