using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A comma-separated table from a text resource: the first line names the columns, each other
/// non-empty line is a row. A field in double quotes may hold commas; "" stands for a quote.
/// </summary>
public class CSVTable
{
	public class Row
	{
		readonly Dictionary<string, int> columns;
		readonly List<string> fields;

		public Row(Dictionary<string, int> columns, List<string> fields)
		{
			this.columns = columns;
			this.fields = fields;
		}

		/// <summary>
		/// An empty string when the row has no such field; an unknown column throws.
		/// </summary>
		public string GetColumn(string name)
		{
			int index;
			if (!columns.TryGetValue(name, out index))
			{
				throw new ArgumentException("No column named " + name);
			}
			return index < fields.Count ? fields[index] : "";
		}

		public int GetColumnInt(string name)
		{
			string value = GetColumn(name);
			return value == "" ? 0 : int.Parse(value);
		}
	}

	readonly List<Row> rows = new List<Row>();

	public int NumRows
	{
		get { return rows.Count; }
	}

	public Row GetRow(int index)
	{
		return rows[index];
	}

	public void LoadFromResources(string path)
	{
		var asset = (TextAsset)Resources.Load(path, typeof(TextAsset));
		if (asset == null)
		{
			throw new ArgumentException("Resource not found: " + path);
		}
		rows.Clear();
		var columns = new Dictionary<string, int>();
		foreach (string rawLine in asset.text.Split('\n'))
		{
			string line = rawLine.TrimEnd('\r');
			if (line == "")
			{
				continue;
			}
			var fields = SplitLine(line);
			if (columns.Count == 0)
			{
				for (int i = 0; i < fields.Count; i++)
				{
					columns[fields[i]] = i;
				}
			}
			else
			{
				rows.Add(new Row(columns, fields));
			}
		}
	}

	static List<string> SplitLine(string line)
	{
		var fields = new List<string>();
		var field = new System.Text.StringBuilder();
		bool quoted = false;
		for (int i = 0; i < line.Length; i++)
		{
			char c = line[i];
			if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"')
			{
				field.Append('"');
				i++;
			}
			else if (c == '"')
			{
				quoted = !quoted;
			}
			else if (c == ',' && !quoted)
			{
				fields.Add(field.ToString());
				field.Length = 0;
			}
			else
			{
				field.Append(c);
			}
		}
		fields.Add(field.ToString());
		return fields;
	}
}
