// Stand-in for the CSVReader script (a third-party CSV splitter): grid[column, row], quoted fields, doubled quotes.
using System.Collections.Generic;
using System.Text;

public class CSVReader
{
    /// <summary>
    /// Each dimension is one longer than the data, since callers loop to GetUpperBound; every cell
    /// not in the text (a short row, the extra column and row) reads "". Blank lines are skipped
    /// when skipEmptyLines is set.
    /// </summary>
    public static string[,] SplitCsvGrid(string csvText, bool skipEmptyLines)
    {
        List<List<string>> rows = new List<List<string>>();
        List<string> row = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;
        string text = csvText ?? string.Empty;

        for (int i = 0; i <= text.Length; i++)
        {
            char c = i < text.Length ? text[i] : '\n';
            if (i == text.Length) quoted = false;
            if (quoted)
            {
                if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
                else if (c == '"') quoted = false;
                else cell.Append(c);
            }
            else if (c == '"') quoted = true;
            else if (c == ',') { row.Add(cell.ToString()); cell.Clear(); }
            else if (c == '\r') { }
            else if (c == '\n')
            {
                row.Add(cell.ToString());
                cell.Clear();
                bool empty = row.Count == 1 && row[0].Length == 0;
                if (!(empty && (skipEmptyLines || i == text.Length)))
                    rows.Add(row);
                row = new List<string>();
            }
            else cell.Append(c);
        }

        int width = 0;
        foreach (List<string> r in rows)
            if (r.Count > width) width = r.Count;

        string[,] grid = new string[width + 1, rows.Count + 1];
        for (int y = 0; y <= rows.Count; y++)
            for (int x = 0; x <= width; x++)
                grid[x, y] = y < rows.Count && x < rows[y].Count ? rows[y][x] : string.Empty;
        return grid;
    }
}
