/*
 * Stand-in for the Unity engine: textures and materials. Pixels are kept as bytes, RGB for RGB24
 * and RGBA otherwise; PNG files are decoded with StbImageSharp and encoded with StbImageWriteSharp.
 * A material keeps each value set on it by its name, since there is no shader to give it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine {

    public enum TextureFormat { RGB24, RGBA32, ARGB32 }

    public class Texture : Object {
        internal byte[] pixels;
        internal readonly int channels;

        public int width { get; protected set; }
        public int height { get; protected set; }

        protected Texture(int width, int height, int channels) {
            this.width = width;
            this.height = height;
            this.channels = channels;
            pixels = new byte[width * height * channels];
        }
    }

    public class Texture2D : Texture {
        public static Texture2D whiteTexture { get; } = new Texture2D(4, 4, TextureFormat.RGBA32, false) { pixels = Enumerable.Repeat((byte)255, 64).ToArray() };

        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear = false)
            : base(width, height, format == TextureFormat.RGB24 ? 3 : 4) { }

        public void LoadImage(byte[] data) {
            var image = ImageResult.FromMemory(data, (StbImageSharp.ColorComponents)channels);
            width = image.Width;
            height = image.Height;
            pixels = image.Data;
        }

        /// <summary>
        /// Copies the rectangle of RenderTexture.active's pixels to (destX, destY) of this texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) {
            var active = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++) {
                for (int x = 0; x < (int)source.width; x++) {
                    int from = (((int)source.y + y) * active.width + (int)source.x + x) * active.channels;
                    int to = ((destY + y) * width + destX + x) * channels;
                    for (int c = 0; c < channels; c++) { pixels[to + c] = active.pixels[from + c]; }
                }
            }
        }

        public byte[] EncodeToPNG() {
            var stream = new MemoryStream();
            new ImageWriter().WritePng(pixels, width, height, (StbImageWriteSharp.ColorComponents)channels, stream);
            return stream.ToArray();
        }
    }

    public class RenderTexture : Texture {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth) : base(width, height, 4) { }
    }

    public class Material : Object {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void SetTexture(string name, Texture value) { _values[name] = value; }
        public void SetVector(string name, Vector4 value) { _values[name] = value; }
        public void SetFloat(string name, float value) { _values[name] = value; }

        public Texture GetTexture(string name) { return (Texture)_values.GetValueOrDefault(name); }
        public Vector4 GetVector(string name) { return (Vector4)_values[name]; }
    }
}
