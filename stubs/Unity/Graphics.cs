// Stand-in for Unity's textures, sprites, fonts, text layout and canvas groups. There is no
// renderer: a texture knows its size, and text layout is estimated from the font size.
// Written from the project's calls only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }

        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        internal void Resize(int newWidth, int newHeight)
        {
            width = newWidth;
            height = newHeight;
        }
    }

    public static class ImageConversion
    {
        /// <summary>
        /// Reads the size of PNG or JPEG data into the texture; false for anything else.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            if (data == null)
            {
                return false;
            }
            // Only the size is read, from a PNG IHDR header or a JPEG SOF0 to SOF3 frame header;
            // unlike Unity's LoadImage, no pixels are decoded into the texture.
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G'
                && data[12] == 'I' && data[13] == 'H' && data[14] == 'D' && data[15] == 'R')
            {
                tex.Resize(BigEndian(data, 16, 4), BigEndian(data, 20, 4));
                return true;
            }
            if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length;)
                {
                    if (data[i] != 0xFF)
                    {
                        return false;
                    }
                    int marker = data[i + 1];
                    if (marker >= 0xC0 && marker <= 0xC3)
                    {
                        tex.Resize(BigEndian(data, i + 7, 2), BigEndian(data, i + 5, 2));
                        return true;
                    }
                    i += 2 + BigEndian(data, i + 2, 2);
                }
            }
            return false;
        }

        private static int BigEndian(byte[] data, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                value = (value << 8) | data[offset + i];
            }
            return value;
        }
    }

    public class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot argument is ignored, unlike Unity, whose sprite keeps it as its pivot.
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public class Font : Object
    {
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = value; }
        }
    }

    public enum TextAnchor
    {
        UpperLeft,
        MiddleCenter
    }

    public struct TextGenerationSettings
    {
        public float scaleFactor;
        public int fontSize;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize;
        public int resizeTextMaxSize;
        public Vector2 generationExtents;
    }

    /// <summary>
    /// Lays text out with an estimated glyph width of half the font size and a line height of
    /// 1.15 times it.
    /// </summary>
    public class TextGenerator
    {
        public int fontSizeUsedForBestFit { get; private set; }

        public void Invalidate()
        {
            fontSizeUsedForBestFit = 0;
        }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            int size = settings.fontSize;
            if (settings.resizeTextForBestFit)
            {
                size = settings.resizeTextMinSize;
                for (int s = settings.resizeTextMaxSize; s > settings.resizeTextMinSize; s--)
                {
                    // No glyphs are measured and scaleFactor is unused, unlike Unity: at width 100
                    // and size 20 a line holds 10 characters, so 25 characters take 3 lines and
                    // are 3 * 20 * 1.15 = 69 high.
                    if (Height(str, s, settings.generationExtents.x) <= settings.generationExtents.y)
                    {
                        size = s;
                        break;
                    }
                }
            }
            fontSizeUsedForBestFit = size;
            return true;
        }

        internal static float Height(string str, int fontSize, float width)
        {
            return Lines(str ?? string.Empty, fontSize, width) * fontSize * 1.15f;
        }

        private static int Lines(string str, int fontSize, float width)
        {
            int perLine = Math.Max(1, (int)(width / (fontSize * 0.5f)));
            int lines = 0;
            foreach (var paragraph in str.Split('\n'))
            {
                lines += Math.Max(1, (paragraph.Length + perLine - 1) / perLine);
            }
            return lines;
        }
    }
}
