/*
 * Holds the display settings of one line sign for five map scales, 1:500 to 1:10000. A record is
 * filled column by column through SetData and written back as one tab-separated line by
 * ToFileString. Each SetData index is the position of the same column in the ToFileString format.
 * Insert and Remove change the shared TopoLineDatabase.Database record list and can save it. The
 * attributes on the properties set how a property grid groups, orders and edits them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace ZenneRex
{
    public class TopoLineDatabaseRecord: TopoplanDatabaseRecord
    {
        /// <summary>
        /// Creates only Color, so SetData index 14 and ToFileString can dereference it; the name
        /// strings stay null until SetData fills them, and a null name is written as an empty
        /// quoted field.
        /// </summary>
        public TopoLineDatabaseRecord()
        {
            Color = new TopoColor();
        }
        /// <summary>
        /// Builds a fresh record from a sign code: every per-scale name, Name and Code start as
        /// strCode, and every scale draws as TopolineDrawTypeTopoline.
        /// </summary>
        public TopoLineDatabaseRecord(string strCode, string strName)
        {
            // The chained assignments copy strCode down from Name10000 to Code, so all seven
            // strings start equal.
            Name5000 = Name10000 = strCode;
            Name2000 = Name5000;
            Name1000 = Name2000;
            Name500 = Name1000;
            Name = Name500;
            Code = Name;
            // Name is replaced only by a non-empty strName, so a null or empty name leaves it
            // equal to the code.
            if (!string.IsNullOrEmpty(strName))
            {
                Name = strName;
            }
            Color = new TopoColor();
            DrawType10000 = TopolineDrawType.TopolineDrawTypeTopoline;
            DrawType5000 = DrawType10000;
            DrawType2000 = DrawType5000;
            DrawType1000 = DrawType2000;
            DrawType500 = DrawType1000;
            Plinegen = false;
            LineWidth1 = LineWidth2 = 0.0;
        }
        /// <summary>
        /// Sets the field for one file column; indices outside 0–15 are ignored.
        /// </summary>
        public void SetData(int nDataIndex, string strValue)
        {
            switch (nDataIndex)
            {
                case 0:
                    // Trim('"') strips every leading and trailing double quote, so the column
                    // "\"123\"" yields 123.
                    Code = strValue.Trim('\"');
                    break;
                case 1:
                    Name500 = strValue.Trim('\"');
                    break;
                case 2:
                    // Convert.ToInt32 throws FormatException on non-numeric text; the number is
                    // cast to the enum without a range check.
                    DrawType500 = (TopolineDrawType)Convert.ToInt32(strValue);
                    break;
                case 3:
                    Name1000 = strValue.Trim('\"');
                    break;
                case 4:
                    DrawType1000 = (TopolineDrawType)Convert.ToInt32(strValue);
                    break;
                case 5:
                    Name2000 = strValue.Trim('\"');
                    break;
                case 6:
                    DrawType2000 = (TopolineDrawType)Convert.ToInt32(strValue);
                    break;
                case 7:
                    Name5000 = strValue.Trim('\"');
                    break;
                case 8:
                    DrawType5000 = (TopolineDrawType)Convert.ToInt32(strValue);
                    break;
                case 9:
                    Name10000 = strValue.Trim('\"');
                    break;
                case 10:
                    DrawType10000 = (TopolineDrawType)Convert.ToInt32(strValue);
                    break;
                case 11:
                    // Only the exact text "1" gives true; "0", "true" or " 1" give false.
                    Plinegen = strValue == "1";
                    break;
                case 12:
                    LineWidth1 = Convert.ToDouble(strValue);
                    break;
                case 13:
                    LineWidth2 = Convert.ToDouble(strValue);
                    break;
                case 14:
                    Color.ColorIndex = Convert.ToInt32(strValue);
                    break;
                case 15:
                    Name = strValue.Trim('\"');
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Writes the 16 columns in SetData index order: string fields in quotes, enums and the
        /// colour as integers, Plinegen as 1 or 0, separated by tabs.
        /// </summary>
        internal string ToFileString()
        {
            // LineWidth1 is written with two decimals and LineWidth2 with one: 0.5 becomes "0.50"
            // and "0.5". For TopolineTypeTerplanL the code gets a trailing L, so Code "123" is
            // written as "123L". Reading that line back through SetData index 0 stores Code as
            // "123L".
            return string.Format("\"{0}\"\t\"{1}\"\t{2}\t\"{3}\"\t{4}\t\"{5}\"\t{6}\t\"{7}\"\t{8}\t\"{9}\"\t{10}\t{11}\t{12:0.00}\t{13:0.0}\t{14}\t\"{15}\""
                ,(this.TopolineType == TopolineType.TopolineTypeTerplanL ? (Code + "L"):Code),Name500,((int)DrawType500).ToString(), Name1000, ((int)DrawType1000).ToString(), Name2000, ((int)DrawType2000).ToString(), Name5000, ((int)DrawType5000).ToString(), Name10000, ((int)DrawType10000).ToString(),Plinegen ? "1" : "0", LineWidth1, LineWidth2,Color.ColorIndex,Name);
        }
        /// <summary>
        /// Удаление элемента из базы
        /// </summary>
        /// <param name="bSave">Сохранять ли базу в файл после удаления</param>
        public override void Remove(bool bSave = false)
        {
            // Takes the record out of the shared singleton list that SaveData writes from.
            TopoLineDatabase.Database.Records.Remove(this);
            if (bSave)
            {
                // Saves only when asked, so several removals can share one save.
                TopoLineDatabase.Database.SaveData("");
            }
        }

        public override void Insert(bool bSave = false)
        {
            // Adds the record to the shared list without checking whether it is already there.
            TopoLineDatabase.Database.Records.Add(this);
            if (bSave)
            {
                TopoLineDatabase.Database.SaveData("");
            }
        }
        /// <summary>
        /// TopolineType has a private setter and is hidden from the grid, yet it decides the L
        /// suffix in ToFileString.
        /// </summary>
        [Category("Отображение топознака"),
        DisplayName("Тип знака"),
        Description("Тип знака"),
        PropertyOrder(0), TypeConverter(typeof(EnumTypeConverter)), Browsable(false)]
        public TopolineType TopolineType { get; private set; }

        /// <summary>
        /// Each scale has a pair: how the sign is drawn and which linetype or Geoline name it uses.
        /// PropertyOrder keeps the pairs in ascending scale order.
        /// </summary>
        [Category("Отображение топознака -   500"),
        DisplayName("Тип отрисовки 500"),
        Description("Тип отрисовки знака при сколке для 1:500 масштаба"),
        PropertyOrder(1), TypeConverter(typeof(EnumTypeConverter))]
        public TopolineDrawType DrawType500 { get; set; }
        [Category("Отображение топознака -   500"),
         DisplayName("Знак 500"),
        Description("Тип линии или название Геолинии для 1:500 масштаба"),
        PropertyOrder(2)]
        [Editor(typeof(LinetypeSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Name500 { get; set; }

        [Category("Отображение топознака -  1000"),
        DisplayName("Тип отрисовки 1000"),
        Description("Тип отрисовки знака при сколке для 1:1000 масштаба"),
        PropertyOrder(3), TypeConverter(typeof(EnumTypeConverter))]
        public TopolineDrawType DrawType1000 { get; set; }
        [Category("Отображение топознака -  1000"),
         DisplayName("Знак 1000"),
        Description("Тип линии или название Геолинии для 1:1000 масштаба"),
        PropertyOrder(4)]
        [Editor(typeof(LinetypeSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Name1000 { get; set; }

        [Category("Отображение топознака -  2000"),
        DisplayName("Тип отрисовки 2000"),
        Description("Тип отрисовки знака при сколке для 1:2000 масштаба"),
        PropertyOrder(5), TypeConverter(typeof(EnumTypeConverter))]
        public TopolineDrawType DrawType2000 { get; set; }
        [Category("Отображение топознака -  2000"),
         DisplayName("Знак 2000"),
        Description("Тип линии или название Геолинии для 1:2000 масштаба"),
        PropertyOrder(6)]
        [Editor(typeof(LinetypeSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Name2000 { get; set; }

        [Category("Отображение топознака -  5000"),
        DisplayName("Тип отрисовки 5000"),
        Description("Тип отрисовки знака при сколке для 1:5000 масштаба"),
        PropertyOrder(7), TypeConverter(typeof(EnumTypeConverter))]
        public TopolineDrawType DrawType5000 { get; set; }
        [Category("Отображение топознака -  5000"),
         DisplayName("Знак 5000"),
        Description("Тип линии или название Геолинии для 1:5000 масштаба"),
        PropertyOrder(8)]
        [Editor(typeof(LinetypeSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Name5000 { get; set; }

        [Category("Отображение топознака - 10000"),
        DisplayName("Тип отрисовки 10000"),
        Description("Тип отрисовки знака при сколке для 1:10000 масштаба"),
        PropertyOrder(9), TypeConverter(typeof(EnumTypeConverter))]
        public TopolineDrawType DrawType10000 { get; set; }

        [Category("Отображение топознака - 10000"),
         DisplayName("Знак 10000"),
        Description("Тип линии или название Геолинии для 1:10000 масштаба"),
        PropertyOrder(10)]
        [Editor(typeof(LinetypeSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Name10000 { get; set; }

        /// <summary>
        /// Written as 1 or 0 in column 11.
        /// </summary>
        [Category("Отображение топознака - Общее"),
        DisplayName("Непрерывная линия"),
        Description("Флаг отрисовки непрерывной линии для типов линий платформы"),
        PropertyOrder(11), TypeConverter(typeof(BooleanTypeConverter))]
        public bool Plinegen { get; set; }

        /// <summary>
        /// Column 12, written with two decimals.
        /// </summary>
        [Category("Отображение топознака - Общее"),
        DisplayName("Ширина линий - 1"),
        Description("Ширина линий для 1:500 и 1:1000 масштабов"),
        PropertyOrder(12)]
        public double LineWidth1 { get; set; }

        /// <summary>
        /// Column 13, written with one decimal, so finer values are rounded in the file.
        /// </summary>
        [Category("Отображение топознака - Общее"),
        DisplayName("Ширина линий - 2"),
        Description("Ширина линий для 1:2000, 1:5000, 1:10000 масштабов"),
        PropertyOrder(13)]
        public double LineWidth2 { get; set; }

        /// <summary>
        /// Only ColorIndex is read and written by this record; it must not be set to null, or
        /// SetData index 14 and ToFileString throw.
        /// </summary>
        [Category("Отображение топознака - Общее"),
        DisplayName("Цвет"),
        Description("Цвет отрисовки знака для всех масштабов"),
        PropertyOrder(14)]
        public TopoColor Color { get; set; }
    }
}
