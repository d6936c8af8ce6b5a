/*
 * A dictionary node keyed by string; reading a missing key gives null.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace RalteNex
{
	public class ElementaryDictionary : ElementaryType, IEnumerable<KeyValuePair<string, ElementaryType>>
	{
		/// <summary>
		/// Keys are compared with the default ordinal string comparer.
		/// </summary>
		private readonly Dictionary<string, ElementaryType> items = new Dictionary<string, ElementaryType>();

		public override ElementaryValueType ValueType
		{
			get { return ElementaryValueType.Dictionary; }
		}

		public int Count
		{
			get { return items.Count; }
		}

		public ElementaryType this[string key]
		{
			get
			{
				ElementaryType value;
				// A null key reads as missing instead of throwing, as a plain Dictionary lookup
				// would.
				return key != null && items.TryGetValue(key, out value) ? value : null;
			}
			// Adds or replaces the value. A null value is kept and is written as a JSON null.
			set { items[key] = value; }
		}

		public void Add(string key, ElementaryType value)
		{
			// Unlike the indexer, this throws when the key is already present.
			items.Add(key, value);
		}

		public bool Remove(string key)
		{
			return items.Remove(key);
		}

		public void Clear()
		{
			items.Clear();
		}

		/// <summary>
		/// The dictionary under key, made and stored there when there is none (for writing).
		/// </summary>
		public ElementaryDictionary DictionaryW(string key)
		{
			// A value under key that is not a dictionary, such as a scalar or a list, is replaced
			// by a new empty dictionary.
			var dictionary = this[key] as ElementaryDictionary;
			if (dictionary == null)
				items[key] = dictionary = new ElementaryDictionary();
			return dictionary;
		}

		public IEnumerator<KeyValuePair<string, ElementaryType>> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items.GetEnumerator();
		}

		public override void WriteJson(JsonWriter writer)
		{
			writer.WriteObjectStart();
			// Properties come out in the order the inner Dictionary enumerates them.
			foreach (var item in items)
			{
				writer.WritePropertyName(item.Key);
				// Goes through the static overload so that null values become JSON null.
				WriteJson(writer, item.Value);
			}
			writer.WriteObjectEnd();
		}
	}
}
