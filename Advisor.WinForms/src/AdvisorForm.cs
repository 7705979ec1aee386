/*
 * Sends a typed question to a local Ollama server and shows the streamed reply in a rich text box.
 * After construction, timer1's fifth tick runs a one-time setup: it offers to install Ollama if it
 * is absent, starts it if it is not active, and fills the model combo box. Ask appends a header
 * and the question, then appends streamed chunks from StreamOllama as plain text. When the stream
 * finishes, Ask restores the RTF saved before the answer and inserts the whole reply converted
 * from Markdown. _cts, _streamingClient and _stopwatch are shared between Ask and the Cancel
 * button, and a non-null _stopwatch marks a question in progress.
 */
using Ollama.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
namespace Advisor.WinForms
{
    public partial class AdvisorForm : Form
    {
        /// <summary>
        /// Set to true after the first successful CheckOllamaRunning in Ask. A failed check leaves
        /// it false, so the next question checks again.
        /// </summary>
        bool bOllamaChecked;
        /// <summary>
        /// Created for each question in Ask, cancelled by btnCancel_Click and disposed in Ask's
        /// finally block.
        /// </summary>
        CancellationTokenSource? _cts;
        /// <summary>
        /// Holds the client of the running stream so btnCancel_Click can dispose it while a read is
        /// pending.
        /// </summary>
        HttpClient? _streamingClient;
        string myAppPath;
        /// <summary>
        /// Non-null only while Ask is answering a question. Ask returns at once while it is set,
        /// and Ask's 100 ms timer reads it to show the elapsed time.
        /// </summary>
        private Stopwatch? _stopwatch;
        /// <summary>
        /// Counts timer1 ticks; the Ollama setup in timer1_Tick runs only on the fifth one.
        /// </summary>
        int tick;
        Form mainForm;
        /// <summary>
        /// One overload passes lParam as a plain value, for WM_SETREDRAW and WM_VSCROLL. The ref
        /// Point overload lets EM_GETSCROLLPOS fill, and EM_SETSCROLLPOS read, the box's scroll
        /// offset in pixels.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref Point lParam);
        /// <summary>
        /// WM_SETREDRAW with wParam 0 stops the control from repainting, and with wParam 1 lets it
        /// repaint again.
        /// </summary>
        const int WM_SETREDRAW = 11;
        const int WM_VSCROLL = 0x115;
        /// <summary>
        /// Passed as the wParam of WM_VSCROLL to move the scroll bar to the end without moving the
        /// caret.
        /// </summary>
        const int SB_BOTTOM = 7;
        const int EM_GETSCROLLPOS = 0x04DD;
        const int EM_SETSCROLLPOS = 0x04DE;

        /// <summary>
        /// Only starts timer1, so the delayed setup in timer1_Tick still runs; myAppPath and
        /// mainForm stay unset.
        /// </summary>
        public AdvisorForm()
        {
            InitializeComponent();            
            timer1.Start();
        }

        /// <summary>
        /// Covers the calling form and starts with csFS already in the question box, ready to be
        /// asked.
        /// </summary>
        public AdvisorForm(Form mainForm, string csFS)
        {
            InitializeComponent();
            this.mainForm = mainForm; 
            // Position over the main window
            this.Location = mainForm.Location;
            this.Size = mainForm.Size;
            txtQuestion.Text = csFS;
            myAppPath = ApplicationPaths.CAppPaths.GetAppDataFolder();
            // Counting starts from zero so the setup in timer1_Tick waits until the fifth tick
            // after the form is built.
            tick = 0;
            timer1.Enabled = true;
            timer1.Start();
        }

        /// <summary>
        /// Reads the scroll offset, estimates the content height as the Y of the position after the
        /// last character plus 1.5 lines, and allows three lines of slack. With Font.Height 15, a
        /// last-character Y of 1000 and a 300-pixel client area, totalHeight is 1000 + 22 = 1022.
        /// The test then holds once scrollPos.Y + 300 + 45 ≥ 1022, that is, once the offset is at
        /// least 677.
        /// </summary>
        bool IsScrolledToBottom(RichTextBox rtxt)
        {
            Point scrollPos = new Point();
            SendMessage(rtxt.Handle, EM_GETSCROLLPOS, IntPtr.Zero, ref scrollPos);

            int totalHeight = rtxt.GetPositionFromCharIndex(rtxt.TextLength).Y
                              + (int)(rtxt.Font.Height * 1.5);
            int visibleHeight = rtxt.ClientSize.Height;

            return scrollPos.Y + visibleHeight + rtxt.Font.Height * 3 >= totalHeight;
        }

