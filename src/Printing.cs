using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Static class containing methods to print Textures, render targets, and screenshots.
/// </summary>
public static class Printing {

	static CaptureAndSave mobileCapture;

	public static void InitMobile (CaptureAndSave mobileCapture) {
		Printing.mobileCapture = mobileCapture;
	}

	/// <summary>
	/// Prints a screenshot of the whole screen.
	/// </summary>
	public static void PrintScreen (string filename) {
		PrintScreen(filename, PrinterPlugin.PrintScaleMode.NO_SCALE, new Rect(0, 0, Screen.width, Screen.height));
	}

	/// <summary>
	/// Prints a screenshot of a defined area on the screen.
	/// </summary>
	public static void PrintScreen (string filename, Rect sourceRect) {
		PrintScreen(filename, PrinterPlugin.PrintScaleMode.NO_SCALE, sourceRect);
	}

	/// <summary>
	/// Prints a screenshot of the whole screen.
	/// </summary>
	public static void PrintScreen (string filename, PrinterPlugin.PrintScaleMode scaleMode) {
		PrintScreen(filename, scaleMode, new Rect(0, 0, Screen.width, Screen.height));
	}

	/// <summary>
	/// Prints a screenshot of a defined area on the screen.
	/// </summary>
	public static void PrintScreen (string filename, PrinterPlugin.PrintScaleMode scaleMode, Rect sourceRect) {

		Texture2D printable = ReadPrintableTexture(sourceRect);
		PrintTexture(printable, filename, scaleMode);

		// The texture was created just above, so it is destroyed here once printing returns.
		// Textures handed straight to PrintTexture are never destroyed by this class.
		UnityEngine.Object.Destroy(printable);
	}

	/// <summary>
	/// Prints the rendered visuals of a camera.
	/// </summary> 
	public static void PrintCamera (Camera camera, string filename) {
		PrintCamera(camera, filename, PrinterPlugin.PrintScaleMode.NO_SCALE, camera.pixelWidth, camera.pixelHeight);
	}

	/// <summary>
	/// Prints the rendered visuals of a camera.
	/// </summary>
	public static void PrintCamera (Camera camera, string filename, PrinterPlugin.PrintScaleMode scaleMode) {
		PrintCamera(camera, filename, scaleMode, camera.pixelWidth, camera.pixelHeight);
	}

	/// <summary>
	/// Prints the rendered visuals of a camera.
	/// </summary>
	public static void PrintCamera (Camera camera, string filename, int renderWidth, int renderHeight) {
		PrintCamera(camera, filename, PrinterPlugin.PrintScaleMode.NO_SCALE, renderWidth, renderHeight);
	}

	/// <summary>
	/// Prints the rendered visuals of a camera.
	/// </summary> 
	public static void PrintCamera (Camera camera, string filename, PrinterPlugin.PrintScaleMode scaleMode, int renderWidth, int renderHeight) {

		Texture2D printable = ReadPrintableTexture(camera, renderWidth, renderHeight);
		PrintTexture(printable, filename, scaleMode);

		// Same ownership rule as PrintScreen: this method made the texture, so it frees it.
		UnityEngine.Object.Destroy(printable);
	}

	/// <summary>
	/// Prints a Texture2D. This method will act differently depending on the platform we're running on.
	/// </summary>
	public static void PrintTexture (Texture2D printable, string filename) {
		PrintTexture(printable, filename, PrinterPlugin.PrintScaleMode.NO_SCALE);
	}

	/// <summary>
	/// Prints a Texture2D. This method will act differently depending on the platform we're running on.
	/// </summary>
	public static void PrintTexture (Texture2D printable, string filename, PrinterPlugin.PrintScaleMode scaleMode) {
		if (Application.isMobilePlatform) {//Mobile (Android & iOS)
			PrintTextureMobile(printable, filename);
		}
		else if (Application.isWebPlayer) {//Browser Builds
			PrintTextureWebPlayer(printable);
		}
		else {//Desktop (Windows, Mac, Linux)
			PrintTextureDesktop(printable, scaleMode);
		}
	}

	private static void PrintTextureMobile (Texture2D printable, string filename) {
		// mobileCapture stays null until InitMobile has been called, so printing on a phone before
		// that throws a NullReferenceException.
		mobileCapture.SaveTextureToGallery(printable);
	}

