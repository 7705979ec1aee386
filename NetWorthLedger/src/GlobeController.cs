/*
 * Runs a four-step guided tour over the main form. Each step pairs a highlight rectangle with a
 * caption box and its text, stored in five lists that share one index. The constructor sizes the
 * form and fills the lists, measuring every position from the form's location at that moment. Play
 * then blocks the calling thread. It shows a highlight window and a caption window, animates the
 * highlight from each step's rectangle to the next, and hides the caption between steps.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NetWorthLedger
{
    public class GlobeController
    {
        private Form1 f1;
        private Globe g1, g2;
        private int nframes;
        /// <summary>
        /// Highlight rectangles, one per step, indexed in step with g2loc, g2siz and g2texto; Play
        /// assumes all five lists have equal length.
        /// </summary>
        private List<Point> g1loc = new List<Point>();
        private List<Size> g1siz = new List<Size>();
        Color g1color = Color.FromArgb(240, 240, 240);
        private double g1opacity = 0.4;

        private List<Point> g2loc = new List<Point>();
        private List<Size> g2siz = new List<Size>();
        private List<string> g2texto = new List<string>();
        private Color g2color = Color.White;
        private double g2opacity = 1;
        /// <summary>
        /// All four timings are milliseconds passed to Thread.Sleep or converted to frames.
        /// </summary>
        private int timeBeforeText =  1000;
        private int timeTextShown =  4000;
        private int timeAfterText =  1000;
        private int timeTransition =  500;

        public GlobeController(Form1 f1)
        {
            this.f1 = f1;
            Init();
        }

        private void Init() 
        {
            // Runs before LoadData, whose offsets are fixed pixel values from the form's top-left
            // corner and do not scale with the form's size.
            f1.Size = new Size(879, 716);
            f1.setSplitterDistance1(361);
            f1.setSplitterDistance2(339);
            LoadData();
        }

        public void Play() 
        {
            // Play reads index 0 from every list, so it needs at least one loaded step.
            int c = 0;
            // Load globe 1
            g1 = new Globe(f1, g1loc[c], g1siz[c], g1color, g1opacity, "");
            g1.FormBorderStyle = FormBorderStyle.FixedSingle;
            g1.setSize(g1siz[c]);
            g1.setLocation(g1loc[c]);
            g1.Show();

            // Sleep blocks the UI thread, so windows repaint only when Application.DoEvents pumps
            // messages.
            System.Threading.Thread.Sleep(timeBeforeText);

            // First show globe with text
            g2 = new Globe(f1, g2loc[c], g2siz[c], g2color, g2opacity, g2texto[c]);
            g2.FormBorderStyle = FormBorderStyle.Sizable;
            g2.setSize(g2siz[c]);
            g2.setLocation(g2loc[c]);
            g2.setText(g2texto[c]);
            g2.Show();
            // Pumps pending messages so the caption window paints before the long sleep that
            // follows.
            Application.DoEvents();

            System.Threading.Thread.Sleep(timeTextShown);

            // Hide globe text
            g2.Visible = false;
            System.Threading.Thread.Sleep(timeAfterText);

            // Converts the transition time to frames at 24 per second: 500 * 24 / 1000 = 12
            // frames.
            nframes = timeTransition * 24 / 1000;
            // With four steps the loop runs three times, with c = 1, 2 and 3.
            while (c < g1loc.Count - 1)
            {
                c++;
                // transition to go to next globe 1
                g1.transition(g1loc[c - 1], g1siz[c - 1], g1loc[c], g1siz[c], nframes);
                g1.setSize(g1siz[c]);
                g1.setLocation(g1loc[c]);
                Application.DoEvents();
                System.Threading.Thread.Sleep(timeBeforeText);

                // Show globe text
                g2.setSize(g2siz[c]);
                g2.setLocation(g2loc[c]);
                g2.setText(g2texto[c]);
                g2.Visible = true;
                Application.DoEvents();
                //Hide globe text
                System.Threading.Thread.Sleep(timeTextShown);
                g2.Visible = false;
                System.Threading.Thread.Sleep(timeAfterText);
            }
            // Both windows close only after the last step's caption has been hidden.
            g1.Close();
            g2.Close();
        }
        // Load coordinaites into lists to paint globes and texts
        private void LoadData() 
        {
            // Captured once, at construction; the boxes do not follow the form if it moves before
            // Play.
            var loc = f1.Location;
            // Value 0 selects English captions and 1 Spanish; any other value leaves every caption
            // empty.
            int lan = f1.language;

            Point p1, p2;
            Size s, s1;
            string text;

            // Globe 1
            p1 = loc;
            // Point is a struct, so p1 holds a copy and Offset leaves loc unchanged; with loc at
            // (100, 50) p1 becomes (112, 110).
            p1.Offset(12, 60);
            s = new Size(855, 343);

            // Globe1 Text
            p2 = loc;
            p2.Offset(390, 190);
            s1 = new Size(270, 80);

            switch (lan) 
            {
                case 0:
                    text = "Hi, this is the area where you enter your data";
                    break;
                case 1:
                    text = "Hola, en esta area introducirás tus datos";
                    break;
                default:
                    text = "";
                    break;
            }
            
            // All five lists grow together here, keeping the shared index aligned.
            g1loc.Add(p1);
            g1siz.Add(s);
            g2loc.Add(p2);
            g2siz.Add(s1);
            g2texto.Add(text);

            //Mov to globe 2 area
            p1 = loc;
            // The top edge is 12 + 385 = 397 pixels below the form's top, under the first step's
            // 343-pixel-tall rectangle.
            p1.Offset(12, 12 + 385);
            s = new Size(855, 308);

            // Globe2 Text
            p2 = loc;
            p2.Offset(300, 500);
            s1 = new Size(270, 80);

            switch (lan)
            {
                case 0:
                    text = "And here you will see the data results through tables, graphics and reports";
                    break;
                case 1:
                    text = "Y aquí se mostrará el análisis de esos datos con tablas gráficas y reportes.";
                    break;
                default:
                    text = "";
                    break;
            }
            g1loc.Add(p1);
            g1siz.Add(s);
            g2loc.Add(p2);
            g2siz.Add(s1);
            g2texto.Add(text);

            //Mov to globe 3 area
            p1 = loc;
            p1.Offset(169, 60);
            s = new Size(698, 343);

            // Globe3 Text
            p2 = loc;
            p2.Offset(500, 190);
            s1 = new Size(270, 80);

            switch (lan)
            {
                case 0:
                    text = "Bla bla bla...";
                    break;
                case 1:
                    text = "Bla bla bla...";
                    break;
                default:
                    text = "";
                    break;
            }
            g1loc.Add(p1);
            g1siz.Add(s);
            g2loc.Add(p2);
            g2siz.Add(s1);
            g2texto.Add(text);

            //Mov to globe 4 area
            p1 = loc;
            // The fourth highlight starts at the same corner as the first but is only 164 pixels
            // wide.
            p1.Offset(12, 60);
            s = new Size( 164, 320);

            // Globe4 Text
            p2 = loc;
            p2.Offset(200, 190);
            s1 = new Size(270, 80);

            switch (lan)
            {
                case 0:
                    text = "Bla bla bla...";
                    break;
                case 1:
                    text = "Bla bla bla...";
                    break;
                default:
                    text = "";
                    break;
            }
            g1loc.Add(p1);
            g1siz.Add(s);
            g2loc.Add(p2);
            g2siz.Add(s1);
            g2texto.Add(text);
        }
    }
}
