/*
 * Describes block hatching for area signs as objects that can be edited in the grid and serialised
 * to XML. A TopoHatchRecord names a sign code and lists TopoHatchScaleData entries. Each entry
 * pairs an integer scale with a TopoHatchData set of grid, random-placement, block and contour
 * parameters. Code and ScaleValue serialise as XML attributes. The enum-typed mode properties are
 * XmlIgnore display wrappers over hidden integer properties, so only the integers are persisted.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Drawing.Design;
using System.Reflection;

namespace ZenneRex
{
    public class TopoHatchRecord
    {

        /// <summary>
        /// A parameterless constructor is what XmlSerializer needs. It starts with an empty code
        /// and an empty, non-null list that ComponentListEditor can add to.
        /// </summary>
        public TopoHatchRecord()
        {
            Code = "";
            HatchScale = new List<TopoHatchScaleData>();
        }

        [Category("Площадной топознак")]
        [DisplayName("Код")]
        [Description("Код площадного топознака, к которому применяется штриховка блоком.")]
        [PropertyOrder(0)]
        [XmlAttribute(AttributeName ="Code")]
        public string       Code { get; set; }

        /// <summary>
        /// Holds one entry per scale at which block hatching applies to this code.
        /// </summary>
        [Category("Площадной топознак")]
        [DisplayName("Масштаб")]
        [Description("Масштаб, на котором применятся штриховка блоком к топознаку.")]
        [PropertyOrder(0)]
        [Editor(typeof(ComponentListEditor), typeof(UITypeEditor))]
        public List<TopoHatchScaleData>              HatchScale { get; set; }

    }

    public class TopoHatchScaleData
    {
        /// <summary>
        /// ScaleValue starts at 1 and HatchData at the default parameter set, so a new list entry
        /// has no null members.
        /// </summary>
        public TopoHatchScaleData()
        {
            ScaleValue = 1;
            HatchData = new TopoHatchData();
        }

        [Category("Масштаб")]
        [DisplayName("Масштаб")]
        [Description("Масштаб, на котором применятся штриховка блоком к топознаку.")]
        [PropertyOrder(0)]
        [XmlAttribute(AttributeName = "ScaleValue")]
        public int                          ScaleValue { get; set; }

        [Category("Масштаб")]
        [DisplayName("Параметры штриховки")]
        [Description("Параметры штриховки блоком для данного топознака и данного масштаба.")]
        [PropertyOrder(0)]
        public TopoHatchData                HatchData { get; set; }

    }

        /// <summary>
        /// ExpandableObjectConverter shows this object as one collapsible grid row whose children
        /// are its browsable properties. ToString supplies the text of the collapsed row.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TopoHatchData
    {
        /// <summary>
        /// Defaults for a new parameter set: 5 mm grid steps, a 1 by 1 block with default sizing
        /// on, no rotation or random effects, probability 60, and an empty block name.
        /// </summary>
        public TopoHatchData()
        {
            StepX                   = StepY         = 5.0;
            ContourSelectionMode    = 0;
            AssociativeShading      = true;
            DeleteWhenContourDelete = true;
            BasePointMode           = 0;
            AnchorPointMode         = 0;
            BasePointX              = BasePointY    = 0.0;
            BlockSizeX              = BlockSizeY    = 1.0;
            UseDefaultBlockSize     = true;
            BlockAngle              = 0.0;
            UseRandomAngle          = false;
            AddRandomShift          = false;
            MinBlocksDistance       = 2.0;
            UseRandomPlacement      = false;
            Probability             = 60;
            ChessOrder              = false;
            BlockName               = "";
        }

        public override string ToString()
        {
            return "Редактировать параметры...";
        }

        /// <summary>
        /// Copies every value of src into this record and returns it. The parameter editors edit
        /// the record shared with the hatch database, and put its old values back this way on Отмена.
        /// </summary>
        public TopoHatchData CopyFrom(TopoHatchData src)
        {
            // Values live in the private instance fields behind the auto-properties, which is what
            // this enumeration returns, so a newly added auto-property is copied with no change
            // here. The enum wrappers follow automatically, because they store into BasePointMode
            // and AnchorPointMode. Every field is a number, bool or string, so the two objects
            // share nothing mutable afterwards. src must not be null.
            foreach (FieldInfo field in typeof(TopoHatchData).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                field.SetValue(this, field.GetValue(src));
            // Returning this allows the call to be used inline in an expression.
            return this;
        }

        [Category(" Параметры сетки")]
        [DisplayName("Шаг по X(мм)")]
        [Description("Расстояние по Х между блоками")]
        [PropertyOrder(0)]
        public  double          StepX        { get; set; }

        [Category(" Параметры сетки")]
        [DisplayName("Шаг по Y(мм)")]
        [Description("Расстояние по Y между блоками")]
        [PropertyOrder(1)]
        public  double          StepY        { get; set; }

        [Category(" Параметры сетки")]
        [DisplayName("Расставлять в шахматном порядке")]
        [Description("Расставлять блоки в шахматном порядке.")]
        [PropertyOrder(2)]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public  bool            ChessOrder        { get; set; }


        [Category(" Параметры сетки")]
        [DisplayName("Начальная точка")]
        [Description("Начальная точка")]
        [PropertyOrder(3)]
        [TypeConverter(typeof(EnumTypeConverter))]
        [XmlIgnore]
        public BasePointModeDescription       BasePointModeDesc
        {
            get
            {
                // BasePointMode values 0–4 are cast straight to the enum, and anything above 4
                // shows as BasePointModeLB. For example, a stored 7 displays as LB but stays 7
                // until a value is picked.
                return BasePointMode > 4
                    ? BasePointModeDescription.BasePointModeLB
                    : (BasePointModeDescription)BasePointMode;
            }
            // Stores the enum's integer value, which is the form that gets serialised.
            set  { BasePointMode = (int)value; }
        }

        /// <summary>
        /// Persisted form of the base point mode. It is hidden from the grid and edited only
        /// through BasePointModeDesc.
        /// </summary>
        [Browsable(false)]
        public int              BasePointMode { get; set; }
        
        /// <summary>
        /// BasePointX and BasePointY are hidden from the grid and start at 0.0.
        /// </summary>
        [Browsable(false)]
        public double           BasePointX    { get; set; }

        [Browsable(false)]
        public double           BasePointY    { get; set; }

        [Category(" Параметры сетки - случайное смещение")]
        [DisplayName("Добавлять случайное смещение")]
        [Description("Добавлять случайное смещение.")]
        [PropertyOrder(10)]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public  bool            AddRandomShift { get; set; }

        /// <summary>
        /// Grouped under random shift together with AddRandomShift; the default is 2.0.
        /// </summary>
        [Category(" Параметры сетки - случайное смещение")]
        [DisplayName("Минимальное расстояние между блоками")]
        [Description("Минимальное расстояние между блоками.")]
        [PropertyOrder(11)]
        public  double          MinBlocksDistance { get; set; }

        [Category(" Параметры сетки - добавление блоков случайным образом")]
        [DisplayName("Размещать блоки случайным образом")]
        [Description("Размещать блоки случайным образом.")]
        [PropertyOrder(20)]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public  bool            UseRandomPlacement { get; set; }

        /// <summary>
        /// Percentage used for random placement; the default is 60.
        /// </summary>
        [Category(" Параметры сетки - добавление блоков случайным образом")]
        [DisplayName("С вероятностью, %")]    
        [Description("Вероятность добавление блока при случайном размещении.")]
        [PropertyOrder(21)]
        public  int             Probability { get; set;            }


        /// <summary>
        /// Starts empty; BlockSelectorTypeEditor provides the picker.
        /// </summary>
        [Category("Параметры блока")]
        [DisplayName("Имя блока")]
        [Description("Имя блока")]
        [PropertyOrder(30)]
        [Editor(typeof(BlockSelectorTypeEditor), typeof(UITypeEditor))]
        public  string          BlockName { get; set;            }

        [Category("Параметры блока")]
        [DisplayName("Точка привязки")]
        [Description("Точка привязки")]
        [PropertyOrder(31)]
        [TypeConverter(typeof(EnumTypeConverter))]
        [XmlIgnore]
        public AnchorModeDescription             AnchorPointModeDesc { 
            // AnchorPointMode values 0 and 1 map directly, and any larger value shows as Center.
            get   { return AnchorPointMode > 1 ? AnchorModeDescription.AnchorModeDescriptionCenter : (AnchorModeDescription)AnchorPointMode; }
            set   { AnchorPointMode = (int)value; }
        }

        [Browsable(false)]
        public  int             AnchorPointMode { get; set; }


        [Category("Параметры блока")]
        [DisplayName("Размеры блока по умолчанию")]
        [Description("Размеры блока по умолчанию")]
        [PropertyOrder(32)]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public  bool            UseDefaultBlockSize { get; set; }

        [Category("Параметры блока")]
        [DisplayName("Ширина блока (мм)")]
        [Description("Ширина блока (мм)")]
        [PropertyOrder(33)]
        public  double          BlockSizeX { get; set;            }
    
        [Category("Параметры блока")]
        [DisplayName("Высота блока (мм)")]
        [Description("Высота блока (мм)")]
        [PropertyOrder(34)]
        public  double          BlockSizeY { get; set;            }

        [Category("Параметры блока")]
        [DisplayName("Угол наклона (град)")]
        [Description("Угол наклона (град)")]
        [PropertyOrder(35)]
        public  double          BlockAngle { get; set;            }

        [Category("Параметры блока")]
        [DisplayName("Случайный угол наклона")]
        [Description("Случайный угол наклона")]
        [PropertyOrder(36)]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public  bool            UseRandomAngle { get; set;            }


        /// <summary>
        /// Hidden integer with no display wrapper, so it changes only through code or XML; the
        /// default is 0.
        /// </summary>
        [Browsable(false)]
        public  int             ContourSelectionMode { get; set;            }

        /// <summary>
        /// Browsable(false) hides this row even though it has a category and caption. It starts
        /// true.
        /// </summary>
        [Category("Параметры контура")]
        [DisplayName("Удалять штриховку при удалении топознака")]
        [Description("Удалять штриховку при удалении топознака.")]
        [PropertyOrder(0)]
        [Browsable(false)]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public  bool          DeleteWhenContourDelete { get; set;            }

        /// <summary>
        /// Also hidden from the grid and starts true.
        /// </summary>
        [Category("Параметры контура")]
        [DisplayName("Ассоциативная штриховка")]
        [Description("Ассоциативная штриховка.")]
        [PropertyOrder(0)]
        [Browsable(false)]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public  bool          AssociativeShading { get; set;            }
    }
}
