/*
 * Describes a hatch pattern as editable objects and turns it into the text of a .pat file.
 * GcHatchDescription holds a name, a description and a list of GcHatchLineDescription rows. The
 * attributes on their public properties drive a property grid, while the Browsable(false) members
 * carry the raw values and string forms. HatchToString joins a header line with one line per hatch
 * line, and SaveHatch writes that list to a file named after HatchName in a given folder. Both
 * classes have copy constructors that duplicate the line and length lists, so an edited copy
 * leaves its source unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows;
using Point = System.Windows.Point;

namespace ZenneRex
{
    internal class GcHatchDescription
    {
        private string _HatchName;
        private string _HatchDesc;

        [Category("Штриховка")]
        [DisplayName("Название")]
        [PropertyOrder(0)]
        public string HatchName
        {
            get { return _HatchName; }
            set
            {
                // An empty name is ignored and the old value kept; a null value throws because of
                // the Length call.
                if (value.Length > 0)
                {
                    _HatchName = value;
                }
            }
        }

        [Category("Штриховка")]
        [DisplayName("Описание")]
        [PropertyOrder(1)]
        public string HatchDesc
        {
            get { return _HatchDesc; }
            set
            {
                // The same rule as HatchName applies: empty text leaves the description unchanged.
                if (value.Length > 0)
                {
                    _HatchDesc = value;
                }
            }
        }

        [Category("Штриховка")]
        [DisplayName("Линии")]
        [Editor(typeof(ComponentListEditor), typeof(UITypeEditor))]
        [PropertyOrder(2)]
        public List<GcHatchLineDescription> Lines { get; set; }

        public GcHatchDescription()
        {
            this.HatchName = "NewHatch";
            this.HatchDesc = "Custom hatch";
            this.Lines = new List<GcHatchLineDescription>();
        }

        /// <summary>
        /// This is a deep copy. Each line goes through its own copy constructor, so editing the
        /// copy leaves the original's lines untouched.
        /// </summary>
        public GcHatchDescription(GcHatchDescription hatch)
        {
            HatchName = hatch.HatchName;
            HatchDesc = hatch.HatchDesc;
            Lines = new List<GcHatchLineDescription>();
            foreach (var line in hatch.Lines)
            {
                Lines.Add(new GcHatchLineDescription(line));
            }
        }

        public override string ToString()
        {
            // Builds the header line of a pattern; for example, name NewHatch and description
            // Custom hatch give *NewHatch,Custom hatch.
            return string.Format("*{0},{1}", HatchName, HatchDesc);
        }

        [Browsable(false)]
        public string HatchInfo => string.Format("{0}, {1}", HatchName, HatchDesc);

        [Browsable(false)]
        public List<string> HatchToString
        {
            get
            {
                var strings = new List<string> { this.ToString() };
                foreach (var line in Lines)
                {
                    strings.Add(line.ToString());
                }
                // The trailing empty string makes the written file end with a blank line after the
                // last pattern line.
                strings.Add("");
                return strings;
            }
        }


        public bool SaveHatch(string strFolder)
        {
            // Сохраняем текущую культуру...
            var currentCulture = System.Globalization.CultureInfo.CurrentCulture;
            // The invariant culture makes the F4 numbers in each line use a dot as the decimal
            // separator, so they cannot clash with the comma field separators. The finally block
            // restores the user's culture even when the write fails.
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            try
            {
                // The path is HatchName plus .pat, combined with the folder and made absolute;
                // WriteAllLines overwrites an existing file.
                var savePath = Path.Combine(strFolder, HatchName + ".pat");
                savePath = Path.GetFullPath(savePath);
                File.WriteAllLines(savePath, this.HatchToString);
            }
            catch (Exception ex)
            {
                // Any write error is printed to the command line and reported as false instead of
                // being thrown.
                GcUtilities.PrintAutocadMessage("\n" + ex.Message);
                return false;
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = currentCulture; // возвращаем
            }
            return true;
        }
    }

    internal class GcHatchLineDescription
    {
        public GcHatchLineDescription()
        {
            Angle = 0;
            StartX = 0;
            StartY = 0;
            OffsetX = 0;
            // The vertical offset starts non-zero, and the Offset setter also refuses to set it to
            // zero.
            OffsetY = 0.1;
            Lengths = new List<double>();
        }

        public GcHatchLineDescription(GcHatchLineDescription hatchLine)
        {
            Angle = hatchLine.Angle;
            StartX = hatchLine.StartX;
            StartY = hatchLine.StartY;
            OffsetX = hatchLine.OffsetX;
            OffsetY = hatchLine.OffsetY;
            Lengths = new List<double>();
            foreach (var dashLength in hatchLine.Lengths)
            {
                Lengths.Add(dashLength);
            }
        }

        [Category("Линия штриховки")]
        [DisplayName("Угол")]
        [PropertyOrder(0)]
        public double AngleDegree
        {
            // Angle is stored in radians, while the grid shows degrees; for example, entering 90
            // gives Angle = π/2 ≈ 1.5708, which reads back as 90.
            get => Angle / Math.PI * 180.0;
            set => Angle = value / 180.0 * Math.PI;
        }

        [Browsable(false)]
        public double Angle
        {
            get;
            set;
        }

        [Category("Линия штриховки")]
        [DisplayName("Начальная точка")]
        [PropertyOrder(1)]
        public Point StartPoint
        {
            get => new Point(StartX, StartY);
            set
            {
                StartX = value.X;
                StartY = value.Y;
            }
        }

        [Browsable(false)]
        public double StartX { get; set; }

        [Browsable(false)]
        public double StartY { get; set; }

        [Category("Линия штриховки")]
        [DisplayName("Смещение")]
        [PropertyOrder(2)]
        public Point Offset
        {
            get => new Point(OffsetX, OffsetY);
            set
            {
                
                OffsetX = value.X;
                // A Y value within 1e-6 of zero is dropped and the previous OffsetY kept, while X
                // is always taken.
                if (Math.Abs(value.Y) > 1e-6)
                {
                    OffsetY = value.Y;
                }
            }
        }

        [Browsable(false)]
        public double OffsetX { get; set; }

        [Browsable(false)]
        public double OffsetY { get; set; }

        [Category("Линия штриховки")]
        [DisplayName("Отрезки и промежутки")]
        [Editor(typeof(ComponentListEditor), typeof(UITypeEditor))]
        [PropertyOrder(3)]
        public List<double> Lengths { get; set; }

        public override string ToString()
        {
            // For example, angle 45°, start (0,0) and offset (0,0.1) give
            // 45.0000,0.0000,0.0000,0.0000,0.1000.
            string line = $"{this.AngleDegree:F4},{this.StartX:F4},{this.StartY:F4},{this.OffsetX:F4},{this.OffsetY:F4}";
            // Lengths are appended only when the list holds at least one value ≥ 0 and at least
            // one value < 0. For example, lengths 0.5 and -0.25 add ,0.5000,-0.2500, but 0.5
            // alone, or an empty list, leaves the line with five fields.
            if (Lengths.Any(x => x >= 0))
            {
                if (Lengths.Any(x => x < 0) && this.LengthsString.Length > 0)
                {
                    line += "," + this.LengthsString;
                }
            }
            return line;
        }

        [Browsable(false)]
        public string LengthsString
        {
            get
            {
                // Values are comma-separated with four decimals each and no leading comma; an
                // empty list gives an empty string.
                string result = "";
                foreach (var len in Lengths)
                {
                    result += (result.Length == 0 ? "" : ",") + len.ToString("F4");
                }
                return result;
            }
        }

        [Browsable(false)]
        public string AngleString => (this.Angle * 180.0 / Math.PI).ToString("F2");
    }
}
