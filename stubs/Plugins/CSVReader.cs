// Stand-in for the CSVReader plug-in: splits a CSV text into a grid, handing the parsing of each
// line's fields to the CsvHelper package.
using System;
using System.Collections.Generic;
using CsvHelper;

public class CSVReader
{
	/// <summary>
	/// Returns grid[field, line] for the text split on '\n', sized one more than the most fields
	/// in a line and one more than the lines; cells past a line's last field stay null. A field
	/// in double quotes may hold commas, and "" in it is one quote.
	/// </summary>
	public static string[,] SplitCsvGrid(string csvText)
	{
		string[] lines = csvText.Split('\n');
		List<string[]> rows = new List<string[]>(lines.Length);
		int width = 0;
		foreach (string line in lines)
		{
			string[] fields = SplitCsvLine(line);
			rows.Add(fields);
			width = Math.Max(width, fields.Length);
		}

		string[,] grid = new string[width + 1, lines.Length + 1];
		for (int y = 0; y < rows.Count; y++)
			for (int x = 0; x < rows[y].Length; x++)
				grid[x, y] = rows[y][x];
		return grid;
	}

	static string[] SplitCsvLine(string line)
	{
		using (CsvReader reader = CsvReader.FromText(line, new CsvReaderOptions { HasHeader = false, SkipEmptyLines = false }))
		{
			if (!reader.Read())
				return new string[0];
			string[] fields = new string[reader.FieldCount];
			for (int i = 0; i < fields.Length; i++)
				fields[i] = reader.GetString(i);
			return fields;
		}
	}
}