        void ScrollToBottom(RichTextBox rtxt)
        {
            SendMessage(rtxt.Handle, WM_VSCROLL, (IntPtr)SB_BOTTOM, IntPtr.Zero);
        }

        /// <summary>
        /// Adds three RTF fragments, each by putting the selection at the end and assigning
        /// SelectedRtf. First comes a blue line of underscores, then a blue line with the time on
        /// the left and the model name flush to column 55, then the question in colq at 10 pt.
        /// </summary>
        void addRtfQuestion(RichTextBox rtxt, string txtq, Color colq, string csmod)
        {
            string separator = new string('_', 55); // First line = 55 underline characters
            // Add the separator at the end
            rtxt.SelectionStart = rtxt.TextLength; // Place cursor at the end
            rtxt.SelectedRtf = ColoredRtf(separator + @"\par ", Color.Blue, 18); // Add text at the end

            string csdt = DateTime.Now.ToString("dd/MM/yyyy  HH:mm:ss"); // Datetime
            // The date format gives 20 characters when the date separator is one character. A
            // model named "llama3.2:3b" (11 characters) then gets 24 spaces, so the line is 55
            // characters long, like the separator.
            int padding = 55 - csdt.Length - csmod.Length;
            if (padding < 1) padding = 1; // In case they are too long.
            string combined = csdt + new string(' ', padding) + csmod;
            // Add the datatime
            rtxt.SelectionStart = rtxt.TextLength;
            rtxt.SelectedRtf = ColoredRtf(combined + @"\par ", Color.Blue, 18);
            // Add the question, escaped and with its line breaks kept
            rtxt.SelectionStart = rtxt.TextLength;
            // EscapeRtf runs before the \par markers are added, so the markers themselves stay
            // unescaped. CRLF is replaced before a lone LF so that a Windows line break becomes
            // one \par, not two.
            rtxt.SelectedRtf = ColoredRtf(MarkdownToRtf.EscapeRtf(txtq).Replace("\r\n", @"\par ").Replace("\n", @"\par ") + @"\par ", colq, 20);
        }

        /// <summary>
        /// Deletes the last charCount characters as plain text. A count larger than the text is
        /// clamped, so the whole box is emptied.
        /// </summary>
        void RemoveLastPlainText(RichTextBox rtxt, int charCount)
        {
            int start = rtxt.TextLength - charCount;
            if (start < 0) start = 0;
            rtxt.Select(start, rtxt.TextLength - start);
            rtxt.SelectedText = "";
        }

