/*
 * Models one component of a parallel line in a rule: a segment or gap, an "xline" segment, or a
 * placed sign. OffsetComponent wraps a polymorphic OffsetComponentBase. Its ComponentType setter
 * picks the concrete subclass. The wrapper is exposed both to a property grid and to
 * XmlSerializer, whose element name selects the subclass on load. Each subclass writes its own
 * single text line through SaveData, and OffsetComponentSign also parses its optional key=value
 * parameters in LoadData. Sign names are resolved against TopoRulesManager.CurrentSignsList, so
 * that list must be reachable whenever SignName is assigned.
 */
using System;
using System.Collections.Generic;
using ComponentModel = System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using ConverterType = ZenneRex.EnumTypeConverter;
using System.Globalization;
namespace ZenneRex
{
    [Serializable]
    [ComponentModel.TypeConverter(typeof(ComponentModel.ExpandableObjectConverter))]
    [ComponentModel.DisplayName("компонентов линии")]
    public class OffsetComponent
    {
        public OffsetComponent()
        {
            // Going through the ComponentType setter creates a fresh OffsetComponentLine, so a new
            // wrapper starts as a segment of length 1.
            ComponentType = OffsetComponentType.Line;
        }

        public OffsetComponent(OffsetComponent source)
        {
            // Reading source.ComponentType goes through source.Component, so the source must hold
            // a component. Assigning the type here only builds a blank component, which the next
            // line replaces.
            ComponentType = source.ComponentType;
            // The clone gives this wrapper its own component, so later edits to either copy do not
            // reach the other through Component.
            Component = source.Component.Clone();
        }

        /// <summary>
        /// The three XmlElement attributes make XmlSerializer write the component under "Line",
        /// "XLine" or "Sign" according to its runtime type, and rebuild the matching subclass when
        /// reading.
        /// </summary>
        [XmlElement(typeof(OffsetComponentLine), ElementName = "Line")]
        [XmlElement(typeof(OffsetComponentXLine), ElementName = "XLine")]
        [XmlElement(typeof(OffsetComponentSign), ElementName = "Sign")]
        [ComponentModel.Category("Описание компонента линии")]
        [ComponentModel.DisplayName("Компонент")]
        [ComponentModel.Description("Компонент линии")]
        [PropertyOrder(0)]
        public OffsetComponentBase Component { get; set; }

        /// <summary>
        /// The type is excluded from XML because it is derived from Component and would otherwise
        /// duplicate the element name.
        /// </summary>
        [XmlIgnore]
        [ComponentModel.Category("Описание компонента линии")]
        [ComponentModel.DisplayName("Тип")]
        [ComponentModel.Description("Тип компонента линии")]
        [ComponentModel.TypeConverter(typeof(ConverterType))]
        [PropertyOrder(1)]
        public OffsetComponentType ComponentType
        {
            get
            {
                // The type is read from the component itself, so a null Component makes this
                // getter throw.
                return Component.OffsetComponentType;
            }
            set
            {
                // Every assignment, even of the type already held, replaces Component with a new
                // default instance and discards its settings. Callers that build a component must
                // therefore set the type before assigning Component.
                switch (value)
                {
                    case OffsetComponentType.Line:
                        Component = new OffsetComponentLine();
                        break;
                    case OffsetComponentType.XLine:
                        Component = new OffsetComponentXLine();
                        break;
                    case OffsetComponentType.Sign:
                        Component = new OffsetComponentSign();
                        break;
                    default:
                        // Any other enum value leaves the current Component untouched.
                        break;
                }
            }
        }

        public override string ToString()
        {
            return Component.ToString();
        }
    }

    /// <summary>
    /// Abstract base for the concrete components. The wrapper keeps it typed only through this
    /// class and relies on it for the type tag, text saving and copying.
    /// </summary>
    [Serializable]
    [ComponentModel.TypeConverter(typeof(ComponentModel.ExpandableObjectConverter))]
    public abstract class OffsetComponentBase
    {
        [ComponentModel.Browsable(false)]
        public abstract OffsetComponentType OffsetComponentType { get; }
        /// <summary>
        /// Each implementation writes exactly one line of the text rule format.
        /// </summary>
        public abstract void SaveData(StreamWriter writer);
        public abstract OffsetComponentBase Clone();
    }

    [Serializable]
    public class OffsetComponentLine : OffsetComponentBase
    {
        /// <summary>
        /// The field is protected so that OffsetComponentXLine.SaveData can format the stored
        /// length directly.
        /// </summary>
        protected double _Length;

        public OffsetComponentLine()
        {
            // LineType is set before Length because the Length setter may change LineType, and the
            // reverse order could let this line overwrite that change.
            LineType = LineComponentType.Line;
            Length = 1;
        }
        public override OffsetComponentType OffsetComponentType { get { return OffsetComponentType.Line; } }