	private static void PrintTextureWebPlayer (Texture2D printable) {

		//Encode our Texture2D data as a base 64 string
		string base64String = Convert.ToBase64String(printable.EncodeToPNG());

		//JavaScript: Pop up a new window which contains our base64 PNG, which will then be sent to the printer.
		StringBuilder js = new StringBuilder();
		js.Append("var printable;");
		// Chrome opens the image through a data:text/html URL, while other browsers get an image
		// written into a blank window.
		js.Append("if(navigator.userAgent.toLowerCase().indexOf('chrome')>-1){");
		js.Append("var data = ")
		.Append("\"<img src='data:image/octet-stream;base64,")
		.Append(base64String)
		.Append("'>\";");
		js.Append("printable = window.open(\"data:text/html,\" + encodeURIComponent(data), \"_blank\");");
		js.Append("}else{");
		js.Append("printable = window.open();");
		js.Append("printable.document.open();");
		js.Append("printable.document.write(\"<img src=\\\"data:image/png;base64,")
		.Append(base64String)
		.Append("\\\"></img>\");");
		js.Append("printable.document.close();");
		js.Append("}");
		js.Append("printable.print();");
		// Base64 text contains only letters, digits, '+', '/' and '='. It therefore contains no
		// quote characters and can sit inside the JavaScript string literals.
		Application.ExternalEval(js.ToString());
	}

	private static void PrintTextureDesktop (Texture2D printable, PrinterPlugin.PrintScaleMode scaleMode) {
		PrinterPlugin.print(
			printable: printable, 
			vertical: true, 
			scaleMode: scaleMode
		);
	}

	/// <summary>
	/// The render size may differ from the camera's own pixel size. For example, 2048x1536 from a
	/// 1024x768 camera gives a higher-resolution print.
	/// </summary>
	private static Texture2D ReadPrintableTexture (Camera printerCamera, int renderWidth, int renderHeight) {

		//Create a temporary RenderTexture to hold the new bits of our visuals.
		//No Depth or Anti-Aliasing is required for a printable texture.
		RenderTexture tempRender = RenderTexture.GetTemporary(renderWidth, renderHeight, 0, RenderTextureFormat.ARGB32);		
		// Remember whatever render target was active so it can be put back afterwards. Otherwise
		// later rendering and reads in the frame would go to the temporary texture.
		RenderTexture oldRender = RenderTexture.active;

		//Assign and render the RenderTexture from our supplied camera.
		printerCamera.targetTexture = tempRender;
		// ReadPixels copies from RenderTexture.active, so the temporary target must be active
		// before the read below.
		RenderTexture.active = tempRender;
		printerCamera.Render();

		//Read the pixels from the RenderTexture, copying them into our printable texture.
		Texture2D printableTexture = ReadPrintableTexture(renderWidth, renderHeight);

		//Reset our state, and discard the temporary render.
		printerCamera.targetTexture = null;
		// Restore only after ReadPixels has finished, because the read depends on tempRender still
		// being active.
		RenderTexture.active = oldRender;
		// Release only after the camera has been detached. A camera still targeting a released
		// temporary texture would render into a buffer that may be handed out again.
		RenderTexture.ReleaseTemporary(tempRender);

		//Return our newly created Texture2D.
		return printableTexture;
	}

	private static Texture2D ReadPrintableTexture (Rect sourceRect) {
		// Casting to int drops any fractional part of the width and height, so a 100.7-wide rect
		// yields a 100-pixel texture. RGB24 carries no alpha, so transparency is lost.
		Texture2D printableTexture = new Texture2D((int)sourceRect.width, (int)sourceRect.height, TextureFormat.RGB24, false);
		// Pixels from sourceRect land at the texture's origin (0,0), so the texture only needs to
		// match the rect's size, not its position.
		printableTexture.ReadPixels(sourceRect, 0, 0);
		// Apply pushes the CPU-side pixel changes to the GPU copy of the texture.
		printableTexture.Apply();
		return printableTexture;
	}

	private static Texture2D ReadPrintableTexture (int width, int height) {
		return ReadPrintableTexture(new Rect(0, 0, width, height));
	}
}
