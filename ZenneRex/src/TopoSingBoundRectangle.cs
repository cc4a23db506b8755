/*
 * Rectangular boundary given by a lower-left and an upper-right corner. It is written as "BR
 * x1,y1,x2,y2" and parsed from the same four comma-separated numbers. The corner properties carry
 * category and display-name attributes for a property grid, while Type is hidden from the grid.
 * Equality compares the exact type and both corners, and Clone copies the corners into a new
 * instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace ZenneRex
{
    [Serializable]
    public class TopoSingBoundRectangle : TopoSingBound
    {
        public TopoSingBoundRectangle()
        {
            // The default is a unit square centered on the origin.
            LeftBottom = new System.Windows.Point { X = -0.5, Y = -0.5 };
            RightUpper = new System.Windows.Point { X = 0.5, Y = 0.5 };
        }
        public override bool Equals(object obj)
        {
            // Objects of any other exact type, derived ones included, are never equal.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            TopoSingBoundRectangle other = (TopoSingBoundRectangle)obj;
            if (!LeftBottom.Equals(other.LeftBottom))
            {
                return false;
            }
            if (!RightUpper.Equals(other.RightUpper))
            {
                return false;
            }

            return true;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        [System.ComponentModel.Browsable(false)]
        public override TopoSingBoundType Type { get { return TopoSingBoundType.Rectangle; } }
        public override string Prefix { get { return (@"BR"); } }
        [System.ComponentModel.Category("Граница")]
        [System.ComponentModel.DisplayName("Левый нижний угол")]
        public System.Windows.Point LeftBottom { get; set; }
        [System.ComponentModel.Category("Граница")]
        [System.ComponentModel.DisplayName("Правый верхний угол")]
        public System.Windows.Point RightUpper { get; set; }

        public override bool LoadData(string strData)
        {
            // Exactly four parts are required, in the order left-bottom X and Y, then right-upper
            // X and Y. The corners are stored as given, with no reordering and no check that one
            // lies below and to the left of the other. A wrong count or a part that cannot be
            // parsed gives false.
            List<string> args = strData.Split(',').ToList();
            if (args.Count != 4)
            {
                return false;
            }

            try
            {
                LeftBottom = new System.Windows.Point
                {
                    X = Convert.ToDouble(args[0]),
                    Y = Convert.ToDouble(args[1])
                };

                RightUpper = new System.Windows.Point
                {
                    X = Convert.ToDouble(args[2]),
                    Y = Convert.ToDouble(args[3])
                };
            }
            catch { return false; }

            return true;
        }
        public override void Save(StreamWriter writer)
        {
            // The defaults write "BR -0.5,-0.5,0.5,0.5"; each value is rounded to at most four
            // decimals.
            writer.WriteLine(String.Format(@"{0} {1:0.0###},{2:0.0###},{3:0.0###},{4:0.0###}", Prefix, LeftBottom.X, LeftBottom.Y,
                RightUpper.X, RightUpper.Y));
        }
        public override string ToString()
        {
            return string.Format(@"ЛН: {0:0.0###}, {1:0.0###}; ПВ:{2:0.0###}, {3:0.0###}", LeftBottom.X, LeftBottom.Y, RightUpper.X, RightUpper.Y);
        }

        public override TopoSingBound Clone()
        {
            TopoSingBoundRectangle newRect = new TopoSingBoundRectangle();
            newRect.LeftBottom = new System.Windows.Point(LeftBottom.X, LeftBottom.Y);
            newRect.RightUpper = new System.Windows.Point(RightUpper.X, RightUpper.Y);

            return newRect;
        }
    }
}