        /// <summary>
        /// Blocks the calling thread with .Result for up to 6 seconds. Any exception, such as a
        /// refused connection or a timeout, counts as not running, and so does a non-success
        /// status.
        /// </summary>
        bool CheckOllamaRunning()
        {
            try
            {
                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(6);
                var response = client.GetAsync("http://localhost:11434").Result;
                return response.IsSuccessStatusCode;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Posts one streaming generate request and turns Ollama's newline-separated JSON objects
        /// into a sequence of text pieces. Each line's "response" string is yielded, and the
        /// sequence ends at end of stream or when a line has "done": true. num_predict -1 asks for
        /// no fixed token limit.
        /// </summary>
        async IAsyncEnumerable<string> StreamOllama(string prompt, string model = "phi3:mini", [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            // Kept in a field, not a local, so the Cancel button can dispose it; the 20-minute
            // timeout leaves room for long answers.
            _streamingClient = new HttpClient();
            _streamingClient.Timeout = TimeSpan.FromMinutes(20);

            var requestBody = new
            {
                model = model,
                prompt = prompt,
                stream = true,
                options = new { num_predict = -1 }
            };

            var content = new StringContent(
                JsonSerializer.Serialize(requestBody),
                Encoding.UTF8,
                "application/json");

            var request = new HttpRequestMessage(HttpMethod.Post, "http://localhost:11434/api/generate")
            { Content = content };

            HttpResponseMessage response;
            try
            {
                // ResponseHeadersRead returns as soon as the headers arrive, so the body can be
                // read while it is still being generated. Cancelling before then ends the sequence
                // with no items and no exception, so Ask adds nothing to the answer box.
                response = await _streamingClient.SendAsync(
                    request,
                    HttpCompletionOption.ResponseHeadersRead,
                    cancellationToken);
            }
            catch (OperationCanceledException)
            {
                yield break;
            }

            // An error status (e.g. the model is missing) is shown to the user with Ollama's message.
            if (!response.IsSuccessStatusCode)
                throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}: {await response.Content.ReadAsStringAsync()}");

            using Stream stream = await response.Content.ReadAsStreamAsync(cancellationToken);
            using var reader = new StreamReader(stream, Encoding.UTF8);

            var lineBuilder = new StringBuilder();
            // Reading one character at a time handles each line as soon as its '\n' arrives. This
            // ReadAsync call takes no token, so cancellation is checked at the top of each pass.
            var charBuffer = new char[1];

            while (true)
            {
                // This throws instead of ending quietly, so Ask's catch sees
                // OperationCanceledException and marks the answer as cancelled.
                cancellationToken.ThrowIfCancellationRequested();

                int read;
                try
                { read = await reader.ReadAsync(charBuffer, 0, 1); }
                catch (OperationCanceledException)
                { yield break; }

                // A final line that has no trailing '\n' is left in lineBuilder and never parsed.
                if (read == 0) break; // end of stream

                char c = charBuffer[0];
                if (c != '\n')
                {
                    lineBuilder.Append(c);
                    continue;
                }

                // Trim also drops a '\r', so CRLF-ended lines parse too, and blank lines are
                // skipped.
                string line = lineBuilder.ToString().Trim();
                lineBuilder.Clear();
                if (string.IsNullOrEmpty(line))
                    continue;

                JsonDocument chunk;
                // A line that is not valid JSON is skipped, and the stream goes on.
                try
                { chunk = JsonDocument.Parse(line); }
                catch (JsonException)
                { continue; }

                using (chunk)
                {
                    string text = "";
                    // {"response":"Hel","done":false} yields "Hel", and
                    // {"response":"","done":true} yields nothing and then ends the sequence.
                    if (chunk.RootElement.TryGetProperty("response", out var respElem))
                        text = respElem.GetString() ?? "";

                    if (!string.IsNullOrEmpty(text))
                        yield return text;

                    if (chunk.RootElement.TryGetProperty("done", out var doneElem) && doneElem.GetBoolean())
                        yield break;
                }
            }
        }

        private void lblClearQuestion_Click(object sender, EventArgs e)
        {txtQuestion.Text = "";}

        /// <summary>
        /// Tries to save before clearing. An empty box counts as saved. If saving fails and the
        /// user answers No, the text is kept.
        /// </summary>
        private void lblClearAnswer_Click(object sender, EventArgs e)
        { 
            if (!saveChat())
            {
                var rslt = MessageBox.Show("The chat couldn't be saved.\r\nDo you want to continue?", "NWL", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (rslt == DialogResult.No) return;
            }
            rtxtAnswer.Text = "";
        }

        /// <summary>
        /// Asks Ollama to unload the model, using a 5-second timeout. Errors are swallowed, so the
        /// Cancel button works whether or not Ollama is reachable.
        /// </summary>
        async Task StopOllamaModel(string model)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(5);

                    // A keep_alive of 0 asks Ollama to drop the model from memory right after this
                    // request.
                    var unloadPayload = new
                    {
                        model = model,
                        keep_alive = 0
                    };

                    var jsonUnload = JsonSerializer.Serialize(unloadPayload);

                    // --- API CALL 1: Command ollama to unload the model immediately
                    await client.PostAsync(
                        "http://localhost:11434/api/generate",
                        new StringContent(jsonUnload, Encoding.UTF8, "application/json")
                    );

                    // --- API CALL 2: Cancel pending generation ---
                    var cancelPayload = new
                    {
                        model = model,
                        prompt = "",
                        max_tokens = 300
                    };

                    var jsonCancel = JsonSerializer.Serialize(cancelPayload);

                    client.PostAsync(
                            "http://localhost:11434/api/generate",
                            new StringContent(jsonCancel, Encoding.UTF8, "application/json"));
                }
            }
            catch
            {
                // Suppress exceptions when Ollama is not running or the model does not exist
            }
        }

