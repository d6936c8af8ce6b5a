/*
 * Holds one glyph's placement data and scales its advance, size and offset in place, while Bounds,
 * Channel and TexturePage keep their unscaled values.
 */
using System;
using RalteNex;
using UnityEngine;

namespace Cyotek.Drawing.BitmapFont
{
    /// <summary>
    /// Represents a single character within a bitmap font
    /// </summary>
    public struct Character
    {
        #region  Fields 

        public int Channel;

        public IntRect Bounds;

        public Vector2 Offset;

        public float Width;

        public float Height;

        public char Char;

        public int TexturePage;

        public float XAdvance;

        #endregion

        #region  Methods 

        public void ApplyScale(float scale)
        {
            // Only an exact 1 skips the work; scale 2 turns XAdvance 7 into 14 and Offset (1, 3)
            // into (2, 6).
            if (scale == 1f)
            {
                return;
            }
            XAdvance *= scale;
            Width *= scale;
            Height *= scale;

            Offset *= scale;
        }
        
        public override string  ToString()
        {
            return Char.ToString();
        }

        #endregion
    }
}
