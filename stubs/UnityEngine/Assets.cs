// Stand-in for the Unity engine's assets and renderer parts (UnityEngine): textures and sprites are
// blank placeholders that keep their bytes and their size (read from a PNG or JPEG header); encoding
// writes a blank picture of the texture's size as a real PNG. Cameras, materials, sound and
// animation only keep their values.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine {

    public enum TextureFormat { RGB24, RGBA32, BGRA32, RGB565 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear }

    public class Texture : Object {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; }
        public IntPtr GetNativeTexturePtr() { return IntPtr.Zero; }
    }

    public class Texture2D : Texture {
        public byte[] m_Bytes;
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>
        /// Unlike Unity's LoadImage, which decodes the pixels and resizes the texture to them, this
        /// only keeps the bytes and reads the width and height from the PNG header or the first
        /// JPEG frame header.
        /// </summary>
        public bool LoadImage(byte[] data) {
            m_Bytes = data;
            if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P') {
                width = BigEndian(data, 16, 4);
                height = BigEndian(data, 20, 4);
                return true;
            }
            for (int i = 2; i + 9 < data.Length && data[0] == 0xFF && data[1] == 0xD8; i++) {
                if (data[i] == 0xFF && data[i + 1] >= 0xC0 && data[i + 1] <= 0xC3) {
                    height = BigEndian(data, i + 5, 2);
                    width = BigEndian(data, i + 7, 2);
                    return true;
                }
            }
            return false;
        }

        static int BigEndian(byte[] d, int at, int count) {
            int v = 0;
            for (int i = 0; i < count; i++) {
                v = (v << 8) | d[at + i];
            }
            return v;
        }

        /// <summary>
        /// Does nothing here, unlike Unity, which copies pixels from the active render target into
        /// the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
        /// <summary>
        /// Gives the same blank PNG as EncodeToPNG, where Unity would return JPEG data.
        /// </summary>
        public byte[] EncodeToJPG() { return EncodeToPNG(); }

        /// <summary>A blank (white) picture of the texture's size, as a real PNG.</summary>
        public byte[] EncodeToPNG() {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            Chunk(png, "IHDR", header);
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true)) {
                byte[] row = new byte[1 + width * 3];
                for (int i = 1; i < row.Length; i++) {
                    row[i] = 255;
                }
                for (int y = 0; y < height; y++) {
                    z.Write(row, 0, row.Length);
                }
            }
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(byte[] d, int at, int v) {
            d[at] = (byte)(v >> 24); d[at + 1] = (byte)(v >> 16); d[at + 2] = (byte)(v >> 8); d[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data) {
            byte[] b = new byte[12 + data.Length];
            WriteInt(b, 0, data.Length);
            for (int i = 0; i < 4; i++) {
                b[4 + i] = (byte)type[i];
            }
            Array.Copy(data, 0, b, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++) {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            WriteInt(b, 8 + data.Length, (int)~crc);
            s.Write(b, 0, b.Length);
        }
    }

    public class RenderTexture : Texture {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
        public static void ReleaseTemporary(RenderTexture temp) { }
        public static RenderTexture active { get; set; }
    }

    public class Sprite : Object {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name };
        }
    }

    public class Material : Object {
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public void SetFloat(string name, float value) { }
    }

    public class Renderer : Component {
        public Material material = new Material();
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour {
        /// <summary>
        /// Returns whatever FindObjectOfType finds, without the MainCamera tag that Unity's
        /// Camera.main requires.
        /// </summary>
        public static Camera main { get { return FindObjectOfType<Camera>(); } }
    }

    public static class GL {
        public static void InvalidateState() { }
    }

    public static class Graphics {
        public static void Blit(Texture source, RenderTexture dest) { }
    }

    public class AudioSource : Behaviour {
        public bool mute;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying is never set back to false here, while Unity clears it when the clip ends.
        /// </summary>
        public void Play() { isPlaying = true; Debug.Log("AudioSource.Play " + name); }
    }

    public class Animator : Behaviour {
        public string m_State;
        public void Play(string stateName) { m_State = stateName; }
    }
}
