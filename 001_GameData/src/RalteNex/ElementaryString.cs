/*
 * A scalar node: its text and the kind of value it came from. A bool is kept as "+" or "-", numbers
 * in invariant-culture text, so every scalar can be read back as any kind (see ElementaryTypeExtensions).
 */
using System.Globalization;
using LitJson;

namespace RalteNex
{
	public class ElementaryString : ElementaryType
	{
		private readonly string value;
		private readonly ElementaryValueType valueType;

		internal ElementaryString(string value, ElementaryValueType valueType)
		{
			this.value = value;
			this.valueType = valueType;
		}

		public static ElementaryString String(string value)
		{
			return value != null ? new ElementaryString(value, ElementaryValueType.String) : null;
		}

		public override ElementaryValueType ValueType
		{
			get { return valueType; }
		}

		public override string ToString()
		{
			return value;
		}

		public override void WriteJson(JsonWriter writer)
		{
			switch (valueType)
			{
				case ElementaryValueType.Bool:
					writer.Write(value == "+");
					break;
				case ElementaryValueType.Int:
					writer.Write(long.Parse(value, CultureInfo.InvariantCulture));
					break;
				case ElementaryValueType.Float:
					writer.Write(double.Parse(value, CultureInfo.InvariantCulture));
					break;
				default:
					writer.Write(value);
					break;
			}
		}
	}
}
