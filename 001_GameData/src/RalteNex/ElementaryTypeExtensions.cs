/*
 * Null-safe readers of the data tree: a missing node, key or index, a null tree or a value that
 * does not convert gives the default. Any scalar reads as any kind: a bool as 1/0, a non-zero
 * number as true, numeric text as its number.
 */
using System.Globalization;

namespace RalteNex
{
	public static class ElementaryTypeExtensions
	{
		public static bool Bool(this ElementaryType data, string key, bool defaultValue = false)
		{
			// Text "true" or "false" (any case) is tried first, then any number, so a stored "+"
			// reads as true and "0" as false.
			return ToBool(Get(data, key), defaultValue);
		}

		public static int Int(this ElementaryType data, string key, int defaultValue = 0)
		{
			double number;
			// The cast truncates towards zero: "2.9" gives 2 and "-1.5" gives -1.
			return ToNumber(Get(data, key), out number) ? (int)number : defaultValue;
		}

		public static int Int(this ElementaryType data, int index, int defaultValue = 0)
		{
			double number;
			return ToNumber(Get(data, index), out number) ? (int)number : defaultValue;
		}

		public static float Float(this ElementaryType data, string key, float defaultValue = 0f)
		{
			double number;
			return ToNumber(Get(data, key), out number) ? (float)number : defaultValue;
		}

		public static string String(this ElementaryType data)
		{
			// Lists and dictionaries give null, not text.
			return data is ElementaryString ? data.ToString() : null;
		}

		public static string String(this ElementaryType data, string key, string defaultValue = null)
		{
			// Only a missing or non-scalar node takes the default; an empty string is returned as
			// it is.
			return String(Get(data, key)) ?? defaultValue;
		}

		public static string String(this ElementaryType data, int index)
		{
			return String(Get(data, index));
		}

		public static ElementaryList List(this ElementaryType data, string key)
		{
			// A node of another kind under key reads as null.
			return Get(data, key) as ElementaryList;
		}

		public static ElementaryDictionary Dictionary(this ElementaryType data)
		{
			return data as ElementaryDictionary;
		}

		public static ElementaryDictionary Dictionary(this ElementaryType data, string key)
		{
			return Get(data, key) as ElementaryDictionary;
		}

		public static ElementaryDictionary Dictionary(this ElementaryType data, int index)
		{
			return Get(data, index) as ElementaryDictionary;
		}

		/// <summary>
		/// Entries of a list or dictionary; 0 for a scalar or null.
		/// </summary>
		public static int Count(this ElementaryType data)
		{
			var list = data as ElementaryList;
			if (list != null)
				return list.Count;
			var dictionary = data as ElementaryDictionary;
			return dictionary != null ? dictionary.Count : 0;
		}

		private static ElementaryType Get(ElementaryType data, string key)
		{
			var dictionary = data as ElementaryDictionary;
			// The dictionary indexer already turns a null key into null.
			return dictionary != null ? dictionary[key] : null;
		}

		private static ElementaryType Get(ElementaryType data, int index)
		{
			var list = data as ElementaryList;
			// The bounds check turns a bad index into null instead of an exception from the list.
			return list != null && index >= 0 && index < list.Count ? list[index] : null;
		}

		private static bool ToBool(ElementaryType value, bool defaultValue)
		{
			bool result;
			double number;
			// Example: "True" gives true, "+" falls through to ToNumber and gives true, "0.0"
			// gives false, and "abc" gives defaultValue.
			if (value is ElementaryString && bool.TryParse(value.ToString(), out result))
				return result;
			return ToNumber(value, out number) ? number != 0 : defaultValue;
		}

		private static bool ToNumber(ElementaryType value, out double number)
		{
			var text = String(value);
			// A bare sign does not parse as a double, so the stored bool forms are mapped to 1 and
			// 0 here.
			if (text == "+" || text == "-")
			{
				number = text == "+" ? 1 : 0;
				return true;
			}
			// A null text fails the parse. NumberStyles.Float accepts surrounding white space, a
			// sign, a decimal point and an exponent ("1e3" is 1000), but not thousands separators.
			return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
		}
	}
}
