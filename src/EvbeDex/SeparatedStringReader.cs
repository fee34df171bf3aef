using System.Text;

namespace EvbeDex
{
	/// <summary>
	/// Reads UTF-8 strings one after another from a buffer, each ended by a tab or a line break
	/// (a "\r" before the line break is dropped). The string tables hold "key&lt;tab&gt;value" lines.
	/// </summary>
	public class SeparatedStringReader
	{
		readonly byte[] data;
		int position;

		public SeparatedStringReader(byte[] data, int offset)
		{
			this.data = data;
			position = offset;
		}

		public bool HasNext()
		{
			return position < data.Length;
		}

		public string GetNext()
		{
			int start = position;
			while (position < data.Length && data[position] != '\t' && data[position] != '\n')
			{
				position++;
			}
			int end = position;
			if (end > start && data[end - 1] == '\r')
			{
				end--;
			}
			position++;
			return Encoding.UTF8.GetString(data, start, end - start);
		}
	}
}
