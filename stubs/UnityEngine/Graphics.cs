/*
 * Stand-in for Unity's textures, cameras and renderers. Textures hold real pixels (row 0 at the
 * bottom, as in Unity); PNG and JPEG encoding hand on to System.Drawing. There is no renderer:
 * a camera draws nothing; each frame an enabled camera clears its target texture to its background
 * colour, as its clear does before drawing, and a RenderTexture is otherwise blank (transparent).
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        internal Color[] _pixels;
        protected int _width;
        protected int _height;

        public virtual int width => _width;
        public virtual int height => _height;
    }

    public sealed class Texture2D : Texture
    {
        readonly bool _alpha;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The mipChain argument is ignored and no mipmaps exist here, whereas Unity builds a
        /// mipmap chain when it is true; any format other than RGB24 is kept with its alpha, as
        /// RGBA32.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            _alpha = textureFormat != TextureFormat.RGB24;
            Allocate(width, height);
        }

        void Allocate(int width, int height)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture dimensions must be positive: " + width + "x" + height);
            _width = width;
            _height = height;
            _pixels = new Color[width * height];
            if (!_alpha)
                for (int i = 0; i < _pixels.Length; i++) _pixels[i] = Color.black;
        }

        Color Stored(Color c) => _alpha ? c : new Color(c.r, c.g, c.b, 1f);

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < _width && y < _height) _pixels[y * _width + x] = Stored(color);
        }

        public Color[] GetPixels() => (Color[])_pixels.Clone();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (blockWidth < 0 || blockHeight < 0 || x < 0 || y < 0 || x + blockWidth > _width || y + blockHeight > _height)
                throw new ArgumentException("Texture2D.GetPixels: the block " + x + "," + y + " " + blockWidth + "x" + blockHeight + " is outside the " + _width + "x" + _height + " texture");
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(_pixels, (y + j) * _width + x, block, j * blockWidth, blockWidth);
            return block;
        }

        public void SetPixels(Color[] colors) => SetPixels(0, 0, _width, _height, colors);

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors.Length < blockWidth * blockHeight)
                throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data specified");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        public Color32[] GetPixels32()
        {
            var result = new Color32[_pixels.Length];
            for (int i = 0; i < result.Length; i++) result[i] = _pixels[i];
            return result;
        }

        public void SetPixels32(Color32[] colors)
        {
            for (int i = 0; i < _pixels.Length && i < colors.Length; i++) _pixels[i] = Stored(colors[i]);
        }

        /// <summary>Copies a block of the active RenderTexture (blank screen when none is active) into this texture.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j;
                    Color c = from != null && sx < from.width && sy < from.height ? from._pixels[sy * from.width + sx] : Color.clear;
                    SetPixel(destX + i, destY + j, c);
                }
        }

        /// <summary>
        /// Unity uploads the changed pixels to the GPU here; this stub keeps only the pixel array,
        /// so every setter takes effect at once and this call does nothing.
        /// </summary>
        public void Apply() { }

        /// <summary>The content is undefined after a resize in Unity; here it is cleared.</summary>
        public bool Resize(int width, int height)
        {
            Allocate(width, height);
            return true;
        }

        internal byte[] Encode(ImageFormat format)
        {
            if (_width == 0 || _height == 0) return new byte[0];
            using (var bitmap = new System.Drawing.Bitmap(_width, _height, PixelFormat.Format32bppArgb))
            {
                var data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, _width, _height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                var raw = new byte[data.Stride * _height];
                for (int y = 0; y < _height; y++)
                    for (int x = 0; x < _width; x++)
                    {
                        Color32 c = _pixels[(_height - 1 - y) * _width + x];
                        int o = y * data.Stride + x * 4;
                        raw[o] = c.b; raw[o + 1] = c.g; raw[o + 2] = c.r; raw[o + 3] = _alpha ? c.a : (byte)255;
                    }
                Marshal.Copy(raw, 0, data.Scan0, raw.Length);
                bitmap.UnlockBits(data);
                using (var stream = new MemoryStream())
                {
                    if (format == ImageFormat.Jpeg)
                        using (var rgb = new System.Drawing.Bitmap(_width, _height, PixelFormat.Format24bppRgb))
                        {
                            using (var g = System.Drawing.Graphics.FromImage(rgb)) g.DrawImage(bitmap, 0, 0, _width, _height);
                            rgb.Save(stream, ImageFormat.Jpeg);
                        }
                    else
                        bitmap.Save(stream, format);
                    return stream.ToArray();
                }
            }
        }
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex) => tex.Encode(ImageFormat.Png);
        public static byte[] EncodeToJPG(this Texture2D tex) => tex.Encode(ImageFormat.Jpeg);
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is ignored; in Unity it sets the precision in bits of the texture's
        /// depth buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            _width = width;
            _height = height;
            _pixels = new Color[width * height];
        }

        public static RenderTexture active { get; set; }

        /// <summary>The colour a camera last cleared it to: nothing else draws into it.</summary>
        internal Color? _clearedTo;
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot is dropped: unlike Unity, which keeps it and exposes it as Sprite.pivot, this
        /// sprite holds only its texture and rect.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    /// <summary>A camera of the scene: it clears its target texture to its background colour and draws nothing.</summary>
    public sealed class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }

        /// <summary>Unity's default clear colour.</summary>
        public Color backgroundColor { get; set; } = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0f);

        /// <summary>The cameras' part of a frame: each enabled camera with a target clears it.</summary>
        internal static void RenderAll()
        {
            foreach (Object o in Engine.FindObjects(typeof(Camera)))
            {
                Camera camera = (Camera)o;
                RenderTexture target = camera.targetTexture;
                if (!camera.enabled || target == null || target._clearedTo == camera.backgroundColor) continue;
                for (int i = 0; i < target._pixels.Length; i++) target._pixels[i] = camera.backgroundColor;
                target._clearedTo = camera.backgroundColor;
            }
        }

        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindObjects(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }
    }

    public sealed class Canvas : Behaviour { }

    public sealed class CanvasRenderer : Component
    {
        float _alpha = 1f;

        public float GetAlpha() => _alpha;
        public void SetAlpha(float alpha) { _alpha = alpha; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[0];

        public int positionCount
        {
            get { return _positions.Length; }
            set { Array.Resize(ref _positions, value); }
        }

        public Vector3 GetPosition(int index) => _positions[index];
        public void SetPosition(int index, Vector3 position) { _positions[index] = position; }

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < _positions.Length; i++) _positions[i] = positions[i];
        }
    }

    public static class ColorUtility
    {
        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return string.Format("{0:X2}{1:X2}{2:X2}", c.r, c.g, c.b);
        }
    }

    /// <summary>Editor gizmos: drawn in the scene view only, so nothing here.</summary>
    public static class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class JsonUtility
    {
        /// <summary>Unity's lenient reading: fields that the text lacks keep their defaults, unknown ones are ignored.</summary>
        public static T FromJson<T>(string json) => Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
    }

    /// <summary>Loads a URL; here file URLs, read at once.</summary>
    public sealed class WWW : CustomYieldInstruction
    {
        /// <summary>
        /// Unlike Unity's WWW, which downloads asynchronously and reports failures through its
        /// error property, this reads a local file in the constructor, has no error property, and
        /// gives empty text for a missing file or a URL it cannot read.
        /// </summary>
        public WWW(string url)
        {
            try
            {
                text = File.ReadAllText(new Uri(url).LocalPath);
            }
            catch (Exception)
            {
                text = "";
            }
        }

        public string text { get; }
        public override bool keepWaiting => false;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute() { }
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;

        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
}
