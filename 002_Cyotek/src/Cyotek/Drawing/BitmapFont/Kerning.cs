/*
 * Stores the horizontal shift applied when one character follows another. It can scale that shift
 * to match a resized font and print it as readable text.
 */
namespace Cyotek.Drawing.BitmapFont
{
    /// <summary>
    /// Represents the amount to shift the display of a character by when displayed next to another character
    /// </summary>
    public struct Kerning
    {
        #region  Constructors 

        /// <summary>
        /// Initializes a new instance of the <see cref="Kerning" /> struct.
        /// </summary>
        /// <param name="firstCharacter">The first character.</param>
        /// <param name="secondCharacter">The second character.</param>
        /// <param name="amount">The amount.</param>
        public Kerning(char firstCharacter, char secondCharacter, float amount)
        {
            FirstCharacter = firstCharacter;
            SecondCharacter = secondCharacter;
            Amount = amount;
        }

        #endregion

        #region  Fields 

        /// <summary>
        /// The amount.
        /// </summary>

        public float Amount;

        #endregion

        #region  Properties 

        /// <summary>
        /// Gets or sets the first character.
        /// </summary>

        public char FirstCharacter;

        /// <summary>
        /// Gets or sets the second character.
        /// </summary>

        public char SecondCharacter;

        #endregion

        #region  Methods 

        /// <summary>
        /// Only Amount is scaled, in place. Kerning is a struct, so calling this on a copy leaves
        /// the stored pair unchanged.
        /// </summary>
        public void ApplyScale(float scale)
        {
            if (scale == 1)
            {
                return;
            }
            // For example, an Amount of -2 with scale 1.5 becomes -3, and the two characters stay
            // as they are.
            Amount *= scale;
        }
        
        public override string ToString()
        {
            // Produces text such as "A to V = -3" for quick inspection.
            return string.Format("{0} to {1} = {2}", FirstCharacter, SecondCharacter, Amount);
        }

        #endregion
    }
}
