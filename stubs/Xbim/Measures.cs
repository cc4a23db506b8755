// Small stand-in for the Xbim toolkit: IFC4 measure and text values, SI units and the unit enums.
using System.Globalization;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.Interfaces
{
    /// <summary>IFC's IfcValue select: what a single-value property holds.</summary>
    public interface IfcValue
    {
    }

    /// <summary>IFC's IfcUnit select.</summary>
    public interface IfcUnit
    {
    }
}

namespace Xbim.Ifc4.MeasureResource
{
    /// <summary>
    /// IfcLabel, IfcIdentifier, IfcPositiveLengthMeasure and IfcReal do not implement IfcValue in
    /// this stub. In IFC4, and in Xbim, each is a member of the IfcValue select.
    /// </summary>
    public readonly struct IfcLabel : IExpressValue
    {
        internal IfcLabel(string value)
        {
            Value = value;
        }

        internal string Value { get; }
        object IExpressValue.Value => Value;

        public static implicit operator IfcLabel(string value) => new IfcLabel(value);
        public static bool operator ==(IfcLabel a, IfcLabel b) => a.Value == b.Value;
        public static bool operator !=(IfcLabel a, IfcLabel b) => a.Value != b.Value;
        public override bool Equals(object obj) => obj is IfcLabel other && other.Value == Value;
        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
    }

    public readonly struct IfcText : IExpressValue, IfcValue
    {
        public IfcText(string value)
        {
            Value = value;
        }

        internal string Value { get; }
        object IExpressValue.Value => Value;

        public static implicit operator IfcText(string value) => new IfcText(value);
        public static bool operator ==(IfcText a, IfcText b) => a.Value == b.Value;
        public static bool operator !=(IfcText a, IfcText b) => a.Value != b.Value;
        public override bool Equals(object obj) => obj is IfcText other && other.Value == Value;
        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
    }

    public readonly struct IfcIdentifier : IExpressValue
    {
        internal IfcIdentifier(string value)
        {
            Value = value;
        }

        internal string Value { get; }
        object IExpressValue.Value => Value;

        public static implicit operator IfcIdentifier(string value) => new IfcIdentifier(value);
    }

    public readonly struct IfcLengthMeasure : IExpressValue, IfcValue
    {
        internal IfcLengthMeasure(double value)
        {
            Value = value;
        }

        /// <summary>
        /// Reads a number in the invariant form the IFC file holds (e.g. "220.00"), whatever the
        /// current culture.
        /// </summary>
        public IfcLengthMeasure(string value)
            : this(double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture))
        {
        }

        internal double Value { get; }
        object IExpressValue.Value => Value;
    }

    public readonly struct IfcPositiveLengthMeasure : IExpressValue
    {
        internal IfcPositiveLengthMeasure(double value)
        {
            Value = value;
        }

        internal double Value { get; }
        object IExpressValue.Value => Value;

        public static implicit operator IfcPositiveLengthMeasure(double value) => new IfcPositiveLengthMeasure(value);
        public static implicit operator double(IfcPositiveLengthMeasure value) => value.Value;
    }

    public readonly struct IfcReal : IExpressValue
    {
        internal IfcReal(double value)
        {
            Value = value;
        }

        internal double Value { get; }
        object IExpressValue.Value => Value;
    }

    /// <summary>
    /// Only four unit types are listed here, and IfcSIPrefix holds only MILLI. The IFC4
    /// enumerations have many more members.
    /// </summary>
    public enum IfcUnitEnum
    {
        LENGTHUNIT,
        AREAUNIT,
        VOLUMEUNIT,
        PLANEANGLEUNIT,
    }

    public enum IfcSIUnitName
    {
        METRE,
        SQUARE_METRE,
        CUBIC_METRE,
        RADIAN,
    }

    public enum IfcSIPrefix
    {
        MILLI,
    }

    [ExpressEntity("IFCSIUNIT", "*,UnitType,Prefix,Name")]
    public class IfcSIUnit : PersistEntity, IfcUnit
    {
        public IfcUnitEnum UnitType { get; set; }
        public IfcSIPrefix? Prefix { get; set; }
        public IfcSIUnitName Name { get; set; }

        /// <summary>Prefix and name as one word, e.g. "METRE" or "MILLIMETRE".</summary>
        public string FullName => $"{Prefix}{Name}";
    }

    [ExpressEntity("IFCUNITASSIGNMENT", "Units")]
    public class IfcUnitAssignment : PersistEntity
    {
        internal List<IfcUnit> Units { get; } = new List<IfcUnit>();

        /// <summary>The SI length unit, or null when the assignment has none.</summary>
        public IfcSIUnit LengthUnit => Units.OfType<IfcSIUnit>().FirstOrDefault(u => u.UnitType == IfcUnitEnum.LENGTHUNIT);

        /// <summary>Turns the length unit into the given SI unit, adding one if there is none.</summary>
        public void SetSiLengthUnits(IfcSIUnitName name, IfcSIPrefix? prefix)
        {
            var unit = LengthUnit;
            if (unit == null)
            {
                unit = Model.Instances.New<IfcSIUnit>(u => u.UnitType = IfcUnitEnum.LENGTHUNIT);
                Units.Add(unit);
            }
            unit.Name = name;
            unit.Prefix = prefix;
        }
    }
}
