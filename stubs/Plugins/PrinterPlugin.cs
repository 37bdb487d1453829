// Stand-in for the PrinterPlugin plug-in and the printer it drives: each page is written as a PNG
// into Printed/ under Application.persistentDataPath and logged with its size, orientation and
// scale mode.
using System.IO;
using UnityEngine;

public static class PrinterPlugin
{
	public enum PrintScaleMode
	{
		NO_SCALE,
		PAGE_WIDTH,
		PAGE_HEIGHT
	}

	public static void print(Texture2D printable, bool vertical, PrintScaleMode scaleMode)
	{
		string folder = Path.Combine(Application.persistentDataPath, "Printed");
		Directory.CreateDirectory(folder);
		string file = Path.Combine(folder, string.Format("Page{0:D3}.png", Directory.GetFiles(folder).Length + 1));
		File.WriteAllBytes(file, printable.EncodeToPNG());
		Debug.Log(string.Format("[printer] printed {0}x{1} page, {2}, {3}, to {4}", printable.width, printable.height,
			vertical ? "portrait" : "landscape", scaleMode, file));
	}
}
