using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;


namespace Ollama.Core
{
    public class OllamaManager
    {
        /// <summary>
        /// Used both as the liveness probe and as the installed-model listing.
        /// </summary>
        private const string OllamaApiUrl = "http://localhost:11434/api/tags";

        /// <summary>
        /// Returns true if Ollama is already installed on the system.
        /// </summary>
        public static bool IsOllamaInstalled()
        {
            // 1. Standard installation paths
            string[] candidatePaths = new[]
            {
        Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Programs", "Ollama", "ollama.exe"),

        Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
            "Ollama", "ollama.exe"),

        Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
            "Ollama", "ollama.exe"),
    };

            // A file found in a standard folder is enough. No version check or run check is made.
            foreach (var p in candidatePaths)
            {
                if (File.Exists(p))
                    return true;
            }

            // 2. PATH environment variable
            var pathDirs = (Environment.GetEnvironmentVariable("PATH") ?? "")
                           .Split(Path.PathSeparator);

            // Path.Combine can throw on a PATH entry with invalid characters. Such entries are
            // skipped so one bad entry does not stop the search.
            foreach (var dir in pathDirs)
            {
                try
                {
                    string fullPath = Path.Combine(dir.Trim(), "ollama.exe");
                    if (File.Exists(fullPath))
                        return true;
                }
                catch
                {
                    // ignore malformed paths
                }
            }

            // 3. Search in Windows registry (uninstall keys)
            string[] uninstallRoots = new[]
            {
        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
        @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall"
    };

