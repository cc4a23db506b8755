/*
 * Models the drawing commands of a sign as a family of components. Each component reads its values
 * from one text argument, writes itself back as a line made of a prefix, a space and
 * comma-separated values, makes an independent copy of itself, and compares itself by value. Save
 * writes its values in the same order and count that LoadData splits on commas and converts, so
 * the two methods mirror each other, apart from the rounding of numbers to at most four decimals
 * on output. LoadData reports a wrong value count or a failed conversion by returning false rather
 * than throwing. The ComponentModel attributes control how a property grid groups, labels and
 * hides each value, and a second abstract base at the end sets the same load, save and clone
 * contract for bounds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using Point = System.Windows.Point;

namespace ZenneRex
{
    /// <summary>
    /// Common base for every sign component: each subclass returns a fixed type tag and prefix,
    /// parses its own arguments in LoadData, writes its own line in Save and returns a fresh copy
    /// from Clone. ExpandableObjectConverter lets a property grid expand a component into its
    /// editable values when it is shown as a property.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class SignComponent
    {
        /// <summary>
        /// The type tag is constant for each subclass and is hidden from the grid because it cannot
        /// be edited; ToString builds the display text from it.
        /// </summary>
        [Browsable(false)]
        public abstract TopoSingComponentType ComponentType { get; }

        /// <summary>
        /// The token Save writes before the values. It is not unique: the circle and arc components
        /// both use "A" and tell themselves apart only by how many values LoadData accepts.
        /// </summary>
        [Browsable(false)]
        public abstract string Prefix { get; }

        /// <summary>
        /// Receives only the argument text. It returns false when the value count is wrong or a
        /// conversion throws. Where a subclass assigns several properties one after another, the
        /// earlier ones keep their new values even if a later conversion fails.
        /// </summary>
        public abstract bool LoadData(string strData);

        /// <summary>
        /// Writes at most one line through WriteLine. Most subclasses write exactly one line, while
        /// the undefined component writes nothing.
        /// </summary>
        public abstract void Save(StreamWriter writer);

        public abstract SignComponent Clone();

        /// <summary>
        /// The text comes from EnumTypeConverter applied to the component's type tag, so a list or
        /// grid that shows a component shows its type rather than its class name.
        /// </summary>
        public override string ToString()
        {
            EnumTypeConverter converter = new EnumTypeConverter(typeof(TopoSingComponentType));
            return converter.ConvertToString(ComponentType);
        }
    }


    /// <summary>
    /// Placeholder component: it accepts any argument, writes nothing and has no value equality of
    /// its own, so two instances compare by reference.
    /// </summary>
    [Serializable]
    public class SignComponentUndefined : SignComponent
    {
        public override TopoSingComponentType ComponentType { get { return TopoSingComponentType.Undefined; } }

        public override string Prefix { get { return @";;;"; } }

        /// <summary>
        /// Succeeds for every input and stores nothing, so loading never fails on this component.
        /// </summary>
        public override bool LoadData(string strData)
        {
            return true;
        }

        /// <summary>
        /// Writes no line, so an undefined component leaves no trace in saved output.
        /// </summary>
        public override void Save(StreamWriter writer)
        {

        }

        public override SignComponent Clone()
        {
            return new SignComponentUndefined();
        }
    }

    /// <summary>
    /// Holds one X/Y scale pair as a Point, written with the prefix S.
    /// </summary>
    [Serializable]
    public class SignComponentScale : SignComponent
    {
        public override TopoSingComponentType ComponentType { get { return TopoSingComponentType.Scale; } }

        public SignComponentScale()
        {
            Scale = new Point();
        }

        public override string Prefix { get { return @"S"; } }

        [Category("Масштаб"), DisplayName("Масштаб"), PropertyOrder(2)]
        public Point Scale { get; set; }

        /// <summary>
        /// Needs exactly two comma-separated numbers. For example, "1.5,2" gives Scale (1.5, 2),
        /// while "1" or "1,2,3" returns false before any conversion. Both conversions run before
        /// Scale is assigned, so a failed number leaves the previous Scale untouched.
        /// </summary>
        public override bool LoadData(string strData)
        {
            List<string> args = strData.Split(',').ToList();
            if (args.Count != 2)
                return false;
            try
            {
                Scale = new Point { X = Convert.ToDouble(args[0]), Y = Convert.ToDouble(args[1]) };
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override void Save(StreamWriter writer)
        {
            // The format 0.0### keeps at least one and at most four decimals: 2 is written as 2.0
            // and 1.23456 as 1.2346. Reloading therefore gives the rounded value, not the exact
            // one.
            writer.WriteLine($"{Prefix} {Scale.X:0.0###},{Scale.Y:0.0###}");
        }

        /// <summary>
        /// The runtime types must match exactly, so an instance of a derived class never equals an
        /// instance of its base. Point.Equals compares X and Y exactly, with no tolerance.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj.GetType() != GetType())
                return false;
            SignComponentScale sc = (SignComponentScale)obj;
            if (!Scale.Equals(sc.Scale))
                return false;
            return true;
        }

        /// <summary>
        /// XOR of the coordinate hashes keeps equal components on equal hashes. Swapped pairs such
        /// as (1,2) and (2,1) produce the same hash, which is allowed because Equals still tells
        /// them apart.
        /// </summary>
        public override int GetHashCode()
        {
            return Scale.X.GetHashCode() ^ Scale.Y.GetHashCode();
        }

        /// <summary>
        /// Point is a value type, so the assignment gives the copy its own Scale value.
        /// </summary>
        public override SignComponent Clone()
        {
            SignComponentScale sc = new SignComponentScale();
            sc.Scale = Scale;
            return sc;
        }
    }

    /// <summary>
    /// Holds a single on/off flag, written with the prefix F.
    /// </summary>
    [Serializable]
    public class SignComponentFill : SignComponent
    {
        public override TopoSingComponentType ComponentType { get { return TopoSingComponentType.Fill; } }

        public SignComponentFill()
        {
            Fill = false;
        }

        public override string Prefix { get { return @"F"; } }

        [Category("Заливка"), DisplayName("Заливка"), PropertyOrder(2), TypeConverter(typeof(BooleanTypeConverter))]
        public bool Fill { get; set; }

        /// <summary>
        /// Only the exact text "1" sets Fill to true; "0", an empty string, " 1" or "true" all give
        /// false. The method never reports failure.
        /// </summary>
        public override bool LoadData(string strData)
        {
            Fill = strData == "1";
            return true;
        }

        public override void Save(StreamWriter writer)
        {
            // Writes 1 or 0, which LoadData reads back as the same flag.
            writer.WriteLine($"{Prefix} {(Fill ? "1" : "0")}");
        }

        public override bool Equals(object? obj)
        {
            if (obj.GetType() != GetType())
                return false;
            SignComponentFill sc = (SignComponentFill)obj;
            if (Fill != sc.Fill)
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            return Fill.GetHashCode();
        }

        public override SignComponent Clone()
        {
            SignComponentFill sc = new SignComponentFill();
            sc.Fill = Fill;
            return sc;
        }
    }

    /// <summary>
    /// Holds a single line-width number, written with the prefix W.
    /// </summary>
    [Serializable]
    public class SignComponentWidth : SignComponent
    {
        public override TopoSingComponentType ComponentType { get { return TopoSingComponentType.Width; } }
        public SignComponentWidth()
        {
            Width = 0;
        }

        public override string Prefix { get { return @"W"; } }

        [Category("Ширина линии"), DisplayName("Ширина линии"), PropertyOrder(2)]
        public double Width { get; set; }
        /// <summary>
        /// The whole argument must be one number. If the conversion throws, the method returns
        /// false and Width keeps its old value.
        /// </summary>
        public override bool LoadData(string strData)
        {
            try
            {
                Width = Convert.ToDouble(strData);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override void Save(StreamWriter writer)
        {
            writer.WriteLine($"{Prefix} {Width:0.0###}");
        }

        public override bool Equals(object? obj)
        {
            if (obj.GetType() != GetType())
                return false;
            SignComponentWidth sc = (SignComponentWidth)obj;
            if (Width != sc.Width)
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            return Width.GetHashCode();
        }

        public override SignComponent Clone()
        {
            SignComponentWidth sc = new SignComponentWidth();
            sc.Width = Width;
            return sc;
        }
    }

    /// <summary>
    /// Holds a colour as a TopoColor, and only its ColorIndex is loaded, saved, compared, hashed
    /// and cloned.
    /// </summary>
    [Serializable]
    public class SignComponentColor : SignComponent
    {
        public override TopoSingComponentType ComponentType { get { return TopoSingComponentType.Color; } }
        public SignComponentColor()
        {
            // Creating the TopoColor here lets LoadData and Clone set ColorIndex on it directly.
            Color = new TopoColor();
        }

        public override string Prefix { get { return @"C"; } }

        [Category("Цвет"), DisplayName("Цвет"), Description("Описание цвета значка")]
        public TopoColor Color { get; set; }

        /// <summary>
        /// Changes ColorIndex on the existing TopoColor object instead of replacing it. Text that
        /// is not an integer, such as "3.5", fails the conversion and returns false.
        /// </summary>
        public override bool LoadData(string strData)
        {
            try
            {
                Color.ColorIndex = Convert.ToInt32(strData);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override void Save(StreamWriter writer)
        {
            writer.WriteLine($"{Prefix} {Color.ColorIndex}");
        }

        /// <summary>
        /// Two colour components are equal when their indices match; nothing else in TopoColor
        /// takes part.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj.GetType() != GetType())
                return false;
            SignComponentColor sc = (SignComponentColor)obj;
            if (Color.ColorIndex != sc.Color.ColorIndex)
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            return Color.ColorIndex;
        }

        /// <summary>
        /// The copy gets its own new TopoColor with the index copied over, so changing one
        /// component's colour does not affect the other.
        /// </summary>
        public override SignComponent Clone()
        {
            SignComponentColor sc = new SignComponentColor();
            sc.Color.ColorIndex = Color.ColorIndex;
            return sc;
        }
    }

    /// <summary>
    /// Holds a single point, written with the prefix M, and parses it by the same two-number rule
    /// as the scale component.
    /// </summary>
    [Serializable]
    public class SignComponentMove : SignComponent
    {
        public override TopoSingComponentType ComponentType { get { return TopoSingComponentType.Move; } }
        public SignComponentMove()
        {
            Point = new Point();
        }

        public override string Prefix { get { return @"M"; } }

        [Category("Точка"), DisplayName("Точка")]
        public Point Point { get; set; }

        /// <summary>
        /// Exactly two numbers are required, and Point is assigned only after both convert, so a
        /// failure leaves it unchanged.
        /// </summary>
        public override bool LoadData(string strData)
        {
            List<string> args = strData.Split(',').ToList();
            if (args.Count != 2)
                return false;
            try
            {
                Point = new Point { X = Convert.ToDouble(args[0]), Y = Convert.ToDouble(args[1]) };
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override void Save(StreamWriter writer)
        {
            writer.WriteLine($"{Prefix} {Point.X:0.0###},{Point.Y:0.0###}");
        }

        public override bool Equals(object? obj)
        {
            if (obj.GetType() != GetType())
                return false;
            SignComponentMove sc = (SignComponentMove)obj;
            if (!Point.Equals(sc.Point))
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            return Point.X.GetHashCode() ^ Point.Y.GetHashCode();
        }

        public override SignComponent Clone()
        {
            SignComponentMove sc = new SignComponentMove();
            sc.Point = new Point(Point.X, Point.Y);
            return sc;
        }
    }

    /// <summary>
    /// Holds a segment with both endpoints, written with the prefix L.
    /// </summary>
    [Serializable]
    public class SignComponentLine : SignComponent
    {
        public override TopoSingComponentType ComponentType { get { return TopoSingComponentType.Line; } }
        public SignComponentLine()
        {
            Start = new Point();
            End = new Point();
        }

        public override string Prefix { get { return @"L"; } }

        [Category("Отрезок"), DisplayName("Начало")]
        public Point Start { get; set; }

        [Category("Отрезок"), DisplayName("Конец")]
        public Point End { get; set; }
        /// <summary>
        /// Expects four numbers in the order start X, start Y, end X, end Y. If the third or fourth
        /// fails to convert, Start has already been replaced while End keeps its old value.
        /// </summary>
        public override bool LoadData(string strData)
        {
            List<string> args = strData.Split(',').ToList();
            if (args.Count != 4)
                return false;
            try
            {
                Start = new Point { X = Convert.ToDouble(args[0]), Y = Convert.ToDouble(args[1]) };
                End = new Point { X = Convert.ToDouble(args[2]), Y = Convert.ToDouble(args[3]) };
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override bool Equals(object? obj)
        {
            if (obj.GetType() != GetType())
                return false;
            SignComponentLine sc = (SignComponentLine)obj;
            if (!Start.Equals(sc.Start))
                return false;
            if (!End.Equals(sc.End))
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            return Start.X.GetHashCode() ^ Start.Y.GetHashCode() ^
                   End.X.GetHashCode() ^ End.Y.GetHashCode();
        }

        public override void Save(StreamWriter writer)
        {
            // Writes the four values in the same order LoadData reads them.
            writer.WriteLine($"{Prefix} {Start.X:0.0###},{Start.Y:0.0###},{End.X:0.0###},{End.Y:0.0###}");
        }

        public override SignComponent Clone()
        {
            SignComponentLine sc = new SignComponentLine();
            sc.Start = new Point(Start.X, Start.Y);
            sc.End = new Point(End.X, End.Y);
            return sc;
        }
    }

    /// <summary>
    /// Holds only an end point and uses the prefix _L. Otherwise it parses, writes, compares and
    /// copies like the single-point components.
    /// </summary>
    [Serializable]
    public class SignComponentLineTo : SignComponent
    {
        public override TopoSingComponentType ComponentType { get { return TopoSingComponentType.LineTo; } }
        public SignComponentLineTo()
        {
            End = new Point();
        }

        public override string Prefix { get { return @"_L"; } }

        [Category("Отрезок"), DisplayName("Конец")]
        public Point End { get; set; }
        public override bool LoadData(string strData)
        {
            List<string> args = strData.Split(',').ToList();
            if (args.Count != 2)
                return false;
            try
            {
                End = new Point { X = Convert.ToDouble(args[0]), Y = Convert.ToDouble(args[1]) };
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override void Save(StreamWriter writer)
        {
            writer.WriteLine($"{Prefix} {End.X:0.0###},{End.Y:0.0###}");
        }

        public override bool Equals(object? obj)
        {
            if (obj.GetType() != GetType())
                return false;
            SignComponentLineTo sc = (SignComponentLineTo)obj;
            if (!End.Equals(sc.End))
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            return End.X.GetHashCode() ^ End.Y.GetHashCode();
        }

        public override SignComponent Clone()
        {
            SignComponentLineTo sc = new SignComponentLineTo();
            sc.End = new Point(End.X, End.Y);
            return sc;
        }
    }

    /// <summary>
    /// Holds a list of vertices, written with the prefix P.
    /// </summary>
    [Serializable]
    public class SignComponentPolygon : SignComponent
    {
        public override TopoSingComponentType ComponentType { get { return TopoSingComponentType.Polygon; } }
        public SignComponentPolygon()
        {
            Points = new List<Point>();
        }

        public override string Prefix { get { return @"P"; } }

        [Category("Полигон"), DisplayName("Точки")]

        public List<Point> Points { get; set; }


        /// <summary>
        /// Needs an even count of at least six values, that is, three or more points. For example,
        /// "0,0,1,0,1,1" adds three points, while five values or four values return false. Points
        /// are appended to the existing list: a new instance starts empty, but a second call adds
        /// to the first, and a failure part-way keeps the points added before it.
        /// </summary>
        public override bool LoadData(string strData)
        {
            List<string> args = strData.Split(',').ToList();
            if (args.Count % 2 != 0 || args.Count < 6)
                return false;
            try
            {
                for (int i = 0; i < args.Count; i += 2)
                {
                    Points.Add(new Point { X = Convert.ToDouble(args[i]), Y = Convert.ToDouble(args[i + 1]) });
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each point is followed by a comma, and the last character is then removed. Two points
        /// give "P 0.0,0.0,1.0,0.0". With an empty list the removed character is the space after
        /// the prefix, giving just "P".
        /// </summary>
        public override void Save(StreamWriter writer)
        {
            string strLine = $"{Prefix} ";
            foreach (var pt in Points)
            {
                strLine += $"{pt.X:0.0###},{pt.Y:0.0###},";
            }
            strLine = strLine.Remove(strLine.Length - 1, 1);
            writer.WriteLine(strLine);
        }

        /// <summary>
        /// Compares counts first and then points pairwise by position, so the same vertices in a
        /// different order are not equal.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj.GetType() != GetType())
                return false;
            SignComponentPolygon sc = (SignComponentPolygon)obj;
            if (Points.Count != sc.Points.Count)
                return false;
            for (int i = 0; i < Points.Count; i++)
                if (!Points[i].Equals(sc.Points[i]))
                    return false;
            return true;
        }

        /// <summary>
        /// The XOR fold ignores order, and two identical points cancel out: a list with (1,2) twice
        /// hashes the same as an empty list. Equal lists still hash equally.
        /// </summary>
        public override int GetHashCode()
        {
            return Points.Aggregate(0, (hash, pt) => hash ^ pt.X.GetHashCode() ^ pt.Y.GetHashCode());
        }

        /// <summary>
        /// Copies each point into the new instance's own list, so the copy and the original never
        /// share a list.
        /// </summary>
        public override SignComponent Clone()
        {
            SignComponentPolygon sc = new SignComponentPolygon();
            foreach (var pt in Points)
            {
                sc.Points.Add(new Point(pt.X, pt.Y));
            }

            return sc;
        }
    }

    /// <summary>
    /// Holds a list of points like the polygon component, but uses the prefix _P and accepts as few
    /// as two points.
    /// </summary>
    [Serializable]
    public class SignComponentPolygonTo : SignComponent
    {
        public override TopoSingComponentType ComponentType { get { return TopoSingComponentType.PolygonTo; } }
        public SignComponentPolygonTo()
        {
            Points = new List<Point>();
        }

        public override string Prefix { get { return @"_P"; } }

        [Category("Полигон"), DisplayName("Точки")]

        public List<Point> Points { get; set; }


        /// <summary>
        /// Needs an even count of at least four values, that is, two points. It appends to the
        /// existing list in the same way as the polygon component.
        /// </summary>
        public override bool LoadData(string strData)
        {
            List<string> args = strData.Split(',').ToList();
            if (args.Count % 2 != 0 || args.Count < 4)
                return false;
            try
            {
                for (int i = 0; i < args.Count; i += 2)
                {
                    Points.Add(new Point(Convert.ToDouble(args[i]), Convert.ToDouble(args[i + 1])));
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the same trailing-comma removal as the polygon component, so an empty list also
        /// yields the bare prefix.
        /// </summary>
        public override void Save(StreamWriter writer)
        {
            string strLine = $"{Prefix} ";
            foreach (var pt in Points)
            {
                strLine += $"{pt.X:0.0###},{pt.Y:0.0###},";
            }
            strLine = strLine.Remove(strLine.Length - 1, 1);
            writer.WriteLine(strLine);
        }

        public override bool Equals(object? obj)
        {
            if (obj.GetType() != GetType())
                return false;
            SignComponentPolygonTo sc = (SignComponentPolygonTo)obj;
            if (Points.Count != sc.Points.Count)
                return false;
            for (int i = 0; i < Points.Count; i++)
                if (!Points[i].Equals(sc.Points[i]))
                    return false;
            return true;
        }

        public override int GetHashCode()
        {
            return Points.Aggregate(0, (hash, pt) => hash ^ pt.X.GetHashCode() ^ pt.Y.GetHashCode());
        }

        public override SignComponent Clone()
        {
            SignComponentPolygonTo sc = new SignComponentPolygonTo();
            foreach (var pt in Points)
            {
                sc.Points.Add(new Point(pt.X, pt.Y));
            }

            return sc;
        }
    }

    /// <summary>
    /// Holds a centre and a radius, written with the prefix A. Both properties are virtual so the
    /// arc subclass can redeclare them with its own grid category.
    /// </summary>
    [Serializable]
    public class SignComponentCircle : SignComponent
    {
        public override TopoSingComponentType ComponentType { get { return TopoSingComponentType.Circle; } }
        public SignComponentCircle()
        {
            Center = new Point();
            Radius = 0;
        }

        public override string Prefix { get { return "A"; } }

        [Category("Окружность"), DisplayName("Центр"), PropertyOrder(0), TypeConverter(typeof(Point))]
        public virtual Point Center { get; set; }

        [Category("Окружность"), DisplayName("Радиус"), PropertyOrder(1)]
        public virtual double Radius { get; set; }
        /// <summary>
        /// Expects three values: centre X, centre Y, radius. Center is assigned before the radius
        /// is converted, so a bad radius leaves the new centre in place and returns false.
        /// </summary>
        public override bool LoadData(string strData)
        {
            List<string> args = strData.Split(',').ToList();
            if (args.Count != 3)
                return false;
            try
            {
                Center = new Point { X = Convert.ToDouble(args[0]), Y = Convert.ToDouble(args[1]) };
                Radius = Convert.ToDouble(args[2]);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override void Save(StreamWriter writer)
        {
            writer.WriteLine(string.Format("{0} {1:0.0###},{2:0.0###},{3:0.0###}", Prefix, Center.X, Center.Y, Radius));
        }

        /// <summary>
        /// Because the types must match exactly, a circle never equals an arc, even when the centre
        /// and radius agree.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj.GetType() != GetType())
                return false;
            SignComponentCircle sc = (SignComponentCircle)obj;
            if (!Center.Equals(sc.Center))
                return false;
            if (Radius != sc.Radius)
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            return Center.X.GetHashCode() ^ Center.Y.GetHashCode() ^ Radius.GetHashCode();
        }

        public override SignComponent Clone()
        {
            SignComponentCircle sc = new SignComponentCircle();
            sc.Center = new Point(Center.X, Center.Y);
            sc.Radius = Radius;
            return sc;
        }
    }

    /// <summary>
    /// Extends the circle with start and end angles but keeps the prefix A, so arc and circle lines
    /// differ only in carrying five values instead of three. The overrides exist to attach the
    /// arc's grid category; reading Center through a circle-typed reference reaches the same
    /// storage.
    /// </summary>
    [Serializable]
    public class SignComponentArc : SignComponentCircle
    {
        public override TopoSingComponentType ComponentType { get { return TopoSingComponentType.Arc; } }
        /// <summary>
        /// The base constructor has already set Center and Radius. Repeating them here is harmless,
        /// and the angles start at 0.
        /// </summary>
        public SignComponentArc()
        {
            Center = new Point();
            Radius = 0;
            StartAngle = 0;
            EndAngle = 0;
        }

        public override string Prefix { get { return "A"; } }

        [Category("Дуга"), DisplayName("Центр"), PropertyOrder(0), TypeConverter(typeof(Point))]
        public override Point Center { get; set; }

        [Category("Дуга"), DisplayName("Радиус"), PropertyOrder(1)]
        public override double Radius { get; set; }

        [Category("Дуга"), DisplayName("Начальный угол"), PropertyOrder(2)]
        public double StartAngle { get; set; }

        [Category("Дуга"), DisplayName("Конечный угол"), PropertyOrder(3)]
        public double EndAngle { get; set; }

        /// <summary>
        /// All five values must be present and convert, in the order centre X, centre Y, radius,
        /// start angle, end angle. Values assigned before a failing conversion stay changed.
        /// </summary>
        public override bool LoadData(string strData)
        {
            List<string> args = strData.Split(',').ToList();
            if (args.Count != 5)
                return false;
            try
            {
                Center = new Point { X = Convert.ToDouble(args[0]), Y = Convert.ToDouble(args[1]) };
                Radius = Convert.ToDouble(args[2]);
                StartAngle = Convert.ToDouble(args[3]);
                EndAngle = Convert.ToDouble(args[4]);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override void Save(StreamWriter writer)
        {
            // Writes the five values in the order LoadData reads them, each with one to four
            // decimals.
            writer.WriteLine(string.Format("{0} {1:0.0###},{2:0.0###},{3:0.0###},{4:0.0###},{5:0.0###}",
                Prefix, Center.X, Center.Y, Radius, StartAngle, EndAngle));
        }

        public override bool Equals(object? obj)
        {
            if (obj.GetType() != GetType())
                return false;
            SignComponentArc sc = (SignComponentArc)obj;
            if (!Center.Equals(sc.Center))
                return false;
            if (Radius != sc.Radius)
                return false;
            if (StartAngle != sc.StartAngle)
                return false;
            if (EndAngle != sc.EndAngle)
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            return Center.X.GetHashCode() ^ Center.Y.GetHashCode() ^ Radius.GetHashCode() ^
                   StartAngle.GetHashCode() ^ EndAngle.GetHashCode();
        }

        /// <summary>
        /// Returns an arc rather than a circle, so cloning through a base reference keeps the
        /// derived type and its angles.
        /// </summary>
        public override SignComponent Clone()
        {
            SignComponentArc sc = new SignComponentArc();
            sc.Center = new Point(Center.X, Center.Y);
            sc.Radius = Radius;
            sc.StartAngle = StartAngle;
            sc.EndAngle = EndAngle;
            return sc;
        }
    }

    /// <summary>
    /// Holds only a radius and uses the prefix _A.
    /// </summary>
    [Serializable]
    public class SignComponentCircleTo : SignComponent
    {
        public override TopoSingComponentType ComponentType { get { return TopoSingComponentType.CircleTo; } }
        public SignComponentCircleTo()
        {
            Radius = 0;
        }

        public override string Prefix { get { return "_A"; } }

        [Category("Окружность"), DisplayName("Радиус")]
        public double Radius { get; set; }
        /// <summary>
        /// The whole argument is one number. A failed conversion returns false and keeps the old
        /// radius.
        /// </summary>
        public override bool LoadData(string strData)
        {
            try
            {
                Radius = Convert.ToDouble(strData);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override void Save(StreamWriter writer)
        {
            writer.WriteLine($"{Prefix} {Radius:0.0###}");
        }

        public override bool Equals(object? obj)
        {
            if (obj.GetType() != GetType())
                return false;
            SignComponentCircleTo sc = (SignComponentCircleTo)obj;
            if (Radius != sc.Radius)
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            return Radius.GetHashCode();
        }

        public override SignComponent Clone()
        {
            SignComponentCircleTo sc = new SignComponentCircleTo();
            sc.Radius = Radius;
            return sc;
        }
    }

    /// <summary>
    /// Holds a text style made of a font name and three numbers (height, width, angle), written
    /// with the prefix DEF_STYLE.
    /// </summary>
    [Serializable]
    public class SignComponentStyle : SignComponent
    {
        public override TopoSingComponentType ComponentType { get { return TopoSingComponentType.Style; } }
        public SignComponentStyle()
        {
            Font = "";
            Height = 0;
            Width = 0;
            Angle = 0;
        }

        public override string Prefix { get { return "DEF_STYLE"; } }

        [Category("Стиль текста"), DisplayName("Шрифт")]
        public string Font { get; set; }

        [Category("Стиль текста"), DisplayName("Высота")]
        public double Height { get; set; }

        [Category("Стиль текста"), DisplayName("Ширина")]
        public double Width { get; set; }

        [Category("Стиль текста"), DisplayName("Угол наклона")]
        public double Angle { get; set; }
        /// <summary>
        /// Splits on commas and trims spaces around each piece, then strips double quotes from both
        /// ends of the font name. For example, "\"Sans\", 2.5, 2, 0" gives Font Sans, Height 2.5,
        /// Width 2 and Angle 0. Exactly four pieces are required.
        /// </summary>
        public override bool LoadData(string strData)
        {
            List<string> args = strData.Split(',').Select(x => x.Trim(' ')).ToList();
            if (args.Count != 4)
                return false;
            try
            {
                Font = args[0].Trim('"');
                Height = Convert.ToDouble(args[1]);
                Width = Convert.ToDouble(args[2]);
                Angle = Convert.ToDouble(args[3]);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override void Save(StreamWriter writer)
        {
            // In the verbatim format string a doubled quote is a single quote, so the font is
            // written inside double quotes for LoadData to strip again.
            writer.WriteLine(string.Format(@"{0} ""{1}"",{2:0.0###},{3:0.0###},{4:0.0###}",
                Prefix, Font, Height, Width, Angle));
        }

        public override bool Equals(object? obj)
        {
            if (obj.GetType() != GetType())
                return false;
            SignComponentStyle sc = (SignComponentStyle)obj;
            if (Font != sc.Font)
                return false;
            if (Height != sc.Height)
                return false;
            if (Width != sc.Width)
                return false;
            if (Angle != sc.Angle)
                return false;
            return true;
        }

        /// <summary>
        /// Hashes only the font. This is consistent with Equals, because styles that compare equal
        /// always have equal fonts.
        /// </summary>
        public override int GetHashCode()
        {
            return Font.GetHashCode();
        }

        public override SignComponent Clone()
        {
            SignComponentStyle sc = new SignComponentStyle();
            sc.Font = Font;
            sc.Height = Height;
            sc.Width = Width;
            sc.Angle = Angle;
            return sc;
        }
    }

    /// <summary>
    /// Holds a text offset, the text itself and an integer alignment code, written with the prefix
    /// T.
    /// </summary>
    [Serializable]
    public class SignComponentText : SignComponent
    {
        public override TopoSingComponentType ComponentType { get { return TopoSingComponentType.Text; } }
        public SignComponentText()
        {
            Offset = new Point();
            Text = "";
            Alignment = 0;
        }

        public override string Prefix { get { return "T"; } }

        [Category("Текст"), DisplayName("Смещение")]
        public Point Offset { get; set; }

        [Category("Текст"), DisplayName("Текст")]
        public string Text { get; set; }

        [Category("Текст"), DisplayName("Выравнивание")]
        public int Alignment { get; set; }

        /// <summary>
        /// After splitting on commas and trimming spaces, exactly four pieces are required: offset
        /// X, offset Y, the text with its surrounding quotes stripped, and an integer alignment. A
        /// non-integer alignment such as "1.5" returns false.
        /// </summary>
        public override bool LoadData(string strData)
        {
            List<string> args = strData.Split(',').Select(x => x.Trim(' ')).ToList();
            if (args.Count != 4)
                return false;
            try
            {
                Offset = new Point { X = Convert.ToDouble(args[0]), Y = Convert.ToDouble(args[1]) };
                Text = args[2].Trim('"');
                Alignment = Convert.ToInt32(args[3]);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override void Save(StreamWriter writer)
        {
            // Writes the offset, then the text in double quotes, then the alignment as a plain
            // integer.
            writer.WriteLine(string.Format(@"{0} {1:0.0###},{2:0.0###},""{3}"",{4}",
                Prefix, Offset.X, Offset.Y, Text, Alignment));
        }

        public override bool Equals(object? obj)
        {
            if (obj.GetType() != GetType())
                return false;
            SignComponentText sc = (SignComponentText)obj;
            if (!Offset.Equals(sc.Offset))
                return false;
            if (Text != sc.Text)
                return false;
            if (Alignment != sc.Alignment)
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            // The null fallback keeps hashing working if Text has been set to null through its
            // public setter.
            return Offset.X.GetHashCode() ^ Offset.Y.GetHashCode() ^ (Text ?? "").GetHashCode() ^ Alignment;
        }

        public override SignComponent Clone()
        {
            // Offset is rebuilt as a new Point and the string reference is shared; strings are
            // immutable, so the copy still cannot change the original's text.
            SignComponentText sc = new SignComponentText();
            sc.Text = Text;
            sc.Alignment = Alignment;
            sc.Offset = new Point(Offset.X, Offset.Y);
            return sc;
        }
    }

    /// <summary>
    /// Holds one flag, RotateText, written with the prefix Textdir.
    /// </summary>
    [Serializable]
    public class SignComponentTextDir : SignComponent
    {
        public override TopoSingComponentType ComponentType { get { return TopoSingComponentType.TextDir; } }
        public SignComponentTextDir()
        {
            RotateText = false;
        }

        public override string Prefix { get { return "Textdir"; } }

        [Category("Направление"), DisplayName("Переворачивать текст"), TypeConverter(typeof(BooleanTypeConverter))]
        public bool RotateText { get; set; }

        /// <summary>
        /// Follows the same rule as the fill component: only the exact text "1" means true, and the
        /// method never fails.
        /// </summary>
        public override bool LoadData(string strData)
        {
            RotateText = strData == "1";
            return true;
        }

        public override void Save(StreamWriter writer)
        {
            writer.WriteLine($"{Prefix} {(RotateText ? "1" : "0")}");
        }

        public override bool Equals(object? obj)
        {
            if (obj.GetType() != GetType())
                return false;
            SignComponentTextDir sc = (SignComponentTextDir)obj;
            if (RotateText != sc.RotateText)
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            // Matches Equals, which depends on this flag alone, by hashing it as 1 or 0.
            return RotateText ? 1 : 0;
        }

        public override SignComponent Clone()
        {
            SignComponentTextDir sc = new SignComponentTextDir();
            sc.RotateText = RotateText;
            return sc;
        }
    }

    /// <summary>
    /// Abstract base for sign bounds with the same load, save and clone contract as SignComponent,
    /// plus a bound type in place of a component type.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class TopoSingBound
    {
        [Browsable(false)]
        public abstract string Prefix { get; }

        public abstract bool LoadData(string strData);

        public abstract void Save(StreamWriter writer);

        public abstract TopoSingBound Clone();

        /// <summary>
        /// The auto-property has no setter or initializer here, so it returns the default value of
        /// TopoSingBoundType unless a subclass overrides it.
        /// </summary>
        [Browsable(false)]
        public virtual TopoSingBoundType Type { get; }
    }
}
