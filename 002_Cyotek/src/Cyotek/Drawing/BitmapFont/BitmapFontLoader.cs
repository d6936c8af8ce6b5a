/*
 * Reads a font description in the BMFont text format (lines such as "char id=65 x=2 ...") or in its
 * XML form (<font><chars><char id="65" .../></chars>...</font>) into a BitmapFont. Each advance gets
 * xExtraSpace added, then glyph metrics, kerning and line metrics are multiplied by scale.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using RalteNex;
using UnityEngine;

namespace Cyotek.Drawing.BitmapFont
{
    public static class BitmapFontLoader
    {
        /// <summary>
        /// Matches name=value where the value is either quoted, and may then hold spaces, or a run
        /// of non-space characters. Example: face="Arial Bold" size=32 gives face and size; the
        /// quotes are stripped in ReadTags.
        /// </summary>
        static readonly Regex Attribute = new Regex("(\\w+)=(\"[^\"]*\"|\\S*)");

        public static BitmapFont LoadFontFromText(string text, float xExtraSpace, float scale)
        {
            var font = new BitmapFont();
            var pages = new List<Page>();
            foreach (var tag in ReadTags(text))
            {
                var a = tag.Value;
                switch (tag.Key)
                {
                case "info":
                    // A negative size is taken as its magnitude.
                    font.FontSize = Mathf.Abs(Int(a, "size"));
                    break;
                case "common":
                    // TextureSize stays unscaled because it divides the texel Bounds for UVs.
                    font.LineHeight = Float(a, "lineHeight") * scale;
                    font.TextureSize = new Vector2(Float(a, "scaleW"), Float(a, "scaleH"));
                    break;
                case "page":
                    // A page with no file attribute is kept with a null file.
                    pages.Add(new Page(Int(a, "id"), a.ContainsKey("file") ? a["file"] : null));
                    break;
                case "char":
                    // Width and height are read twice: Bounds keeps them as unscaled texels for
                    // the UVs, and Width and Height are the float metrics that ApplyScale scales.
                    var c = new Character
                    {
                        Char = (char)Int(a, "id"),
                        Bounds = new IntRect(Int(a, "x"), Int(a, "y"), Int(a, "width"), Int(a, "height")),
                        Width = Float(a, "width"),
                        Height = Float(a, "height"),
                        Offset = new Vector2(Float(a, "xoffset"), Float(a, "yoffset")),
                        XAdvance = Float(a, "xadvance") + xExtraSpace,
                        TexturePage = Int(a, "page"),
                        Channel = Int(a, "chnl")
                    };
                    c.ApplyScale(scale);
                    // When a char id repeats, the later line replaces the earlier one.
                    font.Characters[c.Char] = c;
                    break;
                case "kerning":
                    var k = new Kerning((char)Int(a, "first"), (char)Int(a, "second"), Float(a, "amount"));
                    k.ApplyScale(scale);
                    // The key packs both characters into one int; a repeated pair keeps the last
                    // amount.
                    font.Kernings[BitmapFont.KerningKey(k.FirstCharacter, k.SecondCharacter)] = k;
                    break;
                }
            }
            // Pages are stored at their ids, so a glyph's TexturePage indexes them directly.
            font.Pages = new Page[pages.Count == 0 ? 0 : pages.Max(p => p.Id) + 1];
            // Ids that are not listed leave null slots. Example: pages 0 and 2 give a length of 3
            // with index 1 null.
            foreach (var page in pages)
            {
                font.Pages[page.Id] = page;
            }
            return font;
        }

        static IEnumerable<KeyValuePair<string, Dictionary<string, string>>> ReadTags(string text)
        {
            // Input whose first non-space character is "<" is taken as XML; anything else is taken
            // as the text format.
            if (text.TrimStart().StartsWith("<"))
            {
                // Every element is returned, including containers such as chars. Their names match
                // no case in the switch, so they are skipped.
                return XDocument.Parse(text).Descendants().Select(e => new KeyValuePair<string, Dictionary<string, string>>(
                    e.Name.LocalName, e.Attributes().ToDictionary(x => x.Name.LocalName, x => x.Value)));
            }
            // The first word of a line is its tag name. Trim also removes a trailing "\r" from
            // files with CRLF line ends.
            return text.Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0).Select(line => new KeyValuePair<string, Dictionary<string, string>>(
                line.Split(' ')[0], Attribute.Matches(line).Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value.Trim('"'))));
        }

        static float Float(Dictionary<string, string> attributes, string name)
        {
            string value;
            // A missing attribute reads as 0; a value that is not a number makes float.Parse
            // throw.
            return attributes.TryGetValue(name, out value) ? float.Parse(value, CultureInfo.InvariantCulture) : 0f;
        }

        static int Int(Dictionary<string, string> attributes, string name)
        {
            // The value is parsed as a float and then truncated, so "1.0" reads as 1 and "2.7" as
            // 2.
            return (int)Float(attributes, name);
        }
    }
}
