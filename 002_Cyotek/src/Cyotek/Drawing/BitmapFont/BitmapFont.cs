/*
 * A bitmap font as read by BitmapFontLoader: glyphs by character, kerning amounts by character pair,
 * texture pages by id, and the line metrics. Glyph sizes, advances, offsets, kerning and line
 * metrics are already scaled; Bounds (texels on the page) and TextureSize are not.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cyotek.Drawing.BitmapFont
{
    public class BitmapFont
    {
        public Dictionary<char, Character> Characters = new Dictionary<char, Character>();

        public Dictionary<int, Kerning> Kernings = new Dictionary<int, Kerning>();

        public Page[] Pages = new Page[0];

        public int FontSize;

        public float LineHeight;

        public Vector2 TextureSize;

        /// <summary>
        /// The shift to apply between two characters; 0 for a pair with no kerning.
        /// </summary>
        public float GetKerning(char previous, char current)
        {
            Kerning kerning;
            return Kernings.TryGetValue(KerningKey(previous, current), out kerning) ? kerning.Amount : 0f;
        }

        internal static int KerningKey(char first, char second)
        {
            return (first << 16) | second;
        }
    }
}
