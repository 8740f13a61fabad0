// Stand-in for the device's photo album: its picker, which answers with the picture the host says
// the user picks (none: the user closes the picker), and the photos saved to it, written as PNG
// files in a folder of the run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

public static class DevicePhotoAlbum
{
	static readonly List<string> sSavedPhotos = new List<string>();

	/// <summary>The host's part: the file of the picture the user picks next; null when the user closes the picker.</summary>
	public static string PickedImagePath { get; set; }

	/// <summary>The album's folder.</summary>
	public static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "run", "album"); } }

	/// <summary>The files of the photos saved since the start, in order.</summary>
	public static IList<string> SavedPhotos { get { return sSavedPhotos.AsReadOnly(); } }

	/// <summary>Shows the picker beside the screen point; answers the file of the picture picked, or null.</summary>
	public static string PickImage(Vector2 pAnchor)
	{
		System.Console.WriteLine("[album] picker at " + pAnchor + ": " + (PickedImagePath ?? "closed"));
		return PickedImagePath;
	}

	/// <summary>Writes the PNG into the album; the task ends when it is written.</summary>
	public static Task SavePhoto(byte[] pPng)
	{
		Directory.CreateDirectory(Folder);
		string file = Path.Combine(Folder, "photo_" + (sSavedPhotos.Count + 1) + ".png");
		sSavedPhotos.Add(file);
		System.Console.WriteLine("[album] photo saved: " + file);
		return File.WriteAllBytesAsync(file, pPng);
	}

	internal static void Reset()
	{
		PickedImagePath = null;
		sSavedPhotos.Clear();
		if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
	}
}
