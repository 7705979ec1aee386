/*
 * Converts between delimited text files and DataTables whose columns all hold strings. CsvImporter
 * reads the whole file as UTF-8 and splits it into records with a parser that tracks whether it is
 * inside quotes. It then names the columns from the first record, or as Column1, Column2 and so
 * on. CsvExporter writes each row with the same delimiter, quoting only the fields that need it,
 * in the form the parser reads back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace DataExportImport.Core
{
    /// <summary>
    /// Reads a delimited text file into a DataTable of text columns. Quoted fields may hold the
    /// delimiter, line breaks and doubled quotes; empty cells stay empty (DBNull).
    /// </summary>
    public static class CsvImporter
    {
        public static DataTable Import(string path, bool hasHeader, char delimiter)
        {
            var table = new DataTable();
            List<List<string>> records = Parse(File.ReadAllText(path, Encoding.UTF8), delimiter);

            // Duplicate header names make Columns.Add throw, so such a file fails to import.
            if (hasHeader && records.Count > 0)
            {
                foreach (string name in records[0])
                    table.Columns.Add(name, typeof(string));
                records.RemoveAt(0);
            }

            foreach (var fields in records)
            {
                // Rows may be wider than the header: with three header names, a five-field row
                // adds Column4 and Column5. Shorter rows leave their last cells DBNull.
                while (table.Columns.Count < fields.Count)
                    table.Columns.Add("Column" + (table.Columns.Count + 1), typeof(string));

                DataRow row = table.NewRow();
                for (int i = 0; i < fields.Count; i++)
                    row[i] = fields[i] == "" ? DBNull.Value : fields[i];
                table.Rows.Add(row);
            }
            return table;
        }

        private static List<List<string>> Parse(string text, char delimiter)
        {
            var records = new List<List<string>>();
            var fields = new List<string>();
            var field = new StringBuilder();
            bool inQuotes = false;

            for (int i = 0; i < text.Length; i++)
            {
                // Outside quotes a carriage return is dropped, so both CRLF and LF end a record.
                // Inside quotes every character except a quote is kept, line breaks included.
                char c = text[i];
                if (inQuotes)
                {
                    // Inside quotes, "" stands for one quote, so "a""b" yields a"b. A lone quote
                    // ends the quoted part.
                    if (c != '"') field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else inQuotes = false;
                }
                else if (c == '"') inQuotes = true;
                else if (c == delimiter) { fields.Add(field.ToString()); field.Clear(); }
                else if (c == '\r') { }
                else if (c == '\n')
                {
                    fields.Add(field.ToString()); field.Clear();
                    // Blank lines carry no record.
                    if (fields.Count > 1 || fields[0] != "") records.Add(fields);
                    fields = new List<string>();
                }
                else field.Append(c);
            }
            // The last record needs no line break. After a trailing newline it is a single empty
            // field and is skipped.
            fields.Add(field.ToString());
            if (fields.Count > 1 || fields[0] != "") records.Add(fields);
            return records;
        }
    }

    /// <summary>
    /// Writes a DataTable as delimited text; fields holding the delimiter, quotes or line breaks
    /// are quoted with their quotes doubled.
    /// </summary>
    public static class CsvExporter
    {
        public static void Export(DataTable table, string path, bool writeHeader, char delimiter)
        {
            var sb = new StringBuilder();
            if (writeHeader)
                sb.AppendLine(string.Join(delimiter.ToString(), table.Columns.Cast<DataColumn>().Select(c => Quote(c.ColumnName, delimiter))));

            // DBNull and null are both written as empty fields; other values are written as their
            // ToString text.
            foreach (DataRow row in table.Rows)
                sb.AppendLine(string.Join(delimiter.ToString(), row.ItemArray.Select(v => Quote(v == DBNull.Value ? "" : v?.ToString() ?? "", delimiter))));

            File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
        }

        private static string Quote(string value, char delimiter)
        {
            // For example, He said "hi" becomes "He said ""hi""".
            if (value.IndexOfAny(new[] { delimiter, '"', '\r', '\n' }) < 0)
                return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
