/*
 * Holds per-side padding around a font as four floats; unlike the glyph and kerning records it has
 * no scaling step.
 */
using RalteNex;

namespace Cyotek.Drawing.BitmapFont
{
    /// <summary>
    /// Represents the amount of padding around a font.
    /// </summary>
    public struct Padding
    {
        #region  Constructors 

        /// <summary>
        /// Arguments come in left, top, right, bottom order, which is the order ToString prints,
        /// not the field declaration order.
        /// </summary>
        public Padding(float left, float top, float right, float bottom)
        {
            this.Top = top;
            this.Left = left;
            this.Right = right;
            this.Bottom = bottom;
        }

        #endregion

        #region  Fields 

        /// <summary>
        /// The padding on each side.
        /// </summary>
        public float Top, Left, Right, Bottom;

        #endregion

        #region  Methods Override 

        public override string ToString()
        {
            return string.Format("{0}, {1}, {2}, {3}", Left, Top, Right, Bottom);
        }

        #endregion
    }
}
