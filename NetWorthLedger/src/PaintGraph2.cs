/*
 * Turns a PaintData set of x values (minutes since 1900) and y values into a bar chart bitmap,
 * with one bar per change between neighbouring points. Paint copies the input lists and picture
 * size into fields, finds the data bounds with CalculateMaxsMins, gets round y-axis bounds and
 * steps from calculaEscalaInt, then draws the grid, the date labels, the bars, the mouse cursor
 * read-out and the frame, in that order. toxpix and toypix read wpic, hpic and the margins, so
 * those fields must be set before any pixel is computed. The cursor read-out maps every point to a
 * pixel with calcXpix and finds the bar under the mouse with getIndex.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

//Paints graph for finance tracker project User Wealth over time

//Modified to paint graph with a bar comparing each change

namespace NetWorthLedger
{
    /// <summary>
    /// Draws each balance change as a bar from zero, green for zero or above and red for below.
    /// Uses the same scaling as PaintGraph.
    /// </summary>
    internal class PaintGraph2
    {
        /// <summary>
        /// A new bitmap is created on each successful Paint call and returned by reference; an
        /// early null return leaves the previous one here.
        /// </summary>
        public Bitmap? bm;

        /// <summary>
        /// Created from bm in Paint and disposed before Paint returns, so it is only usable during
        /// a Paint call.
        /// </summary>
        Graphics g;
        PaintData? dat = null;

        /// <summary>
        /// Margins in pixels (top, left, right, bottom); the plot area is the picture minus these,
        /// and every pixel mapping goes through them.
        /// </summary>
        private int mtop, mlef, mrig, mdow;
        private int hpic, wpic;
        private Rectangle rout;

        /// <summary>
        /// Paint points these at the PaintData lists, so x[i] and y[i] are one point, read by
        /// CalculateMaxsMins and the bar loop.
        /// </summary>
        List<double> x = new(), y = new();

        public PaintGraph2()
        {
            // The 20 px bottom margin holds the single row of date labels drawn at hpic - mdow +
            // 3.
            mtop = 20; mlef = 60; mrig = 10; mdow = 20; 
        }

        public Bitmap? Paint(PaintData datin)
        {
            if (datin == null) return null;

            dat = datin;
            x = dat.x;
            y = dat.y;

            string s;
            double
                xminr,
                xmaxr,
                yminr,
                ymaxr;

            using Pen
                penbla = new(Color.Black, 1),
                penblasmall = new(Color.FromArgb(80, 80, 80), 1),
                pengdrk = new(Color.Gray, 1),
                pengr = new(Color.FromArgb(220, 220, 220), 1),
                penblue = new(Color.Blue, 1.5f),
                penred = new(Color.Red, 1),
                pengreen = new(Color.Green, 1);
                using Brush
                brushbarneg = new SolidBrush(Color.FromArgb(125, 255, 0, 0)), // red with alpha
                brushbarpos = new SolidBrush(Color.FromArgb(125, 0, 255, 0)); // green with alpha         

            wpic = dat.picSize.Width;
            hpic = dat.picSize.Height;

            // This check runs before a bitmap is made, so a tiny picture costs nothing and bm is
            // not replaced.
            if (wpic < 20 || hpic < 20) return null;

            bm = new(wpic, hpic);
            g = Graphics.FromImage(bm);

            using Font font10 = new("Calibri", 10);
            using Font fontsbold10 = new Font("Calibri", 10, FontStyle.Bold);
            Brush brushblack = Brushes.Black;
            using StringFormat format = new();
            format.Alignment = StringAlignment.Center;

            using StringFormat formatleft = new StringFormat();
            formatleft.Alignment = StringAlignment.Near;


            // The bounds are seeded from x[0] and y[0], so an empty list throws here instead of
            // returning null.
            CalculateMaxsMins(out xminr, out xmaxr, out yminr, out ymaxr);

            float
                xmin = (float)xminr,
                xmax = (float)xmaxr;

            // A single point, or points that all share one x value, returns null, since toxpix
            // divides by xmax - xmin.
            if (xmin == xmax) return null;

            float
                ymin, ymax, ydelta, ydeltamin;

            if (!calculaEscalaInt(
                (float)yminr,
                (float)ymaxr,
                out ymin,
                out ymax,
                out ydelta,
                out ydeltamin))
            {
                return null;

            }
            
            // The < test stops short of ymax; the top edge is covered by the major loop and the
            // frame.
            for (float yy = ymin; yy < ymax; yy += ydeltamin)
            {
                int ypix = toypix(ymin, ymax, yy);
                g.DrawLine(pengr, mlef, ypix, wpic - mrig, ypix);
            }

            // The <= test lets the top bound get its own labelled line when the steps land on it.
            for (float yy = ymin; yy <= ymax; yy += ydelta)
            {
                int ypix = toypix(ymin, ymax, yy);
                g.DrawLine(pengdrk, mlef, ypix, wpic - mrig, ypix);
                // The label is the float's default text, so 5000 prints as "5000" with no
                // separators or currency sign.
                s = string.Format("{0}", yy);
                RectangleF r = new(
                    x: 3,
                    y: ypix - 9,          // center vertically around gridline
                    width: mlef - 6,      // up to mlef, minus padding
                    height: 16);          // match font10 height
                g.DrawString(s, font10, brushblack, r, format);
            }

            // One strip below the plot serves both dates: near alignment puts datetimemin at the
            // left, far alignment puts datetimemax at the right.
            RectangleF r1 = new(x: mlef, y: hpic - mdow + 3, width: wpic - mrig - mlef, height: 16);

            g.DrawString(dat.datetimemin, font10, brushblack, r1, formatleft);
            using StringFormat formatright = new() { Alignment = StringAlignment.Far };
            g.DrawString(dat.datetimemax, font10, brushblack, r1, formatright);


            int count = x.Count;
            // Bar i spans from point i-1 to point i, so y[0] has no bar.
            for (int i = 1, c = count; i < c; i++)
            {
                // Bar edges come from the x values, so each bar's width follows the time gap
                // between its two points.
                int xx1 = toxpix(xmin, xmax, (float)x[i-1]);
                int xx2 = toxpix(xmin, xmax, (float)x[i]);

                Pen p;
                Brush b;
                int yy1, yy2;

                // A y of exactly zero takes the green branch.
                if (y[i] >= 0)
                {
                    p = pengreen;
                    b = brushbarpos;
                    yy1 = toypix(ymin, ymax, (float)y[i]);
                    // Both branches measure from the pixel of value 0, so all bars share one
                    // baseline.
                    yy2 = toypix(ymin, ymax, 0);
                    // Rectangles need a positive height, so a positive bar starts at its value's
                    // pixel, which lies above the zero pixel.
                    g.FillRectangle(b, xx1, yy1, (xx2 - xx1), (yy2 - yy1));
                    g.DrawRectangle(p, xx1, yy1, (xx2 - xx1), (yy2 - yy1));
                }
                else
                {
                    p = penred;
                    b = brushbarneg;
                    yy1 = toypix(ymin, ymax, (float)y[i]);
                    yy2 = toypix(ymin, ymax, 0);
                    // A negative value lies below zero on screen, so the bar starts at the zero
                    // pixel.
                    g.FillRectangle(b, xx1, yy2, (xx2 - xx1), (yy1 - yy2));
                    g.DrawRectangle(p, xx1, yy2, (xx2 - xx1), (yy1 - yy2));
                }
            }

            List<int> xPixels = new();
                    
            // xDateTime is used as a pixel column, not a date; -1 means no mouse position.
            int xmouse = dat.xDateTime;
            // Shows the date at the cursor, then the difference between the two points the cursor
            // falls between.
            if (xmouse != -1 && xmouse > mlef && xmouse < wpic - mrig)
            {
                g.DrawLine(penred, xmouse, mtop, xmouse, hpic - mdow);
                string gettime = getDateTimeFromXpix(xmouse, xmin, xmax);
                // The read-out strip sits in the 18 px above the plot, inside the top margin; the
                // date is centred and the difference is left-aligned.
                RectangleF r2 = new(x: mlef, y: mtop - 18, width: wpic- mrig - mlef, height: 18);
                g.DrawString(gettime, font10, brushblack, r2, format);

                //Next, find index where vertical line passes through, print difference
                xPixels = calcXpix(x, xminr, xmaxr);
                // Example: pixels [60, 200, 400] and xmouse 250 give index 2, since 200 < 250 <=
                // 400, so the change shown is y[2] - y[1].
                int index = getIndex(xPixels, xmouse);
                // getIndex returns at least 1, so index - 1 is never negative. It needs at least two
                // points, since y[1] is read.
                double delta = y[index] - y[index - 1];
                // N2 follows the current culture, and a negative change prints as "$-12.50".
                g.DrawString($"${delta:N2}", fontsbold10, brushblack, r2, formatleft);


            }

            // The frame is drawn last, so it covers bar and grid ends along the plot edge.
            rout = new Rectangle(mlef, mtop, wpic - mlef - mrig, hpic - mtop - mdow);
            g.DrawRectangle(penblasmall, rout);

            // A white frame one pixel outside the grey one.
            rout = new Rectangle(mlef - 1, mtop - 1, 2 + wpic - mlef - mrig, 2 + hpic - mtop - mdow);
            g.DrawRectangle(Pens.White, rout);

            g.Dispose();

            return bm;
        }

        private void CalculateMaxsMins(out double xmin, out double xmax, out double ymin, out double ymax)
        {
            xmin = xmax = x[0];
            ymin = ymax = y[0];
            for (int i = 0, c = x.Count; i < c; i++)
            {
                if (x[i] < xmin) xmin = x[i];
                if (x[i] > xmax) xmax = x[i];
                if (y[i] < ymin) ymin = y[i];
                if (y[i] > ymax) ymax = y[i];
            }
        }

        //calculate nice values for grid
        private bool calculaEscalaInt(float xminr, float xmaxr,
            out float pmin, out float pmax, out float pdelta, out float pdeltamin)
        {
            int trimmed;

            // Example: y from 3 to 8 gives the range 1 to 10, with labels at 1, 3, 5, 7, 9 and
            // minor lines every 1.
            if (Math.Abs(xmaxr - xminr) < 10)
            {
                pmin = xminr - 2;
                pmax = xmaxr + 2;
                pdelta = 2;
                pdeltamin = 1;
                return true;
            }

            if (xminr == xmaxr)
            {
                if (xminr != 0)
                    xminr = 0;
                else
                    xminr = -1;
            }

            // After this swap, xminr <= xmaxr for the rest of the method.
            if (xminr > xmaxr)
            {
                float t = xminr;
                xminr = xmaxr;
                xmaxr = t;
            }

            float step, ce, fl, deltamin;
            float span;

            span = xmaxr - xminr;
            // Example: y from 0 to 4500 gives a step of 1000, which ends as range 0 to 5000 with
            // major steps of 1000 and minor steps of 200.
            step = (float)Math.Pow(10, (int)Math.Log10(span));
            // On false, all outputs are zero and Paint returns null.
            if (Math.Abs(xmaxr) / step > (1e6)) /* overflow */
            {
                pmin = pmax = pdelta = pdeltamin = 0;
                return false;
            }
            ce = 0;
            if (xmaxr > 0)
                for (; ce <= xmaxr + step / 20f; ce += step) ;
            else
                for (; ce > xmaxr + step + step / 20f; ce -= step) ;
            // fl ends one whole step below xminr; in the 4500 example it stops at -1000.
            for (fl = ce; fl >= xminr - step / 20f; fl -= step) ;

            float fillRatio = span / (ce - fl);
            float nmax = (ce - fl) / step;
            if (fillRatio < 0.5 || nmax < 3)	/* not enough space */
            {
                float delta = step / 10, ce2 = 0, fl2;
                if (xmaxr > 0)
                    for (; ce2 <= xmaxr + delta / 20d; ce2 += delta) ;
                else
                    for (; ce2 > xmaxr + delta + delta / 20d; ce2 -= delta) ;
                for (fl2 = ce2; fl2 >= xminr - delta / 20d; fl2 -= delta) ;
                if ((ce2 - fl2) / delta < 14)
                {
                    ce = ce2;
                    fl = fl2;
                    step = delta;
                }
            }

            // Takes back the overshoot from the loop above; in the 4500 example fl moves from
            // -1000 to 0.
            if (fl + step <= xminr) fl += step;

            float fillRatio2 = span / (ce - fl);
            nmax = (ce - fl) / step;
            if (fillRatio2 < 0.8 || nmax < 4)
            {
                nmax *= 2;
                step /= 2;
            }

            trimmed = 0;
            // The first loop stops once ce - step would fall below the data maximum, so the top
            // bound always stays at or above xmaxr.
            for (; ce - step >= xmaxr && trimmed < 4; ce -= step, trimmed++) ;
            trimmed = 0;
            for (; fl + step <= xminr && trimmed < 4; fl += step, trimmed++) ;

            // In the 4500 example nmax is 5, so minor lines fall every 200.
            if (nmax > 6)
                deltamin = step / 2;
            else
                deltamin = step / 5;

            pmax = ce;
            pmin = fl;
            pdelta = step;
            pdeltamin = deltamin;

            return true;

        }

        /// <summary>
        /// Example: hpic 220 with mtop 20 and mdow 20 gives a 180 px plot, and a y halfway between
        /// ymin and ymax maps to pixel 110.
        /// </summary>
        int toypix(float ymin, float ymax, float yy)
        {
            return (int)(mtop + (hpic - mdow - mtop) * (ymax - yy) / (ymax - ymin));
        }

        /// <summary>
        /// xmin maps to mlef and xmax to wpic - mrig, the two edges of the plot.
        /// </summary>
        int toxpix(float xmin, float xmax, float xx)
        {
            return (int)(mlef + (wpic - mlef - mrig) * (xx - xmin) / (xmax - xmin));
        }

        private string getDateTimeFromXpix(int xpx, float xmin, float xmax)
        {
            // Inverse of toxpix: mlef gives xmin and wpic - mrig gives xmax, in minutes since
            // 1900.
            float xminutes = xmin + (xmax - xmin) * (xpx - mlef) / (wpic- mlef - mrig);
            DateTime dtr = GetDateTimeFromMinutesSince1900(xminutes);
            return $"{dtr.ToLongDateString()} {dtr.ToShortTimeString()}";
        }

        public DateTime GetDateTimeFromMinutesSince1900(double minutes)
        {
            // The Excel epoch is the start of the year 1900
            DateTime baseDate = new DateTime(1900, 1, 1, 0, 0, 0);

            // Fractional minutes are kept, so a half minute adds 30 seconds.
            return baseDate.AddMinutes(minutes);
        }

        List<int>
        calcXpix(List<double> xin, double xmini, double xmaxi)
        {
            // Uses the same toxpix as the bars, so pixels[i] is the right edge of bar i and the
            // left edge of bar i + 1.
            List<int> pixels = [];
            int count = xin.Count;
            if (count < 1) return pixels;
            for (int i = 0; i < count; i++)
            {
                pixels.Add(toxpix((float)xmini, (float)xmaxi, (float)xin[i]));
            }
            return pixels;
        }

        /// <summary>
        /// Index i of the first pixel pair where pixels[i-1] &lt; xpx &lt;= pixels[i]. Returns 1 when
        /// none matches or the list is empty.
        /// </summary>
        int getIndex(List<int> pixels, int xpx)
        {
            int c = pixels.Count;
            if (c < 1) return 1;

            // Starts at 1 so that pixels[i - 1] is always valid; the first match wins.
            for (int i = 1; i < c; i++)
            {
                if ((xpx > pixels[i - 1]) && xpx <= pixels[i]) return i;
            }
            return 1;
        }


    }

}