            foreach (var root in uninstallRoots)
            {
                // Only HKLM is searched, in the native view and the WOW6432Node view. Per-user
                // installs are found only through the file checks above.
                using var uninstallKey = Registry.LocalMachine.OpenSubKey(root);
                if (uninstallKey == null)
                    continue;

                foreach (var subKeyName in uninstallKey.GetSubKeyNames())
                {
                    using var appKey = uninstallKey.OpenSubKey(subKeyName);
                    var displayName = appKey?.GetValue("DisplayName")?.ToString() ?? "";

                    // Any uninstall entry whose DisplayName contains the text matches,
                    // case-insensitively. This can be true even when ResolveOllamaExePath finds no
                    // executable.
                    if (displayName.IndexOf("Ollama", StringComparison.OrdinalIgnoreCase) >= 0)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Installs Ollama from a local setup file (silent mode), with no UI or async.
        /// </summary>
        /// <param name="installerPath">Full path of OllamaSetup.exe</param>
        /// <param name="csError">Output message if it fails</param>
        /// <returns>true if installed OK; false otherwise</returns>
        public static bool InstallOllama(string installerPath, out string csError)
        {
            csError = string.Empty;

            // Returns before starting any process, so the installer is never launched on a missing
            // path.
            if (string.IsNullOrWhiteSpace(installerPath) ||
                !System.IO.File.Exists(installerPath))
            {
                csError = $"The installer does not exist at " +
                             $"the specified path: '{installerPath}'.";
                return false;
            }

            try
            {
                var psi = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = installerPath,
                    Arguments = "/S",
                    UseShellExecute = true,   // necessary if Verb = "runas"
                    Verb = "runas"            // admin permissions (UAC)
                };

                // Start returns null when no new process is created. This becomes an exception and
                // is reported through csError.
                using (var proc = System.Diagnostics.Process.Start(psi)
                         ?? throw new InvalidOperationException("The installer " +
                                                                "process could not be started"))
                {
                    // Blocks the calling thread until the installer exits. If the UAC prompt is
                    // declined, Start throws and the catch reports it.
                    proc.WaitForExit();

                    if (proc.ExitCode != 0)
                    {
                        csError = $"The installer finished with " +
                                     $"an error code: {proc.ExitCode}.";
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                csError = "Exception when installing Ollama: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Install Ollama asynchronously from a local installer.
        /// - Run the installer in silent mode ("/S").
        /// - Do not open the OS download window.
        /// - Optional progress indicator.
        /// - Allow cancellation with a CancellationToken.
        /// </summary>
        /// <param name="installerPath">Full path to the OllamaSetup.exe (or similar) file.</param>
        /// <param name="progress">Progress reporter for UI updates (optional).</param>
        /// <param name="cancellationToken">Allows cancelling the installation.</param>
        /// <returns>
        /// Tuple (IsSuccessful, ErrorMessage).  
        /// IsSuccessful = true if the installation concluded successfully.  
        /// ErrorMessage = run failure details if any.
        /// </returns>
        public async static Task<(bool sucessful, string csError)> InstallOllamaAsync(
            string installerPath,
            IProgress<string> progress,
            CancellationToken cancellationToken)
        {
            // Validation failures are returned, not thrown, so this method only reports errors
            // through the tuple.
            if (string.IsNullOrWhiteSpace(installerPath) || !System.IO.File.Exists(installerPath))
            {
                return (false, $"The installer does not exist at the specified path: '{installerPath}'.");
            }

            Process? process = null;

            try
            {
                progress?.Report("Installing Ollama. Please wait...");

                var psi = new ProcessStartInfo
                {
                    FileName = installerPath,
                    Arguments = "/S",  // Run without windows/Silence
                    UseShellExecute = true,
                    Verb = "runas",  // Request admin permissions (UAC)
                };

                process = Process.Start(psi);

                if (process == null)
                    throw new InvalidOperationException("The installer process could not be started.");

                // Polls every 300 ms so cancellation can be seen while the installer runs.
                while (!process.HasExited)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // A cancelled delay throws OperationCanceledException, which the handler below
                    // treats like the explicit check.
                    await Task.Delay(300, cancellationToken);
                }

                if (process.ExitCode != 0)
                {
                    return (false, $"The installer finished with error code: {process.ExitCode}.");
                }

                progress?.Report("Ollama was installed successfully.");

                return (true, string.Empty);
            }
            catch (OperationCanceledException)
            {
                try
                {
                    // Kill can fail under the elevated process or race with a normal exit. Any
                    // error is ignored so the cancellation result is still returned.
                    if (process != null && !process.HasExited)
                        process.Kill(entireProcessTree: true);
                }
                catch { /* ignorar errores al intentar matar */ }

                return (false, "The installation was cancelled by the user.");
            }
            catch (Exception ex)
            {
                return (false, "Exception when installing Ollama: " + ex.Message);
            }
            finally
            {
                // Runs on every path, including the early returns inside try.
                process?.Dispose();
            }
        }

        /// <summary>
        /// Returns true if Ollama is running (service or main process).
        /// Check:
        ///   1. Main “ollama” process (ollama.exe serve).
        ///   2. Internal HTTP service (http://localhost:11434/api/tags).
        /// </summary>
        public static bool IsOllamaActive()
        {
            // ─── 1. Check for main process ────────────────────────────────
            var ollamaProcesses = Process.GetProcessesByName("ollama");
            // Any process with this name counts as active, even one that does not serve the API
            // yet. The HTTP probe runs only when no such process exists.
            if (ollamaProcesses.Length > 0)
            {
                // If there is at least one process called “ollama”, assume it is active.
                return true;
            }

            // ─── 2. Check internal API (port 11434) ───────────────────────
            try
            {
                // The 3-second timeout keeps the synchronous wait short when nothing listens on
                // the port.
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };
                // Blocks on the async call. On a thread with a single-threaded synchronization
                // context, this relies on HttpClient not capturing that context.
                using var resp = client.GetAsync(OllamaApiUrl).GetAwaiter().GetResult();
                return resp.IsSuccessStatusCode;
            }
            catch
            {
                // Any error (connection refused, timeout, etc.) → assume not active.
                return false;
            }
        }

        /// <summary>
        /// Starts “ollama serve” as a hidden background process (or detect if it already exists).
        /// </summary>
        /// <param name="csError">Detail of error if it fails to start.</param>
        /// <returns>
        ///   true → Ollama was already active or was started successfully.
        ///   false → could not start it (and csError contains the error).
        /// </returns>
        public static bool ActiveOllama(out string csError)
        {
            csError = string.Empty;

            // 1. If the binary was not installed, there is nothing to start
            if (!IsOllamaInstalled())
            {
                csError = "Ollama is not installed, so it cannot be activated.";
                return false;
            }

            // 2. If it is already active (process or API responds), don’t restart
            if (IsOllamaActive())
            {
                return true;
            }

            // 3. Resolve the ollama.exe path
            string ollamaExePath = ResolveOllamaExePath();
            // Can be empty even after IsOllamaInstalled succeeds, for example when only the
            // registry entry matched.
            if (string.IsNullOrEmpty(ollamaExePath))
            {
                csError = "ollama.exe couldn't be found to activate it.";
                return false;
            }

            try
            {
                var psi = new ProcessStartInfo
                {
                    FileName = ollamaExePath,
                    Arguments = "serve",        // Ollama serve command.  
                    UseShellExecute = false,
                    CreateNoWindow = true,       // No console window.  
                    RedirectStandardOutput = false,
                    RedirectStandardError = false
                };

                // The process handle is not kept. The server keeps running after this method
                // returns, and success is judged only by polling.
                Process.Start(psi)?.Dispose();

                // 4. Wait up to 10 seconds for the process/API to respond
                DateTime deadline = DateTime.UtcNow.AddSeconds(10);
                // About 20 checks at 500 ms intervals. Each check may add up to 3 seconds of HTTP
                // timeout, so the real wait can run past 10 seconds.
                while (DateTime.UtcNow < deadline)
                {
                    System.Threading.Thread.Sleep(500);
                    if (IsOllamaActive())
                        return true;
                }

                csError = "Ollama was aactivated but the API didn't respond at the time expected.";
                return false;
            }
            catch (Exception ex)
            {
                csError = "Excepción during Ollama activation: " + ex.Message;
                return false;
            }
        }

        // ─── Internal Method: Resolve ollama.exe path ───
        /// <summary>
        /// Returns the full path of ollama.exe by searching these locations, in order:
        ///   1. LocalApplicationData\Programs\Ollama\ollama.exe
        ///   2. ProgramFiles\Ollama\ollama.exe
        ///   3. ProgramFilesX86\Ollama\ollama.exe
        ///   4. Any folder listed in %PATH% that contains ollama.exe
        /// If it is not found in any of them, returns string.Empty.
        /// </summary>
        private static string ResolveOllamaExePath()
        {
            // 1. Standard installation paths
            string[] candidates = new[]
            {
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "Programs", "Ollama", "ollama.exe"),

                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                    "Ollama", "ollama.exe"),

                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                    "Ollama", "ollama.exe")
            };

            // Candidate order sets which copy wins when several are installed. PATH is consulted
            // only after all three.
            foreach (var p in candidates)
            {
                if (File.Exists(p))
                    return p;
            }

            // 2. Search in PATH environment variable
            var pathDirs = (Environment.GetEnvironmentVariable("PATH") ?? "")
                           .Split(Path.PathSeparator);

            foreach (var dir in pathDirs)
            {
                try
                {
                    string fullPath = Path.Combine(dir.Trim(), "ollama.exe");
                    if (File.Exists(fullPath))
                        return fullPath;
                }
                catch
                {
                    // Ignore invalid path segments
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns two lists:
        ///   (installedModels, activeModels)
        ///   installedModels  = names of models present in /api/tags.
        ///   activeModels  = names of models currently loaded in VRAM via /api/ps.
        /// </summary>
        public static async Task<(string[] installedModels, string[] activeModels)> GetAvailableModels()
        {
            // Each list stays empty unless its own request succeeds, so one endpoint failing does
            // not clear the other's result.
            string[] installed = Array.Empty<string>();
            string[] active = Array.Empty<string>();

            try
            {
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

                // API TAGS → list of all installed models
                var tagsResp = await client.GetAsync(OllamaApiUrl);
                if (tagsResp.IsSuccessStatusCode)
                {
                    string tagsJson = await tagsResp.Content.ReadAsStringAsync();
                    using var doc = JsonDocument.Parse(tagsJson);
                    // GetProperty throws if "models" is missing. The catch then returns whatever
                    // was collected so far.
                    var modelsElem = doc.RootElement.GetProperty("models");
                    installed = modelsElem.EnumerateArray()
                        .Select(m => m.GetProperty("name").GetString() ?? "")
                        .Where(n => n != "")
                        .ToArray();
                }

                // API PS → list of active models
                var psResp = await client.GetAsync($"http://localhost:11434/api/ps");
                if (psResp.IsSuccessStatusCode)
                {
                    string psJson = await psResp.Content.ReadAsStringAsync();
                    using var doc = JsonDocument.Parse(psJson);
                    var psArr = doc.RootElement.GetProperty("models");
                    active = psArr.EnumerateArray()
                        .Select(m => m.GetProperty("name").GetString() ?? "")
                        .Where(n => n != "")
                        .ToArray();
                }
            }
            catch (Exception)
            {
                // In case of error, return what was collected so far
            }

            return (installed, active);
        }

        /// <summary>
        /// 1) Download OllamaSetup.exe to the given folder.  
        /// 2) Run the installer in silent mode ("/S") → Ollama becomes installed without any window.
        /// 3) Immediately clean the downloaded OllamaSetup.exe file.  
        /// </summary>
        /// <returns>
        /// Tuple (Success, ErrorMessage).  
        /// - Success = true → Ollama was installed correctly.  
        /// - Success = false, ErrorMessage = exception/details.
        /// </returns>
        public static async Task<(bool Success, string ErrorMessage)> DownloadAndInstallOllamaAsync(
            string downloadFolder)
        {
            // A file with the same name already in the folder is overwritten by FileMode.Create.
            string? installerPath = System.IO.Path.Combine(downloadFolder, "OllamaSetup.exe");

            try
            {
                using var httpClient = new HttpClient();

                httpClient.DefaultRequestHeaders.Add("User-Agent", "Mozilla/5.0");

                // ResponseHeadersRead streams the body to disk instead of buffering the whole
                // installer in memory. With no timeout set, the default of 100 s applies to the
                // whole read.
                using var response = await httpClient.GetAsync(
                    "https://ollama.com/download/OllamaSetup.exe",
                    HttpCompletionOption.ResponseHeadersRead);

                if (!response.IsSuccessStatusCode)
                {
                    return (
                        false,
                        $"Error downloading: HTTP {(int)response.StatusCode} " +
                        $"{response.ReasonPhrase}"
                    );
                }

                long? contentLength = response.Content.Headers.ContentLength;
                long bytesRecibidos = 0;
                byte[] buffer = new byte[8192];

                using var stream = await response.Content.ReadAsStreamAsync();
                // The file is created only after a success status, so HTTP errors leave nothing to
                // clean up.
                using var fileStream = new System.IO.FileStream(
                    installerPath,
                    System.IO.FileMode.Create,
                    System.IO.FileAccess.Write);

                while (true)
                {
                    int bytesLeidos = await stream.ReadAsync(buffer, 0, buffer.Length);
                    // ReadAsync returns 0 only at the end of the stream.
                    if (bytesLeidos <= 0)
                        break;

                    await fileStream.WriteAsync(buffer, 0, bytesLeidos);
                    bytesRecibidos += bytesLeidos;
                }

                // Flush and release the file before running it
                fileStream.Dispose();

                var psi = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = installerPath,
                    Arguments = "/S",       // Silent mode
                    UseShellExecute = true,
                    Verb = "runas"          // "Run as administrator" to install 
                                            // in Program Files if applicable
                };

                using (var proceso = System.Diagnostics.Process.Start(psi)
                         ?? throw new InvalidOperationException(
                                "The installer couldn't be initiated."))
                {
                    // Waits on a pool thread so the caller's context is not blocked while the
                    // installer runs.
                    await Task.Run(() => proceso.WaitForExit());

                    if (proceso.ExitCode != 0)
                    {
                        return (
                            false,
                            $"The installer finished with the error code: {proceso.ExitCode}"
                        );
                    }
                }

                return (true, string.Empty);
            }
            catch (Exception ex)
            {
                return (false, "Excepción: " + ex.Message);
            }
            finally
            {
                // Clean the downloaded installer file (whether success or error)
                if (System.IO.File.Exists(installerPath))
                {
                    // Delete can throw from inside finally. That exception would replace the tuple
                    // result.
                    System.IO.File.Delete(installerPath);
                }
            }
        }

        /// <summary>
        /// Check if there is Internet access by requesting www.google.com.
        /// </summary>
        /// <returns>
        /// Tuple (HasInternetConnection, ErrorMessage).  
        /// - HasInternetConnection = true → The endpoint responded successfully.  
        /// - If the request fails, it leaves a message with the reason in ErrorMessage.
        /// </returns>
        public static async Task<(bool HasInternetConnection, string ErrorMessage)> CheckInternetAccessAsync()
        {
            try
            {
                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(5);
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla/5.0");

                using var resp = await client.GetAsync("https://www.google.com");
                // A non-success status returns false with an empty message. Only exceptions such
                // as DNS errors or timeouts fill the message.
                return (resp.IsSuccessStatusCode, string.Empty);
            }
            catch (Exception ex)
            {
                return (false, "There is no internet access: " + ex.Message);
            }
        }

        /// <summary>
        /// Download the Ollama installer to the given folder.
        /// </summary>
        /// <returns>
        /// Tuple (DownloadSucceeded, InstallerPath, ErrorMessage).  
        /// - DownloadSucceeded = true → El archivo se descargó y ya se conoce su ruta.  
        /// - InstallerPath      = path completo del archivo descargado (vacío si Success == false).  
        /// - ErrorMessage       = mensaje de excepción o HTTP si Success == false.
        /// </returns>
        public static async Task<(bool DownloadSucceeded, string InstallerPath, string ErrorMessage)> DownloadOllamaInstallerAsync(
            string downloadFolder)
        {
            string installerPath = System.IO.Path.Combine(downloadFolder, "OllamaSetup.exe");

            try
            {
                using var httpClient = new HttpClient();

                httpClient.DefaultRequestHeaders.Add("User-Agent", "Mozilla/5.0");

                using var response = await httpClient.GetAsync(
                    "https://ollama.com/download/OllamaSetup.exe",
                    HttpCompletionOption.ResponseHeadersRead);

                if (!response.IsSuccessStatusCode)
                {
                    return (
                        false,
                        string.Empty,
                        $"Error al descargar: HTTP {(int)response.StatusCode} {response.ReasonPhrase}"
                    );
                }

                byte[] buffer = new byte[8192];
                using var stream = await response.Content.ReadAsStreamAsync();
                // Disposed at method exit, after the return value is built. The caller gets the
                // path once the file is closed.
                using var fileStr = new System.IO.FileStream(
                    installerPath,
                    System.IO.FileMode.Create,
                    System.IO.FileAccess.Write);

                while (true)
                {
                    int leidos = await stream.ReadAsync(buffer, 0, buffer.Length);
                    if (leidos <= 0)
                        break;

                    await fileStr.WriteAsync(buffer, 0, leidos);
                }

                return (true, installerPath, string.Empty);
            }
            catch (Exception ex)
            {
                // Si quedó un archivo parcial, lo borramos
                if (System.IO.File.Exists(installerPath))
                {
                    // The stream is still open inside this catch, so deleting the partial file may
                    // fail and throw.
                    System.IO.File.Delete(installerPath);
                }

                return (false, string.Empty, "Excepción: " + ex.Message);
            }
        }

        /// <summary>
        /// Download (pull) a model in Ollama using the CLI.
        /// </summary>
        /// <param name="modelName">Model name (e.g. "llama3.2:3b").</param>
        /// <param name="progress">Progress reporter (optional).</param>
        /// <param name="cancellationToken">Cancellation token (optional).</param>
        /// <returns>Tuple(Success, ErrorMessage)</returns>
        public static async Task<(bool Success, string ErrorMessage)> InstallModelAsync(
            string modelName,
            IProgress<string>? progress = null,
            CancellationToken cancellationToken = default)
        {
            try
            {
                // "ollama" is resolved through PATH by the OS, not through ResolveOllamaExePath.
                var psi = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = "ollama",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };
                psi.ArgumentList.Add("pull");
                // ArgumentList passes the name as a single quoted argument, so spaces cannot split
                // it into extra CLI arguments.
                psi.ArgumentList.Add(modelName ?? string.Empty);

                using var process = new System.Diagnostics.Process
                {
                    StartInfo = psi,
                    EnableRaisingEvents = true
                };

                var sbError = new System.Text.StringBuilder();
                var sbOutput = new System.Text.StringBuilder();

                // RunContinuationsAsynchronously keeps the awaiting code off the thread that
                // raises the stderr event.
                var tcsError = new TaskCompletionSource<bool>(
                    TaskCreationOptions.RunContinuationsAsynchronously);

                process.ErrorDataReceived += (s, e) =>
                {
                    // Null data marks the end of the stream.
                    if (e.Data == null)
                        return;

                    sbError.AppendLine(e.Data);
                    progress?.Report(e.Data);

                    // Matching is a substring heuristic on the "Error: ..." lines of pull output;
                    // progress lines (digests, sizes, the model name) are not looked at.
                    if (e.Data.StartsWith("Error", StringComparison.OrdinalIgnoreCase) &&
                        (e.Data.Contains("not found", StringComparison.OrdinalIgnoreCase) ||
                        e.Data.Contains("unknown model", StringComparison.OrdinalIgnoreCase) ||
                        e.Data.Contains("invalid", StringComparison.OrdinalIgnoreCase) ||
                        e.Data.Contains("404", StringComparison.OrdinalIgnoreCase)))
                    {
                        // TrySetResult tolerates several matching lines. Only the first one
                        // completes the task.
                        tcsError.TrySetResult(true);
                    }
                };

                process.OutputDataReceived += (s, e) =>
                {
                    if (e.Data == null)
                        return;
                    sbOutput.AppendLine(e.Data);
                    progress?.Report(e.Data);                    
                };

                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                // Registered after Start, so Kill always has a live handle. Cancellation before
                // Start leaves the process running until this point.
                using var reg = cancellationToken.Register(() =>
                {
                    try { process.Kill(true); }
                    catch (Exception) { }
                });

                var processExit = process.WaitForExitAsync();
                var errorDetected = tcsError.Task;

                var firstCompleted = await Task.WhenAny(processExit, errorDetected).ConfigureAwait(false);

                if (firstCompleted == errorDetected)
                {
                    try { process.Kill(true); } catch { /* ignore */ }
                    // Waiting for exit after Kill makes sure the event handlers have stopped
                    // before sbError is read.
                    await processExit.ConfigureAwait(false);
                    return (false, $"Invalid model name '{modelName}':\r\n{sbError.ToString()}");
                }

                await processExit.ConfigureAwait(false);

                // A killed process exits with a nonzero code. This check comes first so
                // cancellation is not reported as a pull failure.
                if (cancellationToken.IsCancellationRequested)
                    return (false, "cancelled");

                if (process.ExitCode != 0)
                {
                    var errTxt = sbError.Length > 0 ? sbError.ToString() : sbOutput.ToString();
                    return (false, $"ollama pull failed (exit code {process.ExitCode}):\r\n{errTxt}");
                }

                return (true, string.Empty);
            }
            catch (OperationCanceledException)
            {
                return (false, "cancelled");
            }
            catch (Exception ex)
            {
                return (false, "Exception: " + ex.Message);
            }
        }

        //── Method “UninstallModelAsync” ───────────────────────────
        // Removes a model using “ollama rm”.
        public static async Task<(bool Success, string ErrorMessage)> UninstallModelAsync(string modelName)
        {
            try
            {
                var psi = new ProcessStartInfo
                {
                    FileName = "ollama",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };
                psi.ArgumentList.Add("rm");
                psi.ArgumentList.Add(modelName ?? string.Empty);

                using var process = Process.Start(psi)
                    ?? throw new InvalidOperationException("Could not start ollama process.");

                // Both streams are read at the same time so a full pipe buffer cannot block the
                // child process before it exits.
                var stdOut = process.StandardOutput.ReadToEndAsync();
                var stdErr = process.StandardError.ReadToEndAsync();

                await Task.Run(() => process.WaitForExit());

                // Concatenate any remaining output:
                await stdOut;
                // Standard output is drained but discarded. Only stderr appears in the error
                // message.
                string errors = await stdErr;

                if (process.ExitCode != 0)
                {
                    return (false, $"ollama rm failed (exit code {process.ExitCode}):\n{errors}");
                }

                return (true, string.Empty);
            }
            catch (Exception ex)
            {
                return (false, $"Exception: {ex.Message}");
            }
        }

        // ─── Método estático AskAI ─────────────────────────────────────────────
        /// <summary>
        /// Envía un prompt a OpenAI y devuelve el cuerpo completo de la respuesta.
        /// </summary>
        public static async Task<string> AskAI(string prompt)
        {
            // The online service takes its key as a Bearer token from OPENAI_API_KEY.
            using var client = new HttpClient();
            string? apiKey = Environment.GetEnvironmentVariable("OPENAI_API_KEY");
            if (!string.IsNullOrEmpty(apiKey))
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", apiKey);

            // Construye el JSON de petición
            var requestJson = JsonSerializer.Serialize(
                new
                {
                    model = "gpt-4o-mini",
                    messages = new[]
                    {
                        new { role = "user", content = prompt }
                    }
                }
            );

            // The prompt is serialized by JsonSerializer, so quotes and newlines in it are escaped
            // correctly.
            var content = new StringContent(requestJson, Encoding.UTF8, "application/json");
            // NWL_ONLINE_AI_URL points the call at another endpoint (the README's stand-in).
            var response = await client.PostAsync(
                Environment.GetEnvironmentVariable("NWL_ONLINE_AI_URL") ?? "https://api.openai.com/v1/chat/completions",
                content
            );

            // The raw body is returned for any status code. Error JSON comes back as if it were a
            // reply, and the caller must parse the choices or the error.
            return await response.Content.ReadAsStringAsync();
        }
    }
}