        [XmlAttribute(AttributeName = "LineType")]
        [ComponentModel.Category("Отрезки и промежутки")]
        [ComponentModel.DisplayName("Тип")]
        [ComponentModel.Description("Указывает, отрезок это или промежуток")]
        [ComponentModel.TypeConverter(typeof(ConverterType))]
        [PropertyOrder(0)]
        public LineComponentType LineType { get; set; }

        [XmlAttribute(AttributeName = "Length")]
        [ComponentModel.Category("Отрезки и промежутки")]
        [ComponentModel.DisplayName("Длина")]
        [ComponentModel.Description("Длина отрезка или промежутка")]
        [PropertyOrder(0)]
        public double Length
        {
            get
            {
                return _Length;
            }
            set
            {
                // A negative length encodes a gap. For example, Length = -2.5 sets LineType to
                // Space and stores 2.5. A non-negative value never switches LineType back to Line.
                if (value < 0)
                {
                    LineType = LineComponentType.Space;
                }
                _Length = Math.Abs(value);
            }
        }

        public override string ToString()
        {
            // The enum converter supplies the display text of LineType, giving strings such as
            // "<type text>, 1".
            var converter = new ConverterType(typeof(LineComponentType));
            return string.Format("{0}, {1}", converter.ConvertToString(LineType), Length);
        }

        public override void SaveData(StreamWriter writer)
        {
            // The gap type is re-encoded as a leading minus, the inverse of the Length setter: a
            // Space of 2.5 is written as "line = -2.5". The number uses the current culture's
            // formatting.
            writer.WriteLine(string.Format("line = {0}{1}", LineType == LineComponentType.Space ? "-" : "", _Length));
        }

        public override OffsetComponentBase Clone()
        {
            // LineType is copied before Length; because Length is never negative it cannot flip
            // the copied type.
            var newCmp = new OffsetComponentLine();
            newCmp.LineType = LineType;
            newCmp.Length = Length;
            return newCmp;
        }
    }

    [Serializable]
    public class OffsetComponentXLine : OffsetComponentLine
    {
        /// <summary>
        /// Reuses every property of the segment class and differs only in its type tag, its "xline"
        /// keyword and its clone type.
        /// </summary>
        public override OffsetComponentType OffsetComponentType { get { return OffsetComponentType.XLine; } }
        public override void SaveData(StreamWriter writer)
        {
            writer.WriteLine(string.Format("xline = {0}{1}", LineType == LineComponentType.Space ? "-" : "", _Length));
        }

        public override OffsetComponentBase Clone()
        {
            // This override is needed because the inherited Clone would return a plain
            // OffsetComponentLine and change the component's kind.
            var newCmp = new OffsetComponentXLine();
            newCmp.LineType = LineType;
            newCmp.Length = Length;
            return newCmp;
        }
    }

    [Serializable]
    public class OffsetComponentSign : OffsetComponentBase
    {
        public OffsetComponentSign()
        {
            // The chained assignment runs the SignName setter with an empty name, which already
            // queries TopoRulesManager.CurrentSignsList. SignNameForXML receives the empty string
            // itself, not the getter's placeholder.
            SignNameForXML = SignName = "";
            X = Y = Rotation = Scale = 0;
            WithGripPoint = false;
        }

        public override OffsetComponentType OffsetComponentType { get { return OffsetComponentType.Sign; } }

        /// <summary>
        /// Only the name is persisted, as the element's text; the Sign object is ignored by
        /// XmlSerializer, and nothing in this class sets Sign from SignNameForXML.
        /// </summary>
        [ComponentModel.Browsable(false)]
        [XmlText]
        public string SignNameForXML { get; set; }

        [XmlIgnore]
        [ComponentModel.Category("Значок")]
        [ComponentModel.DisplayName(" Редактировать")]
        [ComponentModel.Description("Редактировать выбранный значок")]
        [PropertyOrder(0)]
        public TopoSign Sign { get; set; }


        [XmlIgnore]
        [ComponentModel.Category("Значок")]
        [ComponentModel.DisplayName(" Название")]
        [ComponentModel.Description("Выбрать значок из списка существующих")]
        [ComponentModel.TypeConverter(typeof(ComboSignListConverter))]
        [PropertyOrder(1)]
        public string SignName
        {
            get
            {
                // The placeholder "НЕ ЗАДАН!" is returned when no sign is bound.
                return Sign == null ? "НЕ ЗАДАН!" : Sign.ToString();
            }
            set
            {
                // The list entry's name is trimmed and upper-cased, but the given value is only
                // upper-cased. So "Tree" matches a list name " TREE ", while " Tree" does not. A
                // null value throws.
                var matches = TopoRulesManager.CurrentSignsList.Where(x => x.Name.Trim().ToUpper() == value.ToUpper());
                // When there is no match, Sign is cleared but SignNameForXML keeps its previous
                // text.
                if (matches.Count() <= 0)
                {
                    Sign = null;
                    return;
                }
                // If several list entries share the name, the first one in list order is bound.
                Sign = matches.First();
                SignNameForXML = Sign.Name;
            }
        }

