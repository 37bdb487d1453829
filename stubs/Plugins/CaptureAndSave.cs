// Stand-in for the CaptureAndSave plug-in and the phone's gallery it saves into: a PNG file in
// Gallery/ under Application.persistentDataPath.
using System.IO;
using UnityEngine;

namespace CaptureAndSaveLib
{
	/// <summary>Holds the namespace that the game imports; the plug-in's own types are not needed.</summary>
	internal static class Namespace
	{
	}
}

public class CaptureAndSave : MonoBehaviour
{
	public void SaveTextureToGallery(Texture2D texture)
	{
		string folder = Path.Combine(Application.persistentDataPath, "Gallery");
		Directory.CreateDirectory(folder);
		string file = Path.Combine(folder, string.Format("Image{0:D3}.png", Directory.GetFiles(folder).Length + 1));
		File.WriteAllBytes(file, texture.EncodeToPNG());
		Debug.Log(string.Format("[gallery] saved {0}x{1} image to {2}", texture.width, texture.height, file));
	}
}
