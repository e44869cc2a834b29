// Stand-in for Unity's engine (UnityEngine): Texture and Texture2D holding real RGBA32 pixels, with PNG encoding and decoding.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D(int width, int height) { Resize(width, height); }

        void Resize(int w, int h) { width = w; height = h; pixels = new Color32[w * h]; }

        // Out-of-range coordinates repeat, as with Unity's default wrap mode.
        int Index(int x, int y) { return ((y % height + height) % height) * width + (x % width + width) % width; }

        public Color GetPixel(int x, int y) { return pixels[Index(x, y)]; }
        public void SetPixel(int x, int y, Color color) { pixels[Index(x, y)] = color; }

        // Nothing is uploaded anywhere: the pixels above are the texture.
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var raw = new byte[height * (1 + width * 4)];
            for (int row = 0, k = 0; row < height; row++)
            {
                raw[k++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[(height - 1 - row) * width + x];
                    raw[k++] = c.r; raw[k++] = c.g; raw[k++] = c.b; raw[k++] = c.a;
                }
            }
            var zlib = new MemoryStream();
            zlib.WriteByte(0x78); zlib.WriteByte(0x9C);
            using (var deflate = new DeflateStream(zlib, CompressionMode.Compress, true)) deflate.Write(raw, 0, raw.Length);
            WriteBigEndian(zlib, Adler32(raw));
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new MemoryStream();
            WriteBigEndian(ihdr, (uint)width); WriteBigEndian(ihdr, (uint)height);
            ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            WriteChunk(png, "IHDR", ihdr.ToArray());
            WriteChunk(png, "IDAT", zlib.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // Reads 8-bit truecolour PNGs (RGB or RGBA, not interlaced); on any other data returns false and keeps the pixels.
        public bool LoadImage(byte[] data)
        {
            // Unity's LoadImage also reads JPG data, but here any data that does not begin with
            // the PNG signature returns false.
            if (data == null || data.Length < 8 || data[0] != 137 || data[1] != 80 || data[2] != 78 || data[3] != 71) return false;
            int w = 0, h = 0, channels = 0;
            var idat = new MemoryStream();
            for (int p = 8; p + 8 <= data.Length;)
            {
                int len = (int)ReadBigEndian(data, p);
                string type = System.Text.Encoding.ASCII.GetString(data, p + 4, 4);
                int body = p + 8;
                if (type == "IHDR")
                {
                    w = (int)ReadBigEndian(data, body); h = (int)ReadBigEndian(data, body + 4);
                    if (data[body + 8] != 8 || data[body + 12] != 0) return false;
                    channels = data[body + 9] == 6 ? 4 : data[body + 9] == 2 ? 3 : 0;
                    if (channels == 0) return false;
                }
                else if (type == "IDAT") idat.Write(data, body, len);
                else if (type == "IEND") break;
                p = body + len + 4;
            }
            if (w <= 0 || h <= 0 || idat.Length < 2) return false;
            int stride = w * channels;
            var raw = new byte[h * (stride + 1)];
            try
            {
                var compressed = new MemoryStream(idat.ToArray(), 2, (int)idat.Length - 2);
                using (var inflate = new DeflateStream(compressed, CompressionMode.Decompress))
                    for (int n = 0, got; n < raw.Length; n += got)
                        if ((got = inflate.Read(raw, n, raw.Length - n)) == 0) return false;
            }
            catch (InvalidDataException) { return false; }
            var image = new byte[h * stride];
            for (int row = 0; row < h; row++)
            {
                int filter = raw[row * (stride + 1)], src = row * (stride + 1) + 1, dst = row * stride;
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? image[dst + i - channels] : 0;
                    int b = row > 0 ? image[dst - stride + i] : 0;
                    int c = row > 0 && i >= channels ? image[dst - stride + i - channels] : 0;
                    int x = raw[src + i];
                    switch (filter)
                    {
                        case 1: x += a; break;
                        case 2: x += b; break;
                        case 3: x += (a + b) / 2; break;
                        case 4:
                            int pa = Math.Abs(b - c), pb = Math.Abs(a - c), pc = Math.Abs(a + b - 2 * c);
                            x += pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                            break;
                    }
                    image[dst + i] = (byte)x;
                }
            }
            Resize(w, h);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int s = (h - 1 - y) * stride + x * channels;
                    pixels[y * w + x] = new Color32(image[s], image[s + 1], image[s + 2], channels == 4 ? image[s + 3] : (byte)255);
                }
            return true;
        }

        static void WriteChunk(Stream s, string type, byte[] body)
        {
            WriteBigEndian(s, (uint)body.Length);
            var typed = new byte[4 + body.Length];
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, typed, 0);
            Buffer.BlockCopy(body, 0, typed, 4, body.Length);
            s.Write(typed, 0, typed.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte v in typed)
            {
                crc ^= v;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteBigEndian(s, ~crc);
        }

        static uint Adler32(byte[] data)
        {
            uint a = 1, b = 0;
            foreach (byte v in data) { a = (a + v) % 65521; b = (b + a) % 65521; }
            return (b << 16) | a;
        }

        static void WriteBigEndian(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }

        static uint ReadBigEndian(byte[] d, int p)
        {
            return (uint)(d[p] << 24 | d[p + 1] << 16 | d[p + 2] << 8 | d[p + 3]);
        }
    }
}
