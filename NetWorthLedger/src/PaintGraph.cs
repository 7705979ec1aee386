/*
 * Renders a line chart of a value series over time into a new bitmap sized from the PaintData it
 * receives. Paint copies the x and y lists into fields and finds their ranges with
 * CalculateMaxsMins. It then picks rounded y-axis bounds and tick steps with calculaEscalaInt, and
 * draws gridlines, labels, the series and an optional vertical cursor. toxpix and toypix turn data
 * values into pixels inside the margins set in the constructor, and both read wpic and hpic, which
 * Paint sets before any drawing. x values are read as minutes counted from the base date in
 * GetDateTimeFromMinutesSince1900.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

//Paints graph for finance tracker project User Wealth over time

namespace NetWorthLedger
{
    internal class PaintGraph
    {
        /// <summary>
        /// Holds the bitmap from the latest successful Paint; the same object is also returned to
        /// the caller.
        /// </summary>
        public Bitmap? bm;

        /// <summary>
        /// Valid only during a Paint call; it is disposed before Paint returns.
        /// </summary>
        Graphics g;
        PaintData? dat = null;

        /// <summary>
        /// Margins in pixels between the bitmap edge and the plot area: top, left, right and
        /// bottom.
        /// </summary>
        private int mtop, mlef, mrig, mdow;
        private int hpic, wpic;
        private Rectangle rout;

        /// <summary>
        /// The time values (x) and balances (y), matched by index; Paint replaces both from the
        /// incoming PaintData.
        /// </summary>
        List<double> x = new(), y = new();

        public PaintGraph()
        {
            // With a 400x300 picture these margins leave a plot area of 330 by 250 pixels,
            // starting at (60, 20).
            mtop = 20; mlef = 60; mrig = 10; mdow = 30; // Reduced left margin for $ amounts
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
                penred = new(Color.Red, 1);

            wpic = dat.picSize.Width;
            hpic = dat.picSize.Height;

            // Below 20 pixels the margins would leave little or no plot area, so nothing is drawn.
            if (wpic < 20 || hpic < 20) return null;


            bm = new(wpic, hpic);
            g = Graphics.FromImage(bm);

            g.TextRenderingHint = TextRenderingHint.AntiAlias;

            using Font font9 = new("Segoe UI", 9);
            using Font?
                fontsbold9 = new("Segoe UI", 9, FontStyle.Bold);
            Brush brushblack = Brushes.Black;

            StringFormat format, formatleft;
            format = new()
            {
                Alignment = StringAlignment.Center
            };
            formatleft = new()
            {
                Alignment = StringAlignment.Near
            };

            // Needs at least one point, since the scan starts from x[0] and y[0].
            CalculateMaxsMins(out xminr, out xmaxr, out yminr, out ymaxr);

            float
                xmin = (float)xminr,
                xmax = (float)xmaxr;

            // All x values being equal would make toxpix divide by zero, so no chart is drawn.
            if (xmin == xmax) return null;

            float
                ymin, ymax, ydelta, ydeltamin;

            // Fails only when the y range is too large for the step search; Paint then returns
            // null.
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
         

            // Light minor gridlines every ydeltamin; the bound is exclusive, so the top line comes
            // only from the major loop below.
            for (float yy = ymin; yy < ymax; yy += ydeltamin)
            {
                int ypix = toypix(ymin, ymax, yy);
                g.DrawLine(pengr, mlef, ypix, wpic - mrig, ypix);
            }

            // Major lines every ydelta, each labelled in the left margin. With bounds 1000 to 6000
            // and step 1000, labels read 1K, 2K, ... 6K.
            for (float yy = ymin; yy <= ymax; yy += ydelta)
            {
                int ypix = toypix(ymin, ymax, yy);
                g.DrawLine(pengdrk, mlef, ypix, wpic - mrig, ypix);
                s = FormatYAxisValue(yy);
                var height = font9.GetHeight(g);
                RectangleF r = new(
                    
                    x: 3,
                    y: ypix - height / 2f,
                    width: mlef - 6,
                    height: height + 2);
                g.DrawString(s, font9, brushblack, r, format);
            }

            var hf9 = font9.GetHeight(g);
            RectangleF r1 = new(x: mlef, y: 
                hpic - mdow + 2, width: wpic - mrig - mlef, height: 
                    hf9 + 2);


            // The two date strings share one box under the plot; the left and right alignments put
            // them at either end.
            g.DrawString(dat.datetimemin, font9, brushblack, r1, formatleft);
            using StringFormat formatright = new() { Alignment = StringAlignment.Far };
            g.DrawString(dat.datetimemax, font9, brushblack, r1, formatright);

            int count = x.Count;
            int delta = 3;
            int xmouse = dat.xDateTime;
            double valueAtMouse = -1;

            
            // Each pass draws one segment and a 3-pixel red marker on its right end, so the first
            // point gets no marker.
            for (int i = 0; i < count - 1; i++)
            {
                int xx1 = toxpix(xmin, xmax, (float)x[i]);
                int xx2 = toxpix(xmin, xmax, (float)x[i + 1]);
                int yy1 = toypix(ymin, ymax, (float)y[i]);
                int yy2 = toypix(ymin, ymax, (float)y[(i + 1)]);

                g.DrawLine(penblue, xx1, yy1, xx2, yy2);
                g.FillRectangle(Brushes.Red, xx2 - 1, yy2 - 1, delta, delta);

                //Value at the mouse position, interpolated between the two points
                if (xmouse >= xx1 && xmouse <= xx2)
                {
                    if (xx1 == xx2) valueAtMouse = -1;
                    else valueAtMouse = y[i] + (xmouse - xx1) * (y[i + 1] - y[i]) / (xx2 - xx1);
                }
            }

            // -1 means no cursor; the cursor is also drawn only strictly inside the left and right
            // plot edges.
            if (xmouse != -1 && xmouse > mlef && xmouse < wpic - mrig)
            {
                g.DrawLine(penred, xmouse, mtop, xmouse, hpic - mdow);
                string gettime = getDateTimeFromXpix(xmouse, xmin, xmax);
                string datas = getBalanceFromXpix(xmouse, x, y);
                var hf1 = font9.GetHeight(g);
                // This box sits in the top margin; the date is centred and the value is drawn at
                // its left in bold.
                RectangleF r2 = new(x: mlef, y: mtop - hf1 - 2, width: wpic - mrig - mlef, height: hf1 + 2);
                g.DrawString(gettime, font9, brushblack, r2, format);
                g.DrawString($"${valueAtMouse:N2}", fontsbold9, brushblack, r2, formatleft);
            }

            // Dark frame around the plot area, then a white frame one pixel outside it.
            rout = new Rectangle(mlef, mtop, wpic - mlef - mrig, hpic - mtop - mdow);
            g.DrawRectangle(penblasmall, rout);

            rout = new Rectangle(mlef - 1, mtop - 1, 2 + wpic - mlef - mrig, 2 + hpic - mtop - mdow);
            g.DrawRectangle(Pens.White, rout);

            // Only the Graphics is released; the bitmap stays in bm and goes back to the caller.
            g.Dispose();

            return bm;
        }

        /// <summary>
        /// Single pass over all points; x and y must have the same count, or y[i] runs past its
        /// end.
        /// </summary>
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

        /// <summary>
        /// Worked case: 1234 to 5678 gives span 4444 and step 1000. The top bound climbs to 6000,
        /// the bottom falls to 1000, fill is 0.889 and there are 5 steps, so nothing is refined.
        /// The result is min 1000, max 6000, delta 1000 and minor step 200.
        /// </summary>
        private bool calculaEscalaInt(float xminr, float xmaxr,
            out float pmin, out float pmax, out float pdelta, out float pdeltamin)
        {
            int trimmed;

            // A span under 10 gets fixed padding: 100 to 105 becomes 98 to 107 with ticks every 2
            // and 1.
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
            if (xminr > xmaxr)
            {
                float t = xminr;
                xminr = xmaxr;
                xmaxr = t;
            }
            float
                step, ce, fl, deltamin;
            float span;

            span = xmaxr - xminr;
            // The largest power of ten not above the span, such as 1000 for a span of 4444.
            step = (float)Math.Pow(10, (int)Math.Log10(span));
            if (Math.Abs(xmaxr) / step > (1e6)) /* overflow */
            {
                pmin = pmax = pdelta = pdeltamin = 0;
                return false;
            }
            ce = 0;
            // Walks the top bound up, or down, in whole steps until it passes xmaxr. The step/20
            // slack keeps float error from adding an extra step.
            if (xmaxr > 0)
                for (; ce <= xmaxr + step / 20f; ce += step) ;
            else
                for (; ce > xmaxr + step + step / 20f; ce -= step) ;
            // Walks down from the top bound by whole steps until it goes below xminr, so fl ends
            // at or under it.
            for (fl = ce; fl >= xminr - step / 20f; fl -= step) ;
            float fillRatio = span / (ce - fl);
            float nmax = (ce - fl) / step;

            // Tries a step ten times finer and keeps it only if it needs fewer than 14 ticks to
            // cover the range.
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

            // Lifts the bottom by one step when a full step is left empty below the data.
            if (fl + step <= xminr) fl += step;

            float fillRatio2 = span / (ce - fl);
            nmax = (ce - fl) / step;
            // Halves the step when the data fills less than 80% of the axis or there are fewer
            // than 4 ticks.
            if (fillRatio2 < 0.8 || nmax < 4)
            {
                nmax *= 2;
                step /= 2;
            }

            trimmed = 0;
            // Removes up to four empty steps above xmaxr and, in the next loop, below xminr,
            // keeping the bounds tight around the data.
            for (; ce - step >= xmaxr && trimmed < 4; ce -= step, trimmed++) ;
            trimmed = 0;
            for (; fl + step <= xminr && trimmed < 4; fl += step, trimmed++) ;

            // Many major ticks get one minor line between them; few get four.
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
        /// Larger values map higher: ymax maps to mtop and ymin to hpic - mdow, for example row 270
        /// when hpic is 300.
        /// </summary>
        int toypix(float ymin, float ymax, float yy)
        {
            return (int)(mtop + (hpic - mdow - mtop) * (ymax - yy) / (ymax - ymin));
        }

        /// <summary>
        /// xmin maps to mlef and xmax to wpic - mrig.
        /// </summary>
        int toxpix(float xmin, float xmax, float xx)
        {
            return (int)(mlef + (wpic - mlef - mrig) * (xx - xmin) / (xmax - xmin));
        }

        private string getDateTimeFromXpix(int xpx, float xmin, float xmax)
        {
            // The inverse of toxpix: a pixel's share of the plot width, applied to the x range.
            float xminutes = xmin + (xmax - xmin) * (xpx - mlef) / (wpic - mlef - mrig);
            DateTime dtr = GetDateTimeFromMinutesSince1900(xminutes);
            return $"{dtr.ToLongDateString()} {dtr.ToShortTimeString()}";
        }

        string getBalanceFromXpix(int xpx, List<double> xx, List<double> yy)
        {
            return "";
        }

        public DateTime GetDateTimeFromMinutesSince1900(double minutes)
        {
            DateTime baseDate = new(1900, 1, 1, 0, 0, 0);
            return baseDate.AddMinutes(minutes);
        }

        /// <summary>
        /// Scales to one decimal with a suffix: 1500 gives 1.5K, 2000000 gives 2M and 999 gives
        /// 999.
        /// </summary>
        static string FormatYAxisValue(float value)
        {
            float absValue = Math.Abs(value);
            
            if (absValue >= 1000000000) // 1 billion
                return (value / 1000000000f).ToString("0.#") + "B";
            else if (absValue >= 1000000) // 1 million
                return (value / 1000000f).ToString("0.#") + "M";
            else if (absValue >= 1000) // 1 thousand
                return (value / 1000f).ToString("0.#") + "K";
            else
                return value.ToString("0");
        }

  
    }

}
