/*
 * Holds one area-sign record: its code and name, border linetypes for two scale groups, border and
 * hatch colours, and one hatch description for each of five scales. SetData fills a record one
 * column at a time by index, and ToFileString writes the same twelve columns back, tab-separated
 * and in the same order. Each HatchTypeNNN property is computed from the runtime type of the
 * matching HatchInfoNNN object, and setting it replaces that object. Insert and Remove change the
 * record list of the shared TopoAreaDatabase.Database and save it on request.
 */
using System.Collections.Generic;

namespace ZenneRex
{
    /// <summary>
    /// Code and Name are inherited from TopoplanDatabaseRecord. Both constructors leave the two
    /// colours and all five HatchInfo objects non-null, and the HatchType getters, SetData and
    /// ToFileString dereference them without checks.
    /// </summary>
    public class TopoAreaDatabaseRecord : TopoplanDatabaseRecord
    {
        /// <summary>
        /// Text of a hatch column that SetData turns into a block hatch for that scale. It is
        /// compared with ==, so case and spaces must match exactly once the quotes are trimmed.
        /// </summary>
        static public string HatchByBlockDataValue = "ByBlock";
        static public string HatchByBlockDisplayValue = "Штриховка блоком";

        #region C-tors
        /// <summary>
        /// Each chained HatchType assignment runs its setter with the plain-hatch value, starting
        /// with HatchType500. Every scale gets a fresh HatchInfo named with whatever Code holds at
        /// this point, because this constructor does not set Code.
        /// </summary>
        public TopoAreaDatabaseRecord()
        {
            HatchType10000 = HatchType5000 = HatchType2000 = HatchType1000 = HatchType500 = HatchModeDescription.HatchModeDescriptionHatch;
            ColorBorder            = new TopoColor();
            ColorHatch             = new TopoColor();
        }
        /// <summary>
        /// Code, both borders and Name start as strCode before the hatch setters run, so each plain
        /// HatchInfo is named after strCode. Name is overwritten only by a non-empty strName:
        /// ("A1", null) keeps Name "A1", while ("A1", "Lake") gives "Lake".
        /// </summary>
        public TopoAreaDatabaseRecord( string strCode, string strName )
        {
            Name = Border2000 = Border500 = Code = strCode;
            HatchType10000 = HatchType5000 = HatchType2000 = HatchType1000 = HatchType500 = HatchModeDescription.HatchModeDescriptionHatch;
            if( !string.IsNullOrEmpty( strName ) )
                Name = strName;
            DrawBorderAsTopoline   = false;
            ColorBorder            = new TopoColor();
            ColorHatch             = new TopoColor();
        }
        #endregion