        [XmlAttribute(AttributeName = "Scale")]
        [ComponentModel.Category("Размещение значка")]
        [ComponentModel.DisplayName("Масштаб")]
        [ComponentModel.Description("Масштаб")]
        [PropertyOrder(0)]
        public double Scale { get; set; }

        [XmlAttribute(AttributeName = "Rotation")]
        [ComponentModel.Category("Размещение значка")]
        [ComponentModel.DisplayName("Начальный угол")]
        [ComponentModel.Description("Начальный угол поворота")]
        [PropertyOrder(1)]
        public double Rotation { get; set; }

        [XmlAttribute(AttributeName = "X")]
        [ComponentModel.Category("Размещение значка")]
        [ComponentModel.DisplayName("Смещение по X")]
        [ComponentModel.Description("Смещение по X")]
        [PropertyOrder(2)]
        public double X { get; set; }

        [XmlAttribute(AttributeName = "Y")]
        [ComponentModel.Category("Размещение значка")]
        [ComponentModel.DisplayName("Смещение по Y")]
        [ComponentModel.Description("Смещение по Y")]
        [PropertyOrder(3)]
        public double Y { get; set; }

        [XmlAttribute(AttributeName = "Grip")]
        [ComponentModel.Category("Размещение значка")]
        [ComponentModel.DisplayName("Наличие ручки")]
        [ComponentModel.Description("Наличие ручки для перетаскивания на значке")]
        [PropertyOrder(4)]
        [ComponentModel.TypeConverter(typeof(BooleanTypeConverter))]
        public bool WithGripPoint { get; set; }


        public override void SaveData(StreamWriter writer)
        {
            // Reads Sign.Name, so the sign must be bound. TopoRuleOffsetDescription.SaveData skips
            // unbound signs before calling this.
            var strSign = string.Format("sign = {0}", Sign.Name);
            // Zero values are omitted, Scale is written as its absolute value, and the invariant
            // culture forces a decimal point. For example, Scale 0.5, Rotation 0, X -1, Y 0 with a
            // grip gives "sign = Name, s=0.5, x=-1, g=1".
            if (Math.Abs(Scale) > 0)
                strSign += string.Format(CultureInfo.InvariantCulture, ", s={0}", Math.Abs(Scale));
            if (Math.Abs(Rotation) > 0)
                strSign += string.Format(CultureInfo.InvariantCulture, ", r={0}", Rotation);
            if (Math.Abs(X) > 0)
                strSign += string.Format(CultureInfo.InvariantCulture, ", x={0}", X);
            if (Math.Abs(Y) > 0)
                strSign += string.Format(CultureInfo.InvariantCulture, ", y={0}", Y);
            if (WithGripPoint)
                strSign += ", g=1";
            writer.WriteLine(strSign);
        }

        public override string ToString()
        {
            return string.Format("Значок {0}", Sign == null ? "НЕ ЗАДАН!" : Sign.ToString());
        }

        internal void LoadData(List<string> lstParams)
        {
            // Each entry is expected as a space-free "key=value". Keys match case-insensitively by
            // prefix, and entries with unknown keys are skipped.
            foreach (var param in lstParams)
            {
                string pair = param.Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator).Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                var key = "s=";
                if (pair.ToUpper().StartsWith(key.ToUpper()))
                {
                    // Only a bad scale value is swallowed and leaves Scale unchanged. Bad r, x or
                    // y values throw out of LoadData.
                    try
                    {
                        Scale = Convert.ToDouble(pair.Remove(0, key.Length).Trim());
                    }
                    catch
                    {
                    }
                    continue;
                }
                key = "r=";
                if (pair.ToUpper().StartsWith(key.ToUpper()))
                {
                    Rotation = Convert.ToDouble(pair.Remove(0, key.Length).Trim());
                    continue;
                }
                key = "x=";
                if (pair.ToUpper().StartsWith(key.ToUpper()))
                {
                    X = Convert.ToDouble(pair.Remove(0, key.Length).Trim());
                    continue;
                }
                key = "y=";
                if (pair.ToUpper().StartsWith(key.ToUpper()))
                {
                    Y = Convert.ToDouble(pair.Remove(0, key.Length).Trim());
                    continue;
                }
                key = "g=";
                if (pair.ToUpper().StartsWith(key.ToUpper()))
                {
                    // The grip is enabled only by the exact value "1"; any other value clears it.
                    WithGripPoint = pair.Remove(0, key.Length).Trim() == "1";
                    continue;
                }
            }
        }

        public override OffsetComponentBase Clone()
        {
            // Values are assigned directly, and Sign bypasses the SignName setter, so copying does
            // no list lookup.
            var newCmp = new OffsetComponentSign();
            newCmp.Scale = Scale;
            newCmp.X = X;
            newCmp.Y = Y;
            newCmp.Rotation = Rotation;
            newCmp.WithGripPoint = WithGripPoint;
            newCmp.Sign = Sign;
            newCmp.SignNameForXML = SignNameForXML;
            return newCmp;
        }
    }

}
