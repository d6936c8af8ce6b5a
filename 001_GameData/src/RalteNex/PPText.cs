/*
 * Plain-text helpers: word wrapping by character count, a white-space test and trimming by index.
 */
namespace RalteNex
{
	public static class PPText
	{
		/// <summary>
		/// Breaks lines at spaces so that none runs past length characters where a space allows;
		/// existing line breaks stay and a longer word keeps its own line.
		/// Example: ("one two three", 7) gives "one two\nthree".
		/// </summary>
		public static string Wrap(string text, int length)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}
			var result = new System.Text.StringBuilder(text.Length + 8);
			var lines = text.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				if (i > 0)
				{
					result.Append('\n');
				}
				int lineLength = 0;
				bool first = true;
				foreach (var word in lines[i].Split(' '))
				{
					if (!first && lineLength > 0 && lineLength + 1 + word.Length > length)
					{
						result.Append('\n');
						lineLength = 0;
					}
					else if (!first)
					{
						result.Append(' ');
						lineLength++;
					}
					first = false;
					result.Append(word);
					lineLength += word.Length;
				}
			}
			return result.ToString();
		}

		public static bool IsNullOrWhiteSpace(string text)
		{
			if (text != null)
			{
				for (int i = 0; i < text.Length; i++)
				{
					if (!char.IsWhiteSpace(text[i]))
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Narrows the range [left, left + length) of text to exclude white space at both ends.
		/// </summary>
		public static void TrimIndex(string text, ref int left, ref int length)
		{
			while (length > 0 && char.IsWhiteSpace(text[left]))
			{
				left++;
				length--;
			}
			while (length > 0 && char.IsWhiteSpace(text[left + length - 1]))
			{
				length--;
			}
		}
	}
}