        /// <summary>
        /// The button is disabled first so repeated clicks don't cancel twice. The token is
        /// cancelled, the streaming client is disposed to break the pending read, and then the
        /// model named in the combo box is unloaded.
        /// </summary>
        private async void btnCancel_Click(object sender, EventArgs e)
        {
            btnCancel.Enabled = false;
            _cts?.Cancel();

            _streamingClient?.Dispose();
            _streamingClient = null;

            await StopOllamaModel(cmbModels.Text);
        }

        /// <summary>
        /// Ctrl+Enter asks the question. SuppressKeyPress also keeps the Enter from adding a new
        /// line to the multiline box.
        /// </summary>
        private async void txtQuestion_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.Enter)
            {
                e.Handled = true;  // avoids the beep sound
                e.SuppressKeyPress = true;
                await Ask();
            }
        }

        /// <summary>
        /// Opens the whole chat, as RTF, in a modal ShowTextDlg.
        /// </summary>
        private void rtxtAnswer_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ShowTextDlg showTextDlg = new ShowTextDlg(rtxtAnswer.Rtf, ".rtf");
            showTextDlg.ShowDialog();
        }
        private async void btnAsk_Click(object sender, EventArgs e)
        { await Ask(); }

        /// <summary>
        /// Checks the server once, shows the busy state, streams the answer, then swaps the plain
        /// streamed text for formatted RTF. The finally block puts the form back in its idle state
        /// on every path, including errors and cancellation.
        /// </summary>
        private async Task Ask()
        {
            // _stopwatch is set below and cleared only in finally, so Ctrl+Enter pressed during an
            // answer starts nothing.
            if (_stopwatch != null) return; // a question is still being answered
            _cts = new CancellationTokenSource();

            if (!bOllamaChecked)
            {
                Cursor = Cursors.WaitCursor;
                lblState.Text = "Checking Ollama is running...";
                progressBar1.Style = ProgressBarStyle.Marquee;
                progressBar1.Visible = true;
                bool running = CheckOllamaRunning();
                Cursor = Cursors.Default;
                lblState.Text = "Ready";
                progressBar1.Visible = false;
                if (!running)
                {
                    MessageBox.Show("Ollama is not available.\r\n\r\n" +
                        "Please make sure Ollama is installed and running.\r\n" +
                        "If you closed it manually, start it again and retry.",
                        "Ollama", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                else
                { bOllamaChecked = true; }
            }
            // The Ask button is hidden and Cancel is shown in its place until the finally block
            // swaps them back.
            btnCancel.Visible = true;
            btnCancel.Enabled = true;
            btnAsk.Visible = false; 
            lblState.Text = "Thinking...";
            progressBar1.Style = ProgressBarStyle.Marquee;
            progressBar1.Visible = true;
            Cursor = Cursors.WaitCursor;

            _stopwatch = Stopwatch.StartNew();
            lblTime.Text = "00:00.0";

            // Updates lblTime ten times a second. The format shows tenths, so 83.46 seconds is
            // shown as "01:23.4".
            var uiTimer = new System.Windows.Forms.Timer { Interval = 100 };
            uiTimer.Tick += (s, _) =>
            {
                if (_stopwatch != null)
                    lblTime.Text = _stopwatch.Elapsed.ToString(@"mm\:ss\.f");  // shows 1/10 of second
            };
            uiTimer.Start();

            try
            {
                // Send question
                addRtfQuestion(rtxtAnswer, txtQuestion.Text, Color.Green, cmbModels.Text);
                // Mono's RichTextBox can't delete a selection over several lines, so the streamed
                // text is dropped by putting back the box as it was before it.
                string rtfBeforeAnswer = rtxtAnswer.Rtf;
                // Collects the raw Markdown of the reply so it can be converted in one piece once
                // the stream is complete.
                var accumulated = new StringBuilder();
                bool cancelled = false;

                try
                {
                    // Only the current question text is sent as the prompt; earlier exchanges in
                    // the box are not included.
                    await foreach (var textChunk in StreamOllama(txtQuestion.Text, cmbModels.Text, _cts.Token))
                    {
                        accumulated.Append(textChunk);

                        rtxtAnswer.Invoke(() => {
                            // Measured before appending, so the view follows new text only if the
                            // reader was already at the bottom.
                            bool atBottom = IsScrolledToBottom(rtxtAnswer);
                            var scrollPos = new Point();
                            SendMessage(rtxtAnswer.Handle, EM_GETSCROLLPOS, IntPtr.Zero, ref scrollPos);
                            // Painting is stopped while the selection and text change, so the
                            // caret moves don't show as flicker.
                            SendMessage(rtxtAnswer.Handle, 
                                           WM_SETREDRAW, 
                                           IntPtr.Zero, 
                                           IntPtr.Zero);
                            // Appending at the end needs an empty selection there, because the
                            // reader may have clicked elsewhere in the box.
                            rtxtAnswer.SelectionStart = rtxtAnswer.TextLength;
                            rtxtAnswer.SelectionLength = 0;
                            rtxtAnswer.AppendText(textChunk);
                            rtxtAnswer.SelectionStart = rtxtAnswer.TextLength;
                            rtxtAnswer.SelectionLength = 0;
                            if (atBottom) rtxtAnswer.ScrollToCaret();

                            // Painting is allowed again, and Invalidate forces a repaint of what
                            // changed while it was off.
                            SendMessage(rtxtAnswer.Handle, WM_SETREDRAW, (IntPtr)1, IntPtr.Zero);
                            rtxtAnswer.Invalidate(); 
                            // A reader who scrolled up keeps the place being read.
                            if (atBottom) ScrollToBottom(rtxtAnswer);
                            else SendMessage(rtxtAnswer.Handle, EM_SETSCROLLPOS, IntPtr.Zero, ref scrollPos);
                        });
                    }
                }
                catch (OperationCanceledException)
                { cancelled = true; }

                // Once everything is received, remove text and add RTF content
                if (!cancelled && accumulated.Length > 0)
                {
                    // Restoring the saved RTF drops the plain streamed text. The converted
                    // Markdown is then inserted at the end, after the question header.
                    rtxtAnswer.Rtf = rtfBeforeAnswer;
                    rtxtAnswer.SelectionStart = rtxtAnswer.TextLength;
                    rtxtAnswer.SelectionLength = 0;
                    rtxtAnswer.SelectedRtf = MarkdownToRtf.Convert(accumulated.ToString());
                    rtxtAnswer.ScrollToCaret();
                }
                else if (cancelled)
                {
                    // After a cancel, the partial plain text stays in the box, followed by this
                    // marker line.
                    rtxtAnswer.AppendText("\r\n[The user canceled the process]");
                }
            }
            catch (Exception ex)
            {
                // Covers HttpRequestException thrown for an error status, which carries Ollama's
                // message. Any text already streamed stays in the box.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                uiTimer.Stop();
                uiTimer.Dispose();
                _stopwatch?.Stop();
                // The final elapsed time is written once more, so it stays visible after the
                // stopwatch is cleared.
                if (_stopwatch != null) lblTime.Text = _stopwatch.Elapsed.ToString(@"mm\:ss\.f");
                _stopwatch = null;
                if (_cts != null) _cts.Dispose();
                _cts = null;
                btnCancel.Visible = false;
                btnAsk.Visible = true;
                // The question box is emptied on every path, including errors and cancellation.
                txtQuestion.Text = "";
                lblState.Text = "Ready";
                progressBar1.Visible = false;
                Cursor = Cursors.Default;

                _streamingClient?.Dispose();
                _streamingClient = null;
                _cts?.Dispose();
                _cts = null;
            }
        }

        /// <summary>
        /// The designer connects btnAsk.Click to this handler.
        /// </summary>
        private async void btnAsk_Click_1(object sender, EventArgs e)
        {
            await Ask();
        }

        /// <summary>
        /// timer1's default 100 ms interval makes this run about half a second after start. That
        /// gives the form time to appear before setup dialogs open. On the fifth tick timer1 is
        /// stopped and disposed, so the setup below runs once.
        /// </summary>
        private async void timer1_Tick(object sender, EventArgs e)
        {
            tick += 1;
            jControls.Jtrols jtrols = new jControls.Jtrols();
            if (tick == 5) // Firt iteration occurs when form is created
            {
                timer1.Stop();
                timer1.Enabled = false;
                timer1.Dispose();
            }
            else return;
            try
            {
                // If Ollama is not installed, the user is asked, internet access is checked, and
                // the installer is either reused or downloaded into
                // LocalApplicationData\NetWorthLedger before it is run.
                if (!OllamaManager.IsOllamaInstalled())
                {
                    DialogResult rslt = MessageBox.Show(
                        "To access the AI privately, you need to have Ollama installed.\r\n" +
                        "Would you like to install it?", "NWL", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (rslt == DialogResult.No)
                    { return; }
                    jtrols.ShowMarquee("Checking internet access...");
                    var (bAccessCheck, msgAccessCheck) = await OllamaManager.CheckInternetAccessAsync(); 
                    jtrols.CloseMarquee();
                    if (!bAccessCheck)
                    {
                        MessageBox.Show(msgAccessCheck);
                        return;
                    }
                    string csFolder = Path.Combine(
                            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NetWorthLedger");
                    if (!Directory.Exists(csFolder)) Directory.CreateDirectory(csFolder);
                    bool bDownload = false;
                    string csInstaller = Path.Combine(csFolder, "OllamaSetup.exe");
                    // If a previous installer is found, Yes reuses it, No downloads a new one and
                    // Cancel stops the setup.
                    if (File.Exists(csInstaller))
                    {
                        rslt = MessageBox.Show($"File \r\n{csInstaller}\r\nwas found.\r\nPress Yes if you want to use it to install Ollama.\r\nPress No if you want to download Ollama installer from the Ollama website.",
                            "NWL", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                        if (rslt == DialogResult.Cancel) return;
                        if (rslt == DialogResult.No) bDownload = true;
                    }
                    else
                        bDownload = true;
                    if (bDownload)
                    {
                        // The download form is modal; its bCompleted and csDestDir are read only
                        // after it closes.
                        jDownloader.DWLForm dwlForm = new jDownloader.DWLForm("https://www.ollama.com/download/OllamaSetup.exe",
                            csFolder);
                        dwlForm.ShowDialog();
                        if (!dwlForm.bCompleted)
                        {
                            MessageBox.Show("Ollama installer couldn't be downloaded.");
                            return;
                        }
                        csInstaller = Path.Combine(dwlForm.csDestDir, "OllamaSetup.exe");
                        if (!File.Exists(csInstaller))
                        {
                            MessageBox.Show($"File\r\n{csInstaller}\r\nwas not found");
                            return;
                        }
                    }
                    await InstallOllamaAsync(csInstaller);
                }
            }
            catch (Exception ex)
            {
                // Closes the marquee in case the exception was thrown while it was showing.
                jtrols.CloseMarquee();
                MessageBox.Show(ex.Message);
                return;
            }
            // ActiveOllama is called only when Ollama is not already active, and csErr holds its
            // reason for failing.
            if (!Ollama.Core.OllamaManager.IsOllamaActive() && !Ollama.Core.OllamaManager.ActiveOllama(out string csErr))
            {
                MessageBox.Show(csErr);
                return;
            }
            Cursor = Cursors.WaitCursor;
            try
            {
                jtrols.ShowMarquee("Looking for installed models...");
                var (installed, _) = await OllamaManager.GetAvailableModels();
                jtrols.CloseMarquee();

                // With no installed model there is nothing to ask, so the form closes.
                if (installed.Length == 0)
                {
                    MessageBox.Show("No installed model was found.\r\nPlease install at least one and try again."); 
                    Cursor = Cursors.Default;
                    this.Close();
                    return;
                }
                else
                {
                    cmbModels.Items.Clear();
                    cmbModels.Items.AddRange(installed);

                    string baseModel = "llama3.2:3b";

                    // Prefers an exact match on "llama3.2:3b"; otherwise the first model in the
                    // list is selected.
                    if (installed.Contains(baseModel))
                        cmbModels.Text = baseModel;
                    else
                        cmbModels.Text = installed[0];
                }
                Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                jtrols.CloseMarquee();
                MessageBox.Show("Error trying to check ollama models installed.\r\n" + ex.Message +
                    "Check if ollama is installed and try again.\r\n" +
                    "You may download Ollama installer from https://ollama.com/download");
                Cursor = Cursors.Default;
                this.Close();
            }
        }

        /// <summary>
        /// Downloads the installer to the temp folder, installs it through OllamaManager and
        /// reports the result.
        /// </summary>
        async void InstallOllama()
        {
            var (ok, message) = await OllamaManager.DownloadAndInstallOllamaAsync(System.IO.Path.GetTempPath());

            if (!ok)
                MessageBox.Show("Error: " + message);
            else
                MessageBox.Show("Ollama was successfully installed.");
        }
        /// <summary>
        /// Saves the chat first. If saving fails and the user answers No, closing is cancelled and
        /// the form stays open.
        /// </summary>
        private void AdvisorForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!saveChat())
            {
                var rslt = MessageBox.Show("The chat couldn't be saved.\r\nDo you want to continue?", "NWL", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (rslt == DialogResult.No) e.Cancel = true;
            }
        }

        /// <summary>
        /// An empty box counts as saved. The file name is Chat, then the year, two-digit month and
        /// day, "_", the two-digit hour, minute and second, "_", then up to 20 characters of the
        /// box's third line. Only the write itself is inside the try, so a failed write returns
        /// false.
        /// </summary>
        private bool saveChat()
        {
            if (rtxtAnswer.Text == "") return true;
            string csFolder = ApplicationPaths.CAppPaths.GetChatsFolder();
            DateTime dt = DateTime.Now;
            if (!Directory.Exists(csFolder)) Directory.CreateDirectory(csFolder);
            string csFile = @$"{csFolder}\Chat{dt.Year}{dt.Month:00}{dt.Day:00}_{dt.Hour:00}{dt.Minute:00}{dt.Second:00}_{get3rdLineExtract()}.rtf";
            try
            {
                File.WriteAllText(csFile, rtxtAnswer.Rtf);
            }
            catch(Exception)
            { return false; }
            return true;
        }

        private string get3rdLineExtract()
        { 
            // When addRtfQuestion fills an empty box, index 2 is the first line of the first
            // question, after the separator and the time line.
            string lineText = get3rdLine(rtxtAnswer);
            return GetSafeFileNamePart(lineText);
        }

        /// <summary>
        /// Replaces characters that Windows forbids in file names. "What is C#?" becomes "What is
        /// C#_", and text longer than 20 characters is cut to its first 20.
        /// </summary>
        private string GetSafeFileNamePart(string input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;

            // Gets all the special characters that Windows forbids in file names
            // For example: < > : " / \ | ? *
            char[] invalidChars = Path.GetInvalidFileNameChars();

            // Convert what we receive into a character list
            char[] chars = input.ToCharArray();

            // Review each character one by one
            for (int i = 0; i < chars.Length; i++)
            {
                // If the character is in the list of forbidden characters,
                // replace it with an underscore '_' as it is safe for the files system
                if (Array.IndexOf(invalidChars, chars[i]) >= 0)
                {
                    chars[i] = '_';
                }
            }

            // Rebuild the text from the modified characters
            string safe = new string(chars);

            // Only keep the first 20 characters if they exist
            if (safe.Length > 20)
                return safe.Substring(0, 20);


            return safe;
        }

        /// <summary>
        /// Returns empty text when the box has fewer than three lines.
        /// </summary>
        private string get3rdLine(RichTextBox rtb)
        {
            if (rtb == null) return string.Empty;

            string[] lines = rtb.Lines;

            if (lines == null || lines.Length < 3)
                return string.Empty;

            return lines[2];
        }

        /// <summary>
        /// Shows the chosen chat in a separate non-modal ShowTextDlg; the answer box is left
        /// unchanged.
        /// </summary>
        private void lblLoad_Click(object sender, EventArgs e)
        {
            openFileDialog1.Title = "Open chat";
            openFileDialog1.Filter = "Rtf|*.rtf";
            openFileDialog1.InitialDirectory = ApplicationPaths.CAppPaths.GetChatsFolder();
            openFileDialog1.FileName = "";
            DialogResult rslt = openFileDialog1.ShowDialog();
            if (rslt != DialogResult.OK) return;
            string sText = System.IO.File.ReadAllText(openFileDialog1.FileName);
            ShowTextDlg showTextDlg = new ShowTextDlg(sText, ".rtf");
            showTextDlg.Show();
            return;
        }

        private void AdvisorForm_Load(object sender, EventArgs e)
        {
            toolTip1.SetToolTip(btnAsk, "Press Ctrl+Enter in the 'Question' window to ask the question.");
        }

        // =========================================================
        // Install Ollama
        // =========================================================
        CancellationTokenSource? _ctsInstall;

        /// <summary>
        /// Kept in a field so OnInstallProgress can update it, and set back to null once it is
        /// closed.
        /// </summary>
        jControls.MarqueeWithCancelForm? _progressForm;

        /// <summary>
        /// Shows a marquee form owned by this form, with a Cancel button that fires _ctsInstall. It
        /// runs the installer with progress reporting and closes the marquee on both the success
        /// path and the error path.
        /// </summary>
        private async Task InstallOllamaAsync(string installerPath)
        {
            _ctsInstall = new CancellationTokenSource();

            _progressForm = new jControls.MarqueeWithCancelForm(
                "Installing Ollama. Please wait...",
                OnInstallCancel
            );

            // Progress<string> is created on the UI thread, so OnInstallProgress also runs there
            // and can touch the marquee form.
            var progress = new Progress<string>(OnInstallProgress);

            _progressForm.Show(this);

            try
            {
                var (ok, error) =
                    await OllamaManager.InstallOllamaAsync(
                        installerPath,
                        progress,
                        _ctsInstall.Token
                    );

                _progressForm.Close();
                _progressForm.Dispose();
                _progressForm = null;

                if (!ok)
                {
                    MessageBox.Show(
                        error,
                        "Installation Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                    );
                    return;
                }

                MessageBox.Show(
                    "Ollama was installed successfully.",
                    "Information",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information
                );
            }
            catch (Exception ex)
            {
                if (_progressForm != null)
                {
                    _progressForm.Close();
                    _progressForm.Dispose();
                    _progressForm = null;
                }
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Progress callbacks are posted and can arrive after the form has been closed and set to
        /// null, hence the check.
        /// </summary>
        private void OnInstallProgress(string message)
        {
            if (_progressForm != null) 
                _progressForm.SetMessage(message);
        }

        private void OnInstallCancel()
        {
            if (_ctsInstall != null)
            _ctsInstall.Cancel();
        }

        // Builds an RTF fragment with the given text, color and font size (half points)
        internal static string ColoredRtf(string text, Color color, int fs)
        {
            // The table has one color after the empty auto entry, so \cf1 selects it. For
            // Color.Blue the table is \red0\green0\blue255. fs is in half points, so 18 gives 9 pt
            // and 20 gives 10 pt. text goes in unescaped and must already be valid RTF.
            string colorTable = @"{\colortbl ;\red" + color.R.ToString() + @"\green" + color.G.ToString() + @"\blue" + color.B.ToString() + ";}";
            return @"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fnil\fcharset0 Courier New;}}" + colorTable + @"\f0\fs" + fs.ToString() + @"\cf1 " + text + "}";
        }
    }
}
