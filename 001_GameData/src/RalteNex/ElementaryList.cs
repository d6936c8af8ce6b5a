/*
 * A list node; entries may be null (JSON null).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace RalteNex
{
	public class ElementaryList : ElementaryType, IEnumerable<ElementaryType>
	{
		private readonly List<ElementaryType> items;

		/// <summary>
		/// capacity only reserves room; the list starts with Count 0.
		/// </summary>
		public ElementaryList(int capacity = 0)
		{
			items = new List<ElementaryType>(capacity);
		}

		public override ElementaryValueType ValueType
		{
			get { return ElementaryValueType.List; }
		}

		public int Count
		{
			get { return items.Count; }
		}

		public ElementaryType this[int index]
		{
			// An out-of-range index throws here, whereas the extension readers return null for it.
			get { return items[index]; }
			set { items[index] = value; }
		}

		public void Add(ElementaryType value)
		{
			items.Add(value);
		}

		public void RemoveAt(int index)
		{
			items.RemoveAt(index);
		}

		/// <summary>
		/// Adds one entry per array element, made by convert; returns this list.
		/// </summary>
		public ElementaryList AddArray<T>(T[] array, Func<T, ElementaryType> convert)
		{
			// convert may return null, which is stored as a null entry; a null array throws.
			foreach (var item in array)
				items.Add(convert(item));
			return this;
		}

		public IEnumerator<ElementaryType> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items.GetEnumerator();
		}

		public override void WriteJson(JsonWriter writer)
		{
			writer.WriteArrayStart();
			foreach (var item in items)
				WriteJson(writer, item);
			writer.WriteArrayEnd();
		}
	}
}
