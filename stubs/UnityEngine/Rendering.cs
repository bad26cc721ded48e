// Stand-in for the Unity engine's camera, canvas, textures and audio. Nothing is drawn and no sound is played:
// a read of the screen gives a blank opaque image, and an AudioSource keeps what it was told to play.
using System.IO;
using System.Linq;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get { return Screen.width / (float)Screen.height; } }
        public RenderTexture targetTexture { get; set; }

        /// <summary>
        /// Draws nothing, unlike Unity, which renders into targetTexture or the screen.
        /// </summary>
        public void Render()
        {
        }
    }

    public enum RenderMode { ScreenSpaceOverlay }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }
    }

    public class RenderTexture : Object
    {
        public RenderTexture(int width, int height, int depth)
        {
        }

        public static RenderTexture active { get; set; }
    }

    public enum TextureFormat { RGBA32 = 4 }

    public class Texture2D : Object
    {
        private Color[] pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Reinitialize(width, height);
        }

        public int width { get; private set; }
        public int height { get; private set; }

        public bool Reinitialize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
            return true;
        }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            return Enumerable.Range(0, blockWidth * blockHeight).Select(i => pixels[(y + i / blockWidth) * width + x + i % blockWidth]).ToArray();
        }

        public void SetPixels(Color[] colors)
        {
            pixels = (Color[])colors.Clone();
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    pixels[(destY + y) * width + destX + x] = new Color(0f, 0f, 0f, 1f);
                }
            }
        }

        /// <summary>
        /// Empty, as the pixels live only in the managed array; Unity uploads them to the GPU here.
        /// </summary>
        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            byte[] data = new byte[width * height * 4];
            for (int i = 0; i < pixels.Length; i++)
            {
                Color c = pixels[(height - 1 - i / width) * width + i % width];
                data[i * 4] = (byte)(c.r * 255f);
                data[i * 4 + 1] = (byte)(c.g * 255f);
                data[i * 4 + 2] = (byte)(c.b * 255f);
                data[i * 4 + 3] = (byte)(c.a * 255f);
            }
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WritePng(data, width, height, ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }
    }

    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // Only the name is kept; length, channels and frequency are ignored, so the clip has
            // no sample data.
            return new AudioClip { name = name };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        public void Play()
        {
        }

        public void Stop()
        {
        }

        /// <summary>
        /// Replaces the source's clip, which Unity's PlayOneShot leaves unchanged; nothing is
        /// played.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
            this.clip = clip;
        }
    }
}
