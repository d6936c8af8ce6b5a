/*
 * A node of the game's data tree (saves, world map state, configs, the cross-promo manifest): an
 * ElementaryDictionary, an ElementaryList or a scalar ElementaryString. Scalars come from bool, int,
 * float and string by implicit conversion; the tree is read from and written to JSON through LitJson,
 * a JSON null standing for a null node.
 */
using System;
using System.Globalization;
using LitJson;

namespace RalteNex
{
	public abstract class ElementaryType
	{
		public abstract ElementaryValueType ValueType { get; }

		public abstract void WriteJson(JsonWriter writer);

		public static implicit operator ElementaryType(bool value)
		{
			return new ElementaryString(value ? "+" : "-", ElementaryValueType.Bool);
		}

		public static implicit operator ElementaryType(int value)
		{
			return new ElementaryString(value.ToString(CultureInfo.InvariantCulture), ElementaryValueType.Int);
		}

		public static implicit operator ElementaryType(float value)
		{
			return new ElementaryString(value.ToString("R", CultureInfo.InvariantCulture), ElementaryValueType.Float);
		}

		public static implicit operator ElementaryType(string value)
		{
			return ElementaryString.String(value);
		}

		/// <summary>
		/// Reads the next JSON value from the reader; null at the end of input or for a JSON null.
		/// </summary>
		public static ElementaryType ReadJson(JsonReader reader)
		{
			return reader.Read() ? ReadValue(reader) : null;
		}

		public static void WriteJson(JsonWriter writer, ElementaryType value)
		{
			if (value == null)
				writer.Write((string)null);
			else
				value.WriteJson(writer);
		}

		private static ElementaryType ReadValue(JsonReader reader)
		{
			switch (reader.Token)
			{
				case JsonToken.ObjectStart:
					var dictionary = new ElementaryDictionary();
					while (reader.Read() && reader.Token == JsonToken.PropertyName)
					{
						var key = (string)reader.Value;
						dictionary[key] = reader.Read() ? ReadValue(reader) : null;
					}
					return dictionary;
				case JsonToken.ArrayStart:
					var list = new ElementaryList();
					while (reader.Read() && reader.Token != JsonToken.ArrayEnd)
						list.Add(ReadValue(reader));
					return list;
				case JsonToken.Int:
				case JsonToken.Long:
					return new ElementaryString(Convert.ToString(reader.Value, CultureInfo.InvariantCulture), ElementaryValueType.Int);
				case JsonToken.Double:
					return (float)(double)reader.Value;
				case JsonToken.Boolean:
					return (bool)reader.Value;
				case JsonToken.String:
					return (string)reader.Value;
				default:
					return null;
			}
		}
	}
}
