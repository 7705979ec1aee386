/*
 * Holds the inputs for a chart: picture size, title, x and y value lists, min and max date-time
 * text, and an xDateTime integer that starts at -1.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace NetWorthLedger
{
    #region for Painting
    public class PaintData
    {
        public Size picSize = new Size();
        public String title = "";
        public List<double> x = new List<double>();
        public List<double> y = new List<double>();
        public string datetimemin = "";
        public string datetimemax = "";
        public int xDateTime = -1;

        public PaintData()
        {
        }
    }
    #endregion
}