        /// <summary>
        /// Assigns one column of a loaded line by its zero-based index, following ToFileString's
        /// column order; indices outside 0–11 are ignored. Column 0 must be applied before columns
        /// 6–10, because a ByBlock hatch builds its HatchInfoBlock from the current Code.
        /// </summary>
        public void SetData( int nDataIndex, string strValue )
        {
            switch( nDataIndex )
            {
                // Trim('"') strips only the surrounding quote characters that ToFileString writes.
                // Spaces are kept.
                case 0: Code                           = strValue.Trim( '"' );            break;
                case 1: Border500                      = strValue.Trim( '"' );            break;
                case 2: Border2000                     = strValue.Trim( '"' );            break;
                // Colour columns are bare integers. Text that Convert.ToInt32 cannot parse throws
                // a FormatException, and SetData does not catch it.
                case 3: ColorBorder.ColorIndex         = System.Convert.ToInt32( strValue ); break;
                case 4: ColorHatch.ColorIndex          = System.Convert.ToInt32( strValue ); break;
                // Only the exact text "1" gives true; "0", "true" or any other text gives false.
                case 5: DrawBorderAsTopoline           = strValue == "1";     break;
                // The name is first stored on the current object. If it equals
                // HatchByBlockDataValue, the HatchType500 setter then replaces HatchInfo500 with a
                // new HatchInfoBlock tied to Code and scale index 0, and the name just stored is
                // not carried over to it. Any other name leaves the object's type unchanged.
                case 6: HatchInfo500.HatchName    = strValue.Trim('"');
                        if (HatchInfo500.HatchName == HatchByBlockDataValue)
                            HatchType500 = HatchModeDescription.HatchModeDescriptionHatchByBlock;
                        break;
                // Same pattern as column 6, for the 1:1000 scale; the setter passes scale index 1.
                case 7: HatchInfo1000.HatchName   = strValue.Trim( '"' );
                        if( HatchInfo1000.HatchName == HatchByBlockDataValue )
                            HatchType1000 = HatchModeDescription.HatchModeDescriptionHatchByBlock;
                        break;
                // Columns 8, 9 and 10 repeat the pattern for 1:2000, 1:5000 and 1:10000, with
                // scale indices 2, 3 and 4.
                case 8: HatchInfo2000.HatchName   = strValue.Trim( '"' );               
                        if( HatchInfo2000.HatchName == HatchByBlockDataValue )
                            HatchType2000 = HatchModeDescription.HatchModeDescriptionHatchByBlock;
                        break;
                case 9: HatchInfo5000.HatchName   = strValue.Trim( '"' );               
                        if( HatchInfo5000.HatchName == HatchByBlockDataValue )
                            HatchType5000 = HatchModeDescription.HatchModeDescriptionHatchByBlock;
                        break;
                case 10: HatchInfo10000.HatchName = strValue.Trim( '"' );               
                        if( HatchInfo10000.HatchName == HatchByBlockDataValue )
                            HatchType10000 = HatchModeDescription.HatchModeDescriptionHatchByBlock;
                        break;
                // The display name is the last column. Unlike Code, it has no effect on the hatch
                // objects.
                case 11: Name                          = strValue.Trim( '"' );            break;
            }
        }
        /// <summary>
        /// Builds one line of twelve tab-separated columns in SetData's index order. Text columns
        /// are wrapped in double quotes, while the two colour indexes and the border flag are
        /// written bare; that is why SetData trims quotes only from text columns. The hatch columns
        /// write HatchValue, not HatchName. Example: Code A1, both borders L, colours 1 and 3 and a
        /// false flag give "A1", "L", "L", 1, 3 and 0, separated by tabs, then five quoted hatch
        /// values and the quoted name.
        /// </summary>
        internal string ToFileString()
        {
            return string.Format( "\"{0}\"\t\"{1}\"\t\"{2}\"\t{3}\t{4}\t{5}\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\"{9}\"\t\"{10}\"\t\"{11}\"",
                Code,
                Border500,
                Border2000,
                ColorBorder.ColorIndex,
                ColorHatch.ColorIndex,
                DrawBorderAsTopoline ? "1" : "0",
                HatchInfo500.HatchValue,
                HatchInfo1000.HatchValue,
                HatchInfo2000.HatchValue,
                HatchInfo5000.HatchValue,
                HatchInfo10000.HatchValue,
                Name);
        }

        #region TopoplanDatabaseRecord Members
        /// <summary>
        /// Removes this object from the shared area-sign list. The database is saved only when
        /// bSave is true; otherwise the removal stays in memory until a later save.
        /// </summary>
        public override void Remove(bool bSave=false)
        {
            TopoAreaDatabase.Database.Records.Remove( this );
            if( bSave )
                TopoAreaDatabase.Database.SaveData( "" );
        }
        /// <summary>
        /// Adds this object to the shared area-sign list. It is saved to disk only when bSave is
        /// true.
        /// </summary>
        public override void Insert(bool bSave=false)
        {
            TopoAreaDatabase.Database.Records.Add( this );
            if( bSave )
                TopoAreaDatabase.Database.SaveData( "" );
        }
        #endregion

