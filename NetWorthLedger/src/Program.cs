/*
 * Starts the app: it works out the main window's bounds from a saved key=value file, or from
 * defaults. It then creates Form1, shows a SplashForm with the cursor's screen and those bounds,
 * and runs Form1's message loop. SaveFormState writes the same four keys that ReadLosi parses.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Finance;

namespace NetWorthLedger
{
        static class Program
        {
            private static string csAppDataDir = AppPaths.GetAppDataFolder();
            /// <summary>
            /// Joined by plain concatenation, so the file path is exactly the folder string plus
            /// this name.
            /// </summary>
            static readonly string LosiPath = csAppDataDir + "FT.losi";

            [STAThread]
            static void Main()
            {
                ApplicationConfiguration.Initialize();

                // Must run before any form exists, since the bounds are handed to the splash form.
                ReadLosi(out Point savedLocation, out Size savedSize);

                var scr = Screen.FromPoint(Cursor.Position);
                Form1 form = new Form1("");
                new SplashForm(scr, form, savedLocation, savedSize).Show();

                Application.Run(form);
            }

            /// <summary>
            /// Returns true only when one screen's working area holds the whole rectangle. A window
            /// spanning two monitors, or one with zero or negative size, returns false.
            /// </summary>
            public static bool IsWindowFullyVisible(int x, int y, int w, int h)
            {
                if (w <= 0 || h <= 0) return false;

                Rectangle winRect = new Rectangle(x, y, w, h);

                foreach (Screen screen in Screen.AllScreens)
                {
                    Rectangle wa = screen.WorkingArea;
                    if (wa.Contains(winRect))          // whole window inside the work area
                        return true;
                }

                return false;
            }

            static void ReadLosi(out Point location, out Size size)
            {
                // Fallback defaults:
                double widthShare = 0.60, heightShare = 0.70; // targets
                // Clamps both shares to 0.1–1.0 so the default window is never empty or larger
                // than the work area.
                widthShare = Math.Max(0.1, Math.Min(1.0, widthShare));
                heightShare = Math.Max(0.1, Math.Min(1.0, heightShare));

                var wa = Screen.FromPoint(Cursor.Position).WorkingArea;   // work area! not full bounds
                int targetW = (int)(wa.Width * widthShare);
                int targetH = (int)(wa.Height * heightShare);

                // Centres the default: on a 1920x1040 work area the size is 1152x728 at (384,
                // 156).
                int defL = wa.Left + (wa.Width - targetW) / 2;
                int defT = wa.Top + (wa.Height - targetH) / 2;

                location = new Point(defL, defT);
                size = new Size(targetW, targetH);

                // With no file, the centred defaults stand.
                if (!File.Exists(LosiPath)) return;

                // Lines without exactly one '=' are skipped. A key that appears twice makes
                // ToDictionary throw, and a value that is not an integer makes int.Parse throw.
                var kv = File.ReadAllLines(LosiPath)
                    .Select(l => l.Split('='))
                    .Where(p => p.Length == 2)
                    .ToDictionary(p => p[0].Trim(), p => p[1].Trim());

                int savedX = kv.TryGetValue("X", out var sx) ? int.Parse(sx) : location.X;
                int savedY = kv.TryGetValue("Y", out var sy) ? int.Parse(sy) : location.Y;
                int savedW = kv.TryGetValue("Width", out var sw) ? int.Parse(sw) : size.Width;
                int savedH = kv.TryGetValue("Height", out var sh) ? int.Parse(sh) : size.Height;

                // Check saved rect is fully visible in any monitor's working area
                bool fits = IsWindowFullyVisible(savedX, savedY, savedW, savedH);

                // A saved rectangle that no working area fully contains, such as one from a
                // disconnected monitor, falls back to the centred defaults.
                if (!fits) { location = new Point(defL, defT); size = new Size(targetW, targetH); return; }
                    
                location = new Point(savedX, savedY);
                size = new Size(savedW, savedH);
            }

            static void SaveFormState(int x, int y, int w, int h)
            {
                var lines = new[]
                {
                    $"X={x}",
                    $"Y={y}",
                    $"Width={w}",
                    $"Height={h}"
                };
                // Overwrites the whole file with one key per line in the order X, Y, Width,
                // Height.
                File.WriteAllLines(LosiPath, lines);
            }
        }
}
