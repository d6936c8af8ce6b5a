/*
 * Records a font texture page as an integer identifier plus the path of its image file. Its text
 * form shows the identifier and only the file-name part of that path.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Assertions;

namespace Cyotek.Drawing.BitmapFont
{
    /// <summary>
    /// Represents the index and file name of a font's textures.
    /// </summary>
    public struct Page
    {
        #region  Constructors 

        /// <summary>
        /// Initializes a new instance of the <see cref="Page" /> struct.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="id">The identifier.</param>
        public Page(int id, string fileName)
        {
            FileName = fileName;
            Id = id;
        }

        #endregion

        #region  Properties 

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        public int Id { get; set; }

        #endregion

        #region  Methods Override 

        public override string ToString()
        {
            // Path.GetFileName drops the directory, so Id 0 with "fonts/a_0.png" prints "0
            // (a_0.png)"; a null FileName prints "0 ()".
            return string.Format("{0} ({1})", Id, Path.GetFileName(FileName));
        }

        #endregion
    }
}