        #region Properties
        /// <summary>
        /// Category, DisplayName and Description label this row in the property grid, and Editor
        /// opens LinetypeSelectorTypeEditor for it. Stored as column 1.
        /// </summary>
        [System.ComponentModel.Category( "Топознак - Отображение - Контур" )]
        [System.ComponentModel.DisplayName( "Контур 500" )]
        [System.ComponentModel.Description( "Название типа линии для масштабов 1:500, 1:1000" )]
        [PropertyOrder(0)]
        [System.ComponentModel.Editor(typeof(LinetypeSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string                     Border500                    { get; set; }

        /// <summary>
        /// Stored as column 2. The parameterless constructor leaves it null; the other constructor
        /// sets it to the code.
        /// </summary>
        [System.ComponentModel.Category( "Топознак - Отображение - Контур" )]
        [System.ComponentModel.DisplayName( "Контур 2000" )]
        [System.ComponentModel.Description( "Название типа линии для масштабов 1:2000, 1:5000, 1:10000" )]
        [PropertyOrder(1)]
        [System.ComponentModel.Editor(typeof(LinetypeSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string                     Border2000                    { get; set; }


        /// <summary>
        /// Only ColorIndex is stored (column 3). SetData writes into the existing object instead of
        /// replacing it, so the object must exist before loading.
        /// </summary>
        [System.ComponentModel.Category( "Топознак - Отображение - Цвет" )]
        [System.ComponentModel.DisplayName( "Цвет контура" )]
        [System.ComponentModel.Description( "Цвет контура знака для всех масштабов" )]
        [PropertyOrder(10)]
        public TopoColor                  ColorBorder                   { get; set; }
        [System.ComponentModel.Category( "Топознак - Отображение - Цвет" )]
        [System.ComponentModel.DisplayName( "Цвет штриховки" )]
        [System.ComponentModel.Description( "Цвет штриховки знака для всех масштабов" )]
        [PropertyOrder(11)]
        public TopoColor                  ColorHatch                    { get; set; }

        /// <summary>
        /// Stored as column 5, written as "1" or "0".
        /// </summary>
        [System.ComponentModel.Category( "Топознак - Отображение - Контур" )]
        [System.ComponentModel.DisplayName( "Отрисовка контура тополинией" )]
        [System.ComponentModel.Description( "Нет - используется линия платформы, да - описание типа линии загружается из topo.lin)" )]
        [PropertyOrder(12)]
        [System.ComponentModel.TypeConverter(typeof(BooleanTypeConverter))]
        public bool                       DrawBorderAsTopoline          { get; set; }

        /// <summary>
        /// Has no field of its own. The getter compares the exact runtime type of HatchInfo500, so
        /// only a HatchInfoBlock itself reports ByBlock; a subclass of it reports a plain hatch.
        /// </summary>
        [System.ComponentModel.Category( "Топознак - Отображение - Штриховка   500" )]
        [System.ComponentModel.DisplayName( "Тип штриховки 500" )]
        [System.ComponentModel.Description( "Тип штриховки для масштаба 1:500" )]
        [PropertyOrder(21)]
        [System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
        public HatchModeDescription       HatchType500
        {
            get => HatchInfo500.GetType() == typeof(HatchInfoBlock)
                    ? HatchModeDescription.HatchModeDescriptionHatchByBlock
                    : HatchModeDescription.HatchModeDescriptionHatch;
            // Every set replaces HatchInfo500 with a new object, even when the mode does not
            // change, so settings held by the old object are lost. Any value other than the
            // plain-hatch value gives a block hatch that gets Code and scale index 0.
            set {
                if (value == HatchModeDescription.HatchModeDescriptionHatch)
                    HatchInfo500 = new HatchInfo { HatchName = Code };
                else
                {
                    HatchInfo500 = new HatchInfoBlock();
                    HatchInfo500.SetRecordInfo(Code, 0);
                }
            }
        }
        /// <summary>
        /// HatchType500 reports this object's type, and ToFileString writes its HatchValue as
        /// column 6.
        /// </summary>
        [System.ComponentModel.Category( "Топознак - Отображение - Штриховка   500" )]
        [System.ComponentModel.DisplayName( "Штриховка 500" )]
        [System.ComponentModel.Description( "Штриховка для масштаб 1:500" )]
        [PropertyOrder(22)]
        public HatchInfo                  HatchInfo500                  { get; set; }


        [System.ComponentModel.Category( "Топознак - Отображение - Штриховка  1000" )]
        [System.ComponentModel.DisplayName( "Тип штриховки 1000" )]
        [System.ComponentModel.Description( "Тип штриховки для масштаба 1:1000" )]
        [PropertyOrder(23)]
        [System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
        public HatchModeDescription       HatchType1000
        {
            get => HatchInfo1000.GetType() == typeof(HatchInfoBlock)
                    ? HatchModeDescription.HatchModeDescriptionHatchByBlock
                    : HatchModeDescription.HatchModeDescriptionHatch;
            // Same replacement rule as HatchType500; a block hatch gets scale index 1, and the
            // object is written as column 7.
            set  {
                if (value == HatchModeDescription.HatchModeDescriptionHatch)
                    HatchInfo1000 = new HatchInfo { HatchName = Code };
                else
                {
                    HatchInfo1000 = new HatchInfoBlock();
                    HatchInfo1000.SetRecordInfo(Code,1);
                }
            }
        }
        [System.ComponentModel.Category( "Топознак - Отображение - Штриховка  1000" )]
        [System.ComponentModel.DisplayName( "Штриховка 1000" )]
        [System.ComponentModel.Description( "Штриховка для масштаб 1:1000" )]
        [PropertyOrder(24)]
        public HatchInfo                  HatchInfo1000                 { get; set; }


        [System.ComponentModel.Category( "Топознак - Отображение - Штриховка  2000" )]
        [System.ComponentModel.DisplayName( "Тип штриховки 2000" )]
        [System.ComponentModel.Description( "Тип штриховки для масштаба 1:2000" )]
        [PropertyOrder(25)]
        [System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
        public HatchModeDescription       HatchType2000
        {
            get => HatchInfo2000.GetType() == typeof(HatchInfoBlock)
                ? HatchModeDescription.HatchModeDescriptionHatchByBlock
                : HatchModeDescription.HatchModeDescriptionHatch;
            // Same replacement rule; a block hatch gets scale index 2, and the object is written
            // as column 8.
            set
            {
                if (value == HatchModeDescription.HatchModeDescriptionHatch)
                    HatchInfo2000 = new HatchInfo { HatchName = Code };
                else
                {
                    HatchInfo2000 = new HatchInfoBlock();
                    HatchInfo2000.SetRecordInfo(Code, 2);
                }
            }
        }
        [System.ComponentModel.Category( "Топознак - Отображение - Штриховка  2000" )]
        [System.ComponentModel.DisplayName( "Штриховка 2000" )]
        [System.ComponentModel.Description( "Штриховка для масштаба 1:2000" )]
        [PropertyOrder(26)]
        public HatchInfo                  HatchInfo2000                 { get; set; }


        [System.ComponentModel.Category( "Топознак - Отображение - Штриховка  5000" )]
        [System.ComponentModel.DisplayName( "Тип штриховки 5000" )]
        [System.ComponentModel.Description( "Тип штриховки для масштаба 1:5000" )]
        [PropertyOrder(27)]
        [System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
        public HatchModeDescription       HatchType5000
        {
            get => HatchInfo5000.GetType() == typeof(HatchInfoBlock)
                ? HatchModeDescription.HatchModeDescriptionHatchByBlock
                : HatchModeDescription.HatchModeDescriptionHatch;
            // Same replacement rule; a block hatch gets scale index 3, and the object is written
            // as column 9.
            set  {
                if (value == HatchModeDescription.HatchModeDescriptionHatch)
                    HatchInfo5000 = new HatchInfo { HatchName = Code };
                else
                {
                    HatchInfo5000 = new HatchInfoBlock();
                    HatchInfo5000.SetRecordInfo(Code,3);
                }
            }
        }
        [System.ComponentModel.Category( "Топознак - Отображение - Штриховка  5000" )]
        [System.ComponentModel.DisplayName( "Штриховка 5000" )]
        [System.ComponentModel.Description( "Штриховка для масштаба 1:5000" )]
        [PropertyOrder(28)]
        public HatchInfo                  HatchInfo5000                 { get; set; }


        [System.ComponentModel.Category( "Топознак - Отображение - Штриховка 10000" )]
        [System.ComponentModel.DisplayName( "Тип штриховки 10000" )]
        [System.ComponentModel.Description( "Тип штриховки для масштаба 1:10000" )]
        [PropertyOrder(29)]
        [System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
        public HatchModeDescription       HatchType10000
        {
            get => HatchInfo10000.GetType() == typeof(HatchInfoBlock)
                ? HatchModeDescription.HatchModeDescriptionHatchByBlock
                : HatchModeDescription.HatchModeDescriptionHatch;
            // Same replacement rule; a block hatch gets scale index 4, and the object is written
            // as column 10.
            set  {
                if (value == HatchModeDescription.HatchModeDescriptionHatch)
                    HatchInfo10000 = new HatchInfo { HatchName = Code };
                else
                {
                    HatchInfo10000 = new HatchInfoBlock();
                    HatchInfo10000.SetRecordInfo(Code,4);
                }
            }
        }
        [System.ComponentModel.Category( "Топознак - Отображение - Штриховка 10000" )]
        [System.ComponentModel.DisplayName( "Штриховка 10000" )]
        [System.ComponentModel.Description( "Штриховка для масштаба 1:10000" )]
        [PropertyOrder(30)]
        public HatchInfo                  HatchInfo10000                { get; set; }
        #endregion Properties
    }
}
