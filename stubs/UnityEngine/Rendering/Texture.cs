// Stand-in for Unity's textures (Texture, Texture2D, RenderTexture, TextureFormat): a Texture2D
// holds its pixels (y = 0 is the bottom row), ReadPixels reads a blank (black) screen, and
// EncodeToPNG writes a real PNG of the pixels. Nothing is uploaded or rendered.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
    }

    public class Texture2D : Texture
    {
        private readonly Color[] _pixels;

        public TextureFormat format { get; }

        private bool HasAlpha => format != TextureFormat.RGB24;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            _pixels = new Color[width * height];
            if (!HasAlpha)
            {
                Array.Fill(_pixels, Color.black);
            }
        }

        // Coordinates outside the texture wrap around (Unity's default repeat mode).
        private int Index(int x, int y) => ((y % height + height) % height) * width + (x % width + width) % width;

        public Color GetPixel(int x, int y) => _pixels[Index(x, y)];

        public void SetPixel(int x, int y, Color color)
        {
            if (!HasAlpha)
            {
                color.a = 1f;
            }
            _pixels[Index(x, y)] = color;
        }

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < _pixels.Length; i++)
            {
                SetPixel(i % width, i / width, colors[i]);
            }
        }

        // Uploads to the graphics card in Unity; the pixels here are already current.
        public void Apply()
        {
        }

        // Copies the source rectangle of the screen, which is blank (black), to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int w = Math.Min((int)source.width, width - destX);
            int h = Math.Min((int)source.height, height - destY);
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    SetPixel(destX + x, destY + y, Color.black);
                }
            }
        }

        public byte[] EncodeToPNG()
        {
            int channels = HasAlpha ? 4 : 3;
            var raw = new MemoryStream();
            // PNG rows run top to bottom; each starts with filter type 0 (none).
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    var c = _pixels[y * width + x];
                    raw.WriteByte(ToByte(c.r));
                    raw.WriteByte(ToByte(c.g));
                    raw.WriteByte(ToByte(c.b));
                    if (HasAlpha)
                    {
                        raw.WriteByte(ToByte(c.a));
                    }
                }
            }

            var compressed = new MemoryStream();
            using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(zlib);
            }

            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)width);
            WriteBigEndian(header, 4, (uint)height);
            header[8] = 8;
            header[9] = (byte)(channels == 4 ? 6 : 2);

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static byte ToByte(float value) => (byte)Math.Round(Mathf.Clamp01(value) * 255f);

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        // A chunk is length, type, data and the CRC-32 of type and data.
        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var typeAndData = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, typeAndData, 0);
            data.CopyTo(typeAndData, 4);
            var number = new byte[4];
            WriteBigEndian(number, 0, (uint)data.Length);
            stream.Write(number);
            stream.Write(typeAndData);
            WriteBigEndian(number, 0, Crc32(typeAndData));
            stream.Write(number);
        }

        // CRC-32 as PNG defines it (reflected polynomial 0xEDB88320).
        private static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }
    }
}
