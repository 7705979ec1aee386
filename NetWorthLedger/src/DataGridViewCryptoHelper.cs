/*
 * Moves grid contents between a DataGridView and two file formats: a password-encrypted JSON
 * snapshot, and plain CSV. The snapshot path captures header texts, widths and cell strings into
 * the private DataGridViewState, serializes it with the shared indented options, and hands the
 * UTF-8 bytes to AesEncryptionHelper. Loading reverses those steps and rebuilds the grid from
 * scratch. The CSV pair keeps quoting symmetric: EscapeCsv wraps and doubles quotes on export, and
 * SplitCsvLine undoes that on import. Only text survives either round trip, because every cell
 * value is stored as its string form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Windows.Forms;
using Encry;

namespace NetWorthLedger
{
    public class DataGridViewCryptoHelper
    {
        /// <summary>
        /// Shared by serialization and deserialization so both sides of the snapshot use the same
        /// settings.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            WriteIndented = true
        };

        /// <summary>
        /// Null arguments throw, and an existing file at filePath is replaced.
        /// </summary>
        public static void SaveDataGridView(DataGridView dgv, String filePath, String pw)
        {
            if (dgv is null)
                throw new ArgumentNullException(nameof(dgv));        
            if (pw is null)
                throw new ArgumentNullException(nameof(pw));

            var state = new DataGridViewState();

            // Capture columns
            foreach (DataGridViewColumn column in dgv.Columns)
            {
                // Only the header text is kept, not the column name; on load it serves as both.
                state.Columns.Add(column.HeaderText);
                state.ColumnWidths.Add(column.Width);
            }

            // Capture rows
            foreach (DataGridViewRow row in dgv.Rows)
            {
                // Skips the grid's blank entry row so a reload does not gain an empty record.
                if (row.IsNewRow) continue;

                var rowValues = new List<string>();
                foreach (DataGridViewCell cell in row.Cells)
                    rowValues.Add(cell.Value?.ToString() ?? string.Empty);

                state.Rows.Add(rowValues);
            }

            // Serialize
            string json = JsonSerializer.Serialize(state, JsonOptions);
            // The JSON is converted to UTF-8 bytes here and decoded with the same encoding in
            // LoadDataGridView.
            byte[] plainBytes = Encoding.UTF8.GetBytes(json);

            // Encrypt
            byte[] encrypted = AesEncryptionHelper.Encrypt(plainBytes, pw);

            // Save to disk
            File.WriteAllBytes(filePath, encrypted);
        }

        /// <summary>
        /// Validation failures show a message box and return false. A decryption error returns
        /// false with csError set and no message box. A snapshot that deserializes to null throws
        /// instead.
        /// </summary>
        public static Boolean LoadDataGridView(DataGridView dgv, String filePath, String pw, out String csError)
        {
            csError = "";
            if (dgv is null)
            {
                MessageBox.Show("Invalid DataGridView", "Net Worth Ledger", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }        
            if (pw is null)
            {
                MessageBox.Show("Invalid passwod", "Net Worth Ledger", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }        
            if (!File.Exists(filePath))
            {
                MessageBox.Show("File\r\n" + filePath + "\r\ndoesn't exist", "Net Worth Ledger", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Read encrypted file
            byte[] encrypted = File.ReadAllBytes(filePath);

            // Decrypt
            byte[] decrypted = AesEncryptionHelper.Decrypt(encrypted, pw, out csError);
            // An error reported by the decryptor takes priority; the null check below covers a
            // failure reported without a message.
            if (csError != "") return false;
            if (decrypted is null)
            {
                MessageBox.Show("Decryption failed, check your password", "Net Worth Ledger", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Deserialize
            string json = Encoding.UTF8.GetString(decrypted);
            var state = JsonSerializer.Deserialize<DataGridViewState>(json, JsonOptions);

            if (state is null)
                throw new InvalidOperationException($"{filePath}\r\ncouldn't be deserialized.");

            // Recreate columns
            dgv.Columns.Clear();
            // Both collections are cleared before rebuilding, so the grid never mixes old and
            // restored columns.
            dgv.Rows.Clear();

            foreach (var header in state.Columns)
            {
                dgv.Columns.Add(header, header);
            }

            // Restore rows
            foreach (var rowValues in state.Rows)
            {
                // Rows.Add() returns the new row's index. Extra stored values beyond the column
                // count are dropped, and missing ones leave cells empty.
                int idx = dgv.Rows.Add();
                for (int i = 0; i < dgv.Columns.Count && i < rowValues.Count; i++)
                {
                    dgv.Rows[idx].Cells[i].Value = rowValues[i];
                }
            }

            // Restore column widths
            if (state.ColumnWidths != null)
            {
                // Widths are applied by position only up to the shorter list, so a snapshot with
                // fewer widths than columns leaves the rest at their defaults.
                int count = Math.Min(dgv.Columns.Count, state.ColumnWidths.Count);
                for (int i = 0; i < count; i++)
                    dgv.Columns[i].Width = state.ColumnWidths[i];
            }

            return true;
        }

        /// <summary>
        /// Returns false for a missing path or an unreadable file, leaving the grid untouched. An
        /// empty file clears the grid and still counts as success.
        /// </summary>
        public static bool ImportCsvToDgv(string filePath, DataGridView dgv)
        {
            if (dgv is null)
                throw new ArgumentNullException(nameof(dgv));

            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                return false;

            string[] lines;
            try
            {
                lines = File.ReadAllLines(filePath, Encoding.UTF8);
            }
            catch
            {
                return false;
            }

            if (lines.Length == 0)
            {
                dgv.Columns.Clear();
                dgv.Rows.Clear();
                return true;
            }

            dgv.Columns.Clear();
            dgv.Rows.Clear();

            // Parse first line as header (columns)
            List<string> header = SplitCsvLine(lines[0]);
            for (int c = 0; c < header.Count; c++)
            {
                // Columns get positional names C0, C1 and so on, while the first CSV line supplies
                // the visible header text.
                string colName = "C" + c.ToString();
                string headerText = header[c];
                dgv.Columns.Add(colName, headerText);
            }

            // Remaining lines as rows
            for (int i = 1; i < lines.Length; i++)
            {
                string line = lines[i];
                // Blank and whitespace-only lines are skipped and do not produce empty rows.
                if (string.IsNullOrWhiteSpace(line))
                    continue;

                List<string> fields = SplitCsvLine(line);

                // Ensure enough columns
                while (dgv.Columns.Count < fields.Count)
                {
                    // A row longer than the header adds columns named C<index> that use that name
                    // as header text. For example, a 2-field header followed by a 4-field row adds
                    // C2 and C3.
                    int idx = dgv.Columns.Count;
                    string colName = "C" + idx.ToString();
                    dgv.Columns.Add(colName, colName);
                }

                int row = dgv.Rows.Add();
                // Rows shorter than the current column count leave their trailing cells empty.
                for (int c = 0; c < fields.Count && c < dgv.Columns.Count; c++)
                {
                    dgv.Rows[row].Cells[c].Value = fields[c];
                }
            }

            return true;
        }

        /// <summary>
        /// Splits on commas outside quotes; a quote toggles quoted mode and is not stored. For
        /// example, a,"b,""c""" yields a and b,"c", because the comma inside quotes is kept and a
        /// doubled quote inside quotes becomes one quote.
        /// </summary>
        private static List<string> SplitCsvLine(string line)
        {
            var result = new List<string>();

            // Basic CSV split with support for quotes (very simple)
            if (line is null)
            {
                // Null yields a single empty field rather than an empty list.
                result.Add(string.Empty);
                return result;
            }

            var current = new StringBuilder();
            bool inQuotes = false;

            for (int i = 0; i < line.Length; i++)
            {
                char ch = line[i];

                if (inQuotes)
                {
                    if (ch == '"')
                    {
                        // A doubled quote inside quotes is a literal quote; i is advanced to
                        // consume the second one.
                        if (i + 1 < line.Length && line[i + 1] == '"')
                        {
                            current.Append('"');
                            i++;
                        }
                        else
                        {
                            inQuotes = false;
                        }
                    }
                    else
                    {
                        current.Append(ch);
                    }
                }
                else
                {
                    if (ch == ',')
                    {
                        result.Add(current.ToString());
                        current.Length = 0;
                    }
                    else if (ch == '"')
                    {
                        inQuotes = true;
                    }
                    else
                    {
                        current.Append(ch);
                    }
                }
            }

            // The last field is added after the loop, so a line ending in a comma yields a
            // trailing empty field and an empty line yields one empty field.
            result.Add(current.ToString());
            return result;
        }

        /// <summary>
        /// Writes one header line, then one line per data row, and returns false if the path is
        /// empty or writing throws.
        /// </summary>
        public static bool ExportDataGridViewToCsv(DataGridView dgv, string filePath)
        {
            if (dgv is null)
                throw new ArgumentNullException(nameof(dgv));

            if (string.IsNullOrEmpty(filePath))
                return false;

            try
            {
                var sb = new StringBuilder();

                // Write headers
                for (int c = 0; c < dgv.Columns.Count; c++)
                {
                    if (c > 0) sb.Append(',');
                    sb.Append(EscapeCsv(dgv.Columns[c].HeaderText));
                }
                sb.AppendLine();

                // Write rows
                foreach (DataGridViewRow row in dgv.Rows)
                {
                    // The blank entry row is skipped, matching SaveDataGridView.
                    if (row.IsNewRow) continue;

                    bool first = true;
                    foreach (DataGridViewCell cell in row.Cells)
                    {
                        if (!first) sb.Append(',');
                        first = false;

                        string value = cell.Value?.ToString() ?? string.Empty;
                        sb.Append(EscapeCsv(value));
                    }
                    sb.AppendLine();
                }

                // File.WriteAllText replaces any existing file.
                File.WriteAllText(filePath, sb.ToString(), Encoding.UTF8);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A value is quoted only when it contains a comma, quote, CR or LF, with inner quotes
        /// doubled. For example, say "hi" becomes "say ""hi""", which SplitCsvLine turns back into
        /// say "hi".
        /// </summary>
        private static string EscapeCsv(string value)
        {
            if (value is null) return string.Empty;

            if (value.Contains(",") || value.Contains("\"") || value.Contains("\r") || value.Contains("\n"))
            {
                value = value.Replace("\"", "\"\"");
                return $"\"{value}\"";
            }

            return value;
        }

        // Internal DTO
        private class DataGridViewState
        {
            /// <summary>
            /// Initializers keep each list non-null when the JSON omits a property.
            /// </summary>
            public List<string> Columns { get; set; } = new();
            public List<int> ColumnWidths { get; set; } = new();
            public List<List<string>> Rows { get; set; } = new();
        }
    }
}
