/*
 * Holds a fixed table of 21 measuring ranges as four parallel lists, filled once in the
 * constructor, and answers lookups by range index. Each row gives a low and high limit and a
 * default low and high display value; in every row the defaults equal the limits. Indexes 0 to 20
 * are valid; any other index throws ArgumentOutOfRangeException from the list. The display getters
 * return the int entries widened to double.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace CDPM_CFG
{
    class RangeLimits
    {
        /// <summary>
        /// The four lists are parallel: entry i of each describes the same range, so a row must be
        /// added to all four together or later indexes shift.
        /// </summary>
        List<double> LowLimit = new List<double>();
        List<double> HighLimit = new List<double>();
        List<int> DefaultLowDisplay = new List<int>();
        List<int> DefaultHighDisplay = new List<int>();

        public RangeLimits()
        {
            // Rows come in pairs, 0 to N then -N to N, for N = 50, 100, 200, 1, 2, 5, 10, 20, 50,
            // 100, so pair k sits at indexes 2k and 2k+1; for example index 5 gives -200 to 200.
            LowLimit.Add(0);     HighLimit.Add(50);         DefaultLowDisplay.Add(0);         DefaultHighDisplay.Add(50);
            LowLimit.Add(-50);   HighLimit.Add(50);         DefaultLowDisplay.Add(-50);       DefaultHighDisplay.Add(50);
            LowLimit.Add(0);     HighLimit.Add(100);        DefaultLowDisplay.Add(0);         DefaultHighDisplay.Add(100);
            LowLimit.Add(-100);  HighLimit.Add(100);        DefaultLowDisplay.Add(-100);      DefaultHighDisplay.Add(100);
            LowLimit.Add(0);     HighLimit.Add(200);        DefaultLowDisplay.Add(0);         DefaultHighDisplay.Add(200);
            LowLimit.Add(-200);  HighLimit.Add(200);        DefaultLowDisplay.Add(-200);      DefaultHighDisplay.Add(200);
            LowLimit.Add(0);     HighLimit.Add(1);          DefaultLowDisplay.Add(0);         DefaultHighDisplay.Add(1);
            LowLimit.Add(-1);    HighLimit.Add(1);          DefaultLowDisplay.Add(-1);        DefaultHighDisplay.Add(1);
            LowLimit.Add(0);     HighLimit.Add(2);          DefaultLowDisplay.Add(0);         DefaultHighDisplay.Add(2);
            LowLimit.Add(-2);    HighLimit.Add(2);          DefaultLowDisplay.Add(-2);        DefaultHighDisplay.Add(2);
            LowLimit.Add(0);     HighLimit.Add(5);          DefaultLowDisplay.Add(0);         DefaultHighDisplay.Add(5);
            LowLimit.Add(-5);    HighLimit.Add(5);          DefaultLowDisplay.Add(-5);        DefaultHighDisplay.Add(5);
            LowLimit.Add(0);     HighLimit.Add(10);         DefaultLowDisplay.Add(0);         DefaultHighDisplay.Add(10);
            LowLimit.Add(-10);   HighLimit.Add(10);         DefaultLowDisplay.Add(-10);       DefaultHighDisplay.Add(10);
            LowLimit.Add(0);     HighLimit.Add(20);         DefaultLowDisplay.Add(0);         DefaultHighDisplay.Add(20);
            LowLimit.Add(-20);   HighLimit.Add(20);         DefaultLowDisplay.Add(-20);       DefaultHighDisplay.Add(20);
            LowLimit.Add(0);     HighLimit.Add(50);         DefaultLowDisplay.Add(0);         DefaultHighDisplay.Add(50);
            LowLimit.Add(-50);   HighLimit.Add(50);         DefaultLowDisplay.Add(-50);       DefaultHighDisplay.Add(50);
            LowLimit.Add(0);     HighLimit.Add(100);        DefaultLowDisplay.Add(0);         DefaultHighDisplay.Add(100);
            LowLimit.Add(-100);  HighLimit.Add(100);        DefaultLowDisplay.Add(-100);      DefaultHighDisplay.Add(100);
            // The last row, index 20, has no bipolar partner: GetLowLimit(20) returns 4 and
            // GetHighLimit(20) returns 20.
            LowLimit.Add(4);     HighLimit.Add(20);         DefaultLowDisplay.Add(4);         DefaultHighDisplay.Add(20);
        }
        public double GetLowLimit(int index)
        {
            return LowLimit[index];
        }
        public double GetHighLimit(int index)
        {
            return HighLimit[index];
        }
        /// <summary>
        /// Returns the stored int widened to double, so GetHighDisplay(12) gives 10.0.
        /// </summary>
        public double GetHighDisplay(int index)
        {
            return DefaultHighDisplay[index];
        }
        public double GetLowDisplay(int index)
        {
            return DefaultLowDisplay[index];
        }
    }
}
