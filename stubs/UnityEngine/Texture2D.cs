// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>A texture whose pixels are kept in memory: Get/SetPixel, raw RGBA data, reads from the
    /// active RenderTexture and a real PNG encoding.</summary>
    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false)
        {
        }

        /// <summary>
        /// The mipChain and linear arguments are ignored in this stub: only one level of pixels is
        /// kept, while Unity also builds the smaller mipmap levels when mipChain is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            if (width < 0 || height < 0)
            {
                throw new ArgumentException("Texture2D size must not be negative.");
            }
            texWidth = width;
            texHeight = height;
            format = textureFormat;
            pixels = new Color[width * height];
            name = string.Empty;
        }

        public TextureFormat format { get; private set; }

        private int Wrap(int v, int size)
        {
            if (size == 0)
            {
                return 0;
            }
            if (wrapMode == TextureWrapMode.Repeat)
            {
                v %= size;
                return v < 0 ? v + size : v;
            }
            return v < 0 ? 0 : (v >= size ? size - 1 : v);
        }

        public Color GetPixel(int x, int y)
        {
            if (pixels.Length == 0)
            {
                return new Color(0f, 0f, 0f, 0f);
            }
            return pixels[Wrap(y, texHeight) * texWidth + Wrap(x, texWidth)];
        }

        /// <summary>
        /// Coordinates outside the texture are dropped in this stub, while Unity clamps or repeats
        /// them according to the texture's wrap mode.
        /// </summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < texWidth && y < texHeight)
            {
                pixels[y * texWidth + x] = color;
            }
        }

        /// <summary>
        /// Does nothing in this stub, because GetPixel and EncodeToPNG read the pixel array
        /// directly; in Unity, Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>Copies a block of RenderTexture.active (or of the screen, where nothing is drawn).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            int x0 = (int)source.x;
            int y0 = (int)source.y;
            int w = (int)source.width;
            int h = (int)source.height;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    Color c = from != null ? from.Read(x0 + x, y0 + y) : new Color(0f, 0f, 0f, 1f);
                    SetPixel(destX + x, destY + y, c);
                }
            }
        }

        /// <summary>Raw data in the texture's format (RGBA32, ARGB32, BGRA32, RGB24 or Alpha8), rows bottom-up.</summary>
        public void LoadRawTextureData(byte[] data)
        {
            // Only RGBA32, ARGB32, BGRA32, RGB24 and Alpha8 are read here, and any other format
            // throws, while Unity also loads the raw data of its other formats, such as compressed
            // ones.
            int bpp = BytesPerPixel(format);
            if (data == null || bpp == 0 || data.Length < pixels.Length * bpp)
            {
                throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
            }
            for (int i = 0; i < pixels.Length; i++)
            {
                int o = i * bpp;
                switch (format)
                {
                    case TextureFormat.RGBA32:
                        pixels[i] = new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]);
                        break;
                    case TextureFormat.ARGB32:
                        pixels[i] = new Color32(data[o + 1], data[o + 2], data[o + 3], data[o]);
                        break;
                    case TextureFormat.BGRA32:
                        pixels[i] = new Color32(data[o + 2], data[o + 1], data[o], data[o + 3]);
                        break;
                    case TextureFormat.RGB24:
                        pixels[i] = new Color32(data[o], data[o + 1], data[o + 2], 255);
                        break;
                    default:
                        pixels[i] = new Color32(255, 255, 255, data[o]);
                        break;
                }
            }
        }

        private static int BytesPerPixel(TextureFormat f)
        {
            switch (f)
            {
                case TextureFormat.RGBA32:
                case TextureFormat.ARGB32:
                case TextureFormat.BGRA32:
                    return 4;
                case TextureFormat.RGB24:
                    return 3;
                case TextureFormat.Alpha8:
                    return 1;
                default:
                    return 0;
            }
        }

        /// <summary>A PNG file of the pixels: RGB for RGB24, RGBA otherwise, 8 bits per channel.</summary>
        public byte[] EncodeToPNG()
        {
            bool alpha = format != TextureFormat.RGB24;
            int channels = alpha ? 4 : 3;
            int stride = texWidth * channels + 1;
            byte[] raw = new byte[stride * texHeight];
            for (int row = 0; row < texHeight; row++)
            {
                // PNG rows run top-down; texture rows run bottom-up.
                int y = texHeight - 1 - row;
                int o = row * stride;
                raw[o++] = 0;
                for (int x = 0; x < texWidth; x++)
                {
                    Color32 c = pixels[y * texWidth + x];
                    raw[o++] = c.r;
                    raw[o++] = c.g;
                    raw[o++] = c.b;
                    if (alpha)
                    {
                        raw[o++] = c.a;
                    }
                }
            }
            byte[] compressed;
            using (MemoryStream zipped = new MemoryStream())
            {
                using (ZLibStream z = new ZLibStream(zipped, CompressionLevel.Optimal, true))
                {
                    z.Write(raw, 0, raw.Length);
                }
                compressed = zipped.ToArray();
            }
            using (MemoryStream png = new MemoryStream())
            {
                png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                byte[] header = new byte[13];
                PutInt(header, 0, texWidth);
                PutInt(header, 4, texHeight);
                header[8] = 8;
                header[9] = (byte)(alpha ? 6 : 2);
                WriteChunk(png, "IHDR", header);
                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        private static void PutInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            PutInt(head, 0, data.Length);
            for (int i = 0; i < 4; i++)
            {
                head[4 + i] = (byte)type[i];
            }
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFFu;
            crc = Crc(crc, head, 4, 4);
            crc = Crc(crc, data, 0, data.Length);
            byte[] tail = new byte[4];
            PutInt(tail, 0, (int)(crc ^ 0xFFFFFFFFu));
            s.Write(tail, 0, 4);
        }

        private static uint[] crcTable;

        private static uint Crc(uint crc, byte[] data, int offset, int count)
        {
            if (crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                crcTable = table;
            }
            for (int i = offset; i < offset + count; i++)
            {
                crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }
    }
}
