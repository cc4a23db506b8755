/*
 * Circular boundary given by a center point and a radius. It is written as text of the form "BC
 * x,y,r" and read back from its three comma-separated numbers. Equality compares the exact type,
 * the center and the radius, and Clone copies both values into a new instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace ZenneRex
{
    [Serializable]
    public class TopoSingBoundCircle : TopoSingBound
    {
        public TopoSingBoundCircle()
        {
            Center = new System.Windows.Point { X = 1.1, Y = -1.1 };
            Radius = 0.25;
        }

        public TopoSingBoundCircle(string strData)
        {

        }

        public override bool Equals(object obj)
        {
            // An object of a derived or any other type is never equal, even with matching values.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            TopoSingBoundCircle other = (TopoSingBoundCircle)obj;
            return Center.Equals(other.Center) && Radius == other.Radius;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        [System.ComponentModel.Browsable(false)]
        public override TopoSingBoundType Type { get { return TopoSingBoundType.Circle; } }
        public System.Windows.Point Center { get; set; }
        public double Radius { get; set; }
        public override string Prefix { get { return (@"BC"); } }

        public override bool LoadData(string strData)
        {
            List<string> args = strData.Split(',').ToList();
            if (args.Count != 3)
            {
                return false;
            }

            try
            {
                Center = new System.Windows.Point
                {
                    X = Convert.ToDouble(args[0]),
                    Y = Convert.ToDouble(args[1])
                };

                Radius = Convert.ToDouble(args[2]);
            }
            catch { return false; }

            return true;
        }
        public override void Save(StreamWriter writer)
        {
            // Each number keeps at least one and at most four decimals. The defaults write "BC
            // 1.1,-1.1,0.25", and a radius of 2 is written as 2.0.
            writer.WriteLine(String.Format(@"{0} {1:0.0###},{2:0.0###},{3:0.0###}", Prefix, Center.X, Center.Y, Radius));
        }
        public override string ToString()
        {
            return string.Format(@"Центр: {0:0.0###}, {1:0.0###}; R = {2:0.0###}", Center.X, Center.Y, Radius);
        }

        public override TopoSingBound Clone()
        {
            TopoSingBoundCircle clone = new TopoSingBoundCircle();
            clone.Center = new System.Windows.Point(Center.X, Center.Y);
            clone.Radius = Radius;

            return clone;
        }
    }
}
