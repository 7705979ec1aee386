/*
 * Downloads one URL into a file in the given folder while this modal window shows progress. The
 * constructor builds the controls and starts Download once the window is shown. Any way of closing
 * the window cancels the shared token, which stops the pending request, read or write. Download
 * streams the body in 81,920-byte chunks and updates the bar and label after each one. It sets
 * bCompleted only after the file is closed, and on a failure it deletes the partial file and
 * leaves the error on screen.
 */
using System.Net.Http;

namespace jDownloader
{
    /// <summary>
    /// Modal window that downloads url into destDir (file name = the URL's last segment).
    /// bCompleted is true only once the whole file is written; on a failure the reason stays
    /// in the window and the button turns into Close.
    /// </summary>
    public class DWLForm : Form
    {
        public bool bCompleted;
        public string csDestDir;
        readonly string url;
        readonly Label lblInfo;
        readonly ProgressBar progressBar;
        readonly Button btnCancel;
        /// <summary>
        /// Cancelled by FormClosing. Every awaited call in Download takes this token, so a cancel
        /// shows up there as an exception and ends in the catch.
        /// </summary>
        readonly CancellationTokenSource cts = new();

        public DWLForm(string url, string destDir)
        {
            this.url = url;
            csDestDir = destDir;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 110);
            Text = "Download";

            lblInfo = new Label { Text = "Downloading " + url, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
            progressBar = new ProgressBar { Dock = DockStyle.Bottom, Height = 14 };
            btnCancel = new Button { Text = "Cancel", Dock = DockStyle.Bottom, Height = 28 };
            btnCancel.Click += (s, e) => Close();
            Controls.Add(lblInfo);
            Controls.Add(progressBar);
            Controls.Add(btnCancel);
            FormClosing += (s, e) => cts.Cancel();
            Shown += async (s, e) => await Download();
        }

        async Task Download()
        {
            // The last URL segment names the file: a URL path of /files/setup.zip gives
            // destDir\setup.zip.
            string csFile = Path.Combine(csDestDir, new Uri(url).Segments.Last());
            bool bWriting = false;
            try
            {
                using var client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla/5.0");
                using var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cts.Token);
                response.EnsureSuccessStatusCode();
                long? total = response.Content.Headers.ContentLength;
                using (var stream = await response.Content.ReadAsStreamAsync())
                using (var file = new FileStream(csFile, FileMode.Create, FileAccess.Write))
                {
                    // Set only after FileMode.Create has created or emptied the file, so the catch
                    // never deletes a file this download did not open, for example after an HTTP
                    // error status.
                    bWriting = true;
                    byte[] buffer = new byte[81920];
                    long received = 0;
                    int read;
                    while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, cts.Token)) > 0)
                    {
                        await file.WriteAsync(buffer, 0, read, cts.Token);
                        received += read;
                        // With no Content-Length, total is null and this test is false. Otherwise
                        // 40,960 of 102,400 bytes gives 40.
                        if (total > 0)
                        {
                            int percent = (int)(received * 100 / total.Value);
                            progressBar.Value = percent;
                            lblInfo.Text = $"{received:N0} of {total:N0} bytes ({percent}%)";
                        }
                        else
                            lblInfo.Text = $"{received:N0} bytes";
                    }
                }
                bCompleted = true;
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // A partial file must not be taken for the whole one later
                if (bWriting)
                    try { File.Delete(csFile); } catch { }
                lblInfo.Text = "The download failed: " + ex.Message;
                btnCancel.Text = "Close";
            }
        }
    }
}
