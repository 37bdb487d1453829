// Stand-in for Unity's audio, particles, textures and cameras. Nothing is heard or drawn: a source
// plays for its clip's length in simulated time, a camera renders blank pixels, and a texture
// encodes to a real PNG of its pixels through StbImageWriteSharp.
using System;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>Reads the length from a RIFF/WAVE file: data bytes over bytes per second.</summary>
        internal static AudioClip FromWav(byte[] wav)
        {
            int byteRate = 0, dataSize = 0;
            for (int pos = 12; pos + 8 <= wav.Length;)
            {
                string id = System.Text.Encoding.ASCII.GetString(wav, pos, 4);
                int size = BitConverter.ToInt32(wav, pos + 4);
                if (id == "fmt ")
                    byteRate = BitConverter.ToInt32(wav, pos + 16);
                else if (id == "data")
                    dataSize = Math.Min(size, wav.Length - pos - 8);
                pos += 8 + size + (size & 1);
            }
            return new AudioClip { length = byteRate > 0 ? (float)dataSize / byteRate : 0 };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;

        bool playing;
        double startedAt;

        public bool isPlaying
        {
            get { return playing && clip && (loop || Engine.time - startedAt < clip.length - 1e-6); }
        }

        /// <summary>The audio output: says what starts playing, then plays it in silence.</summary>
        public void Play()
        {
            playing = clip;
            startedAt = Engine.time;
            if (playing)
                Debug.Write("audio", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} plays {1} at volume {2:F2}", name, clip.name, volume));
        }

        public void Stop() { playing = false; }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Once set, this stays true. In Unity a non-looping system stops after its duration.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Debug.Write("particles", name + " plays");
        }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
    public enum RenderTextureFormat { ARGB32 = 0 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// textureFormat and mipChain are ignored; every texture keeps float colours.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        internal static Texture2D FromPngHeader(byte[] png)
        {
            Func<int, int> bigEndian = at => (png[at] << 24) | (png[at + 1] << 16) | (png[at + 2] << 8) | png[at + 3];
            // Only the width and height are read from the IHDR chunk, and the pixels are left at
            // their default. Unity loads the image itself.
            return new Texture2D(bigEndian(16), bigEndian(20));
        }

        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        public Color GetPixel(int x, int y) { return pixels[y * width + x]; }

        /// <summary>Copies from the active render target, whose pixels are blank (opaque black).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height && destY + y < height; y++)
                for (int x = 0; x < (int)source.width && destX + x < width; x++)
                    SetPixel(destX + x, destY + y, Color.black);
        }

        public void Apply() { }

        /// <summary>An 8-bit RGBA PNG of the pixels, rows from the top, encoded by StbImageWriteSharp.</summary>
        public byte[] EncodeToPNG()
        {
            byte[] rgba = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color c = GetPixel(x, height - 1 - y);
                    float[] channels = { c.r, c.g, c.b, c.a };
                    for (int k = 0; k < 4; k++)
                        rgba[(y * width + x) * 4 + k] = (byte)Math.Round(Math.Clamp(channels[k], 0f, 1f) * 255);
                }
            MemoryStream png = new MemoryStream();
            new ImageWriter().WritePng(rgba, width, height, ColorComponents.RedGreenBlueAlpha, png);
            return png.ToArray();
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        RenderTexture(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            // Each call makes a new texture and ignores depthBuffer and format, where Unity reuses
            // textures from a pool.
            return new RenderTexture(width, height);
        }

        public static void ReleaseTemporary(RenderTexture temp) { Destroy(temp); }
    }

    /// <summary>An orthographic camera: world units map to pixels by orthographicSize, centred on its position.</summary>
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public float orthographicSize = 5;

        public static Camera main
        {
            get
            {
                foreach (GameObject root in Engine.RootObjects)
                    foreach (GameObject go in Engine.Subtree(root))
                        if (go.tag == "MainCamera" && go.GetComponent<Camera>() is Camera c && c.isActiveAndEnabled)
                            return c;
                return null;
            }
        }

        public int pixelWidth { get { return targetTexture ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture ? targetTexture.height : Screen.height; } }

        /// <summary>Renders nothing: the renderer is not rebuilt.</summary>
        public void Render() { }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            // The camera's rotation and scale are ignored.
            float scale = pixelHeight / (2 * orthographicSize);
            Vector3 offset = position - transform.position;
            return new Vector3(offset.x * scale + pixelWidth / 2f, offset.y * scale + pixelHeight / 2f, offset.z);
        }
    }
}
