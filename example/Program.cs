/*
 * Runs the game from console commands. Each command acts once (a key press, a button click, a
 * parental gate answer or an ad event), then Run advances frames and prints scene, music and ad
 * changes. The static fields hold the values last printed, so only changes are reported. Main
 * returns 1 when no scene manager has appeared for over 100 frames.
 */
using System;
using UnityEngine;

/// <summary>
/// Starts the game as Unity would and reads commands: click &lt;GameButtonId&gt;, back, frames N,
/// gate pass|fail (answers the parental gate), ad ready &lt;location&gt;|close|session (the ad service's
/// part), quit. Prints what the game does.
/// </summary>
public static class Program
{
	static GameMainController sController;
	/// <summary>
	/// Values last printed, which Run compares against on every frame.
	/// </summary>
	static GameSceneId sShownScene = GameSceneId.None;
	static string sShownMusic = string.Empty;
	static int sFramesWithoutScene;
	static string sShownAd;

	public static int Main()
	{
		sController = SceneContent.StartGame();
		// Lets the first scene come up before the prompt is shown.
		if (!Run(30)) return 1;
		Console.WriteLine("commands: click <GameButtonId> | back | frames <n> | gate pass|fail | ad ready <location>|close|session | quit");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			Console.WriteLine("> " + line.Trim());
			switch (words[0])
			{
				case "quit": return 0;
				case "back": Host.PressKey(KeyCode.Escape); break;
				case "frames": break;
				case "gate":
					if (!TabTale.Plugins.PSDK.PsdkTestControl.AnswerParentalGate(words.Length > 1 && words[1] == "pass"))
						Console.WriteLine("no parental gate is showing");
					break;
				case "ad":
					if (words.Length > 2 && words[1] == "ready") TabTale.Plugins.PSDK.PsdkTestControl.SetLocationReady(words[2], true);
					else if (words.Length > 1 && words[1] == "close") TabTale.Plugins.PSDK.PsdkTestControl.CloseLocation();
					else if (words.Length > 1 && words[1] == "session") TabTale.Plugins.PSDK.PsdkTestControl.RaiseResume(TabTale.Plugins.PSDK.AppLifeCycleResumeState.ALCRS_NEW_SESSION);
					else { Console.WriteLine("unknown command"); continue; }
					break;
				case "click":
					GameButtonId id;
					GameObject button = words.Length > 1 && Enum.TryParse(words[1], out id) ? SceneContent.FindButton(id) : null;
					if (button == null) { Console.WriteLine("no such button shows"); continue; }
					UICamera.Click(button);
					break;
				default: Console.WriteLine("unknown command"); continue;
			}
			// "frames 5" runs 5 frames; any other command that gets here runs 60.
			int frames = words[0] == "frames" && words.Length > 1 ? int.Parse(words[1]) : 60;
			if (!Run(frames)) return 1;
		}
		return 0;
	}

	/// <summary>Runs frames and prints what changed; false when the run must stop.</summary>
	static bool Run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			Host.RunFrame();
			if (Host.QuitRequested) { Console.WriteLine("[game] quit"); Environment.Exit(0); }
			// A scene id is printed only while a scene manager exists, so ids seen during a switch
			// are not reported.
			if (sController.CurSceneManager != null && sController.CurSceneId != sShownScene)
			{
				sShownScene = sController.CurSceneId;
				Console.WriteLine("[scene] " + sShownScene);
			}
			string music = sController.BgMusicIsPlaying ? sController.BgMusicName : "off";
			if (music != sShownMusic)
			{
				sShownMusic = music;
				Console.WriteLine("[music] " + music);
			}
			if (TabTale.Plugins.PSDK.PsdkTestControl.ShownLocation != sShownAd)
			{
				// A null sShownAd means no ad was showing, so the change is a new ad; otherwise
				// the previous ad has closed.
				Console.WriteLine(sShownAd == null ? "[ad] " + TabTale.Plugins.PSDK.PsdkTestControl.ShownLocation + " shown" : "[ad] " + sShownAd + " closed");
				sShownAd = TabTale.Plugins.PSDK.PsdkTestControl.ShownLocation;
			}
			// Counts consecutive frames without a manager; any frame with one resets the count to
			// 0, so the run stops on the 101st.
			sFramesWithoutScene = sController.CurSceneManager == null ? sFramesWithoutScene + 1 : 0;
			if (sFramesWithoutScene > 100)
			{
				Console.WriteLine("[host] the game switched to a scene this example does not hold; the run stops here");
				return false;
			}
		}
		return true;
	}
}
