/*
 * Holds one point topographic sign record: a code, a display name, a rotation flag, and for each
 * of five scales (500 to 10000) a block name, its directory and a draw type. SetData fills the
 * record one column per call, and UpdateNamePath splits each stored block path into a name and a
 * directory. ToFileString does the reverse, rejoining each pair through the matching CombinedPathN
 * property. Insert and Remove add the record to, or drop it from, the shared TopoPointDatabase
 * list, and save only on request. The attributed properties are what a property grid shows,
 * grouped by category and ordered by PropertyOrder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace ZenneRex
{
    /// <summary>
    ///  Класс записи базы данных точечных топознаков
    /// </summary>
    public class TopoPointDatabaseRecord : TopoplanDatabaseRecord
    {
        /// <summary>
        /// Names and paths stay null. ToFileString needs them set, because Path.Combine throws on
        /// null.
        /// </summary>
        public TopoPointDatabaseRecord()
        {
        }
        /// <summary>
        /// For ("Tree", null) the result is Code "Tree", Name "Tree" and every NameN "Tree", each
        /// with path "S". For ("Tree", "Oak") only Name becomes "Oak".
        /// </summary>
        public TopoPointDatabaseRecord(string strCode, string strName)
        {
            Name5000 = Name10000 = strCode;
            Name2000 = Name5000;
            Name1000 = Name2000;
            Name500 = Name1000;
            Name = Name500;
            Code = Name;
            // Every scale starts in directory "S". For a code "Tree", the column is written as
            // "S/Tree".
            Path10000 = Path5000 = Path2000 = Path1000 = Path500 = "S";
            // Both null and "" keep the code as the name. A string of spaces is not empty, so it
            // does replace the name.
            if (!string.IsNullOrEmpty(strName))
            {
                Name = strName;
            }
            // Every scale starts drawn by block.
            DrawType10000 = TopopointDrawType.TopopointDrawTypeByBlock;
            DrawType5000 = DrawType10000;
            DrawType2000 = DrawType5000;
            DrawType1000 = DrawType2000;
            DrawType500 = DrawType1000;
            RequestRotation = false;
        }
        /// <summary>
        /// Columns 0 to 12 match ToFileString: code, rotation flag, block path and draw type for
        /// each scale from 500 to 10000, then name. Other indexes are ignored.
        /// </summary>
        public void SetData(int nDataIndex, string strValue)
        {
            switch (nDataIndex)
            {
                case 0:
                    // Trim removes every leading and trailing quote, so "\"A1\"" gives A1, while
                    // quotes inside the text stay.
                    Code = strValue.Trim('\"');
                    break;
                case 1:
                    // Only the exact text "1" turns rotation on.
                    RequestRotation = strValue == "1";
                    break;
                case 2:
                    UpdateNamePath(strValue, "500");
                    break;
                case 3:
                    // Convert.ToInt32 throws FormatException on text that is not an integer, and
                    // turns a null string into 0.
                    DrawType500 = (TopopointDrawType)Convert.ToInt32(strValue);
                    break;
                case 4:
                    UpdateNamePath(strValue, "1000");
                    break;
                case 5:
                    DrawType1000 = (TopopointDrawType)Convert.ToInt32(strValue);
                    break;
                case 6:
                    UpdateNamePath(strValue, "2000");
                    break;
                case 7:
                    DrawType2000 = (TopopointDrawType)Convert.ToInt32(strValue);
                    break;
                case 8:
                    UpdateNamePath(strValue, "5000");
                    break;
                case 9:
                    DrawType5000 = (TopopointDrawType)Convert.ToInt32(strValue);
                    break;
                case 10:
                    UpdateNamePath(strValue, "10000");
                    break;
                case 11:
                    DrawType10000 = (TopopointDrawType)Convert.ToInt32(strValue);
                    break;
                case 12:
                    // A name read here replaces the code-based default that the constructor or an
                    // earlier column set.
                    Name = strValue.Trim('\"');
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Splits a stored block path into NameN and PathN. For example, "\"S/Tree.xml\"" gives
        /// Name500 "Tree" and Path500 "S". The extension is dropped and not written back. A bare
        /// "Tree" leaves the path empty. Properties are looked up by name, so renaming a NameN or
        /// PathN property makes GetProperty return null and this call throw.
        /// </summary>
        void UpdateNamePath(string strValue, string strScale)
        {
            // The property name is built from the scale text, so "1000" selects Name1000 and later
            // Path1000.
            string strParam = "Name" + strScale;
            var strName = Path.GetFileNameWithoutExtension(strValue.Trim('\"'));
            // GetType() returns the runtime type, so the lookup also works on an instance of a
            // derived class.
            GetType().GetProperty(strParam).SetValue(this, strName);

            strParam = "Path" + strScale;
            // The quotes are trimmed again because strValue itself was never changed by the first
            // Trim.
            strName = Path.GetDirectoryName(strValue.Trim('\"'));
            GetType().GetProperty(strParam).SetValue(this, strName);
        }
        /// <summary>
        /// A record with code "Tree", no rotation and "S"/"Tree" at every scale starts its line
        /// with "Tree" in quotes, then a tab, 0, a tab and "S/Tree" in quotes.
        /// </summary>
        internal string ToFileString()
        {
            // Writes thirteen columns in SetData order. Quoted text is not escaped.
            return string.Format("\"{0}\"\t{1}\t\"{2}\"\t{3}\t\"{4}\"\t{5}\t\"{6}\"\t{7}\t\"{8}\"\t{9}\t\"{10}\"\t{11}\t\"{12}\""
                , Code, RequestRotation ? "1" : "0", CombinedPath500, ((int)DrawType500).ToString(), CombinedPath1000, ((int)DrawType1000).ToString(),
                CombinedPath2000, ((int)DrawType2000).ToString(), CombinedPath5000, ((int)DrawType5000).ToString(), CombinedPath10000, ((int)DrawType10000).ToString(), Name);
        }
        /// <summary>
        /// Удаление элемента из базы
        /// </summary>
        /// <param name="bSave">Сохранять ли базу в файл после удаления</param>
        public override void Remove(bool bSave = false)
        {
            // Removes the record from the shared point database. It is saved only when bSave is
            // true.
            TopoPointDatabase.Database.Records.Remove(this);
            // The list is changed before the save, so the saved data no longer holds this record.
            if (bSave)
            {
                TopoPointDatabase.Database.SaveData("");
            }
        }

        public override void Insert(bool bSave = false)
        {
            // Adds the record to the shared point database. It is saved only when bSave is true.
            TopoPointDatabase.Database.Records.Add(this);
            // Records.Add does not check for duplicates in this code, so inserting the same record
            // twice puts it in the list twice.
            if (bSave)
            {
                TopoPointDatabase.Database.SaveData("");
            }
        }
        /// <summary>
        /// The leading space in the category name sorts it before the "Отображение" categories when
        /// the grid orders categories alphabetically.
        /// </summary>
        [Category(" Топознак"),
        DisplayName("Поворот знака"),
        Description("Запрашивать ли при вставке знака угол его поворота"),
        PropertyOrder(0), TypeConverter(typeof(BooleanTypeConverter))]
        public bool RequestRotation { get; set; }

        /// <summary>
        /// The scale numbers in category names are padded with spaces ("   500", "  1000", "
        /// 10000"), so an alphabetical sort keeps them in scale order. Without padding, "10000"
        /// would sort before "500".
        /// </summary>
        [Category("Отображение топознака -   500"),
             DisplayName("Знак 500"),
            Description("Название блока или текст для отображения для масштаба 1:500"),
            Editor(typeof(BlockSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor)),
            PropertyOrder(1)]
        public string Name500 { get; set; }
        /// <summary>
        /// ReadOnly only stops editing in the grid. The public setter, the constructor and SetData
        /// can still change the path.
        /// </summary>
        [Category("Отображение топознака -   500"),
        DisplayName("Путь"),
        Description("Путь к файлу с описанием блока, которым отображается знак"),
        PropertyOrder(1),ReadOnly(true)]
        public string Path500 { get; set; }

        /// <summary>
        /// On Windows, Path.Combine joins with a backslash. A single separator becomes '/', so "S"
        /// and "Tree" are written as "S/Tree", while A\B\Tree keeps its backslashes. The other four
        /// scales follow the same rule.
        /// </summary>
        string CombinedPath500
        {
            get
            {
                // When Name500 is null, Path.Combine throws ArgumentNullException. When Path500 is
                // empty, the result is just the name, with no separator.
                var strRes = Path.Combine(Path500, Name500);
                // The count covers the whole joined string, so a backslash inside the name itself
                // also counts toward the limit of one.
                if (strRes.Count(x => x == '\\') == 1)
                {
                    strRes = strRes.Replace('\\', '/');
                }
                return strRes;
            }
        }


        /// <summary>
        /// Each scale's draw type shares the category of its block name and comes right after it in
        /// PropertyOrder.
        /// </summary>
        [Category("Отображение топознака -   500"),
        DisplayName("Тип отрисовки 500"),
        Description("Тип отрисовки знака при сколке для 1:500 масштаба"),
        PropertyOrder(2), TypeConverter(typeof(EnumTypeConverter))]
        public TopopointDrawType DrawType500 { get; set; }
        [Category("Отображение топознака -  1000"),
             DisplayName("Знак 1000"),
            Description("Название блока или текст для отображения для масштаба 1:1000"),
            Editor(typeof(BlockSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor)),
            PropertyOrder(3)]
        public string Name1000 { get; set; }
        [Category("Отображение топознака -  1000"),
        DisplayName("Путь"),
        Description("Путь к файлу с описанием блока, которым отображается знак"),
        PropertyOrder(3),ReadOnly(true)]
        public string Path1000 { get; set; }

        /// <summary>
        /// Same join and separator rule as CombinedPath500, for the 1:1000 block.
        /// </summary>
        string CombinedPath1000
        {
            get
            {
                var strRes = Path.Combine(Path1000, Name1000);
                if (strRes.Count(x => x == '\\') == 1)
                {
                    strRes = strRes.Replace('\\', '/');
                }
                return strRes;
            }
        }


        /// <summary>
        /// Written to the file as its integer value, in column 5.
        /// </summary>
        [Category("Отображение топознака -  1000"),
        DisplayName("Тип отрисовки 1000"),
        Description("Тип отрисовки знака при сколке для 1:1000 масштаба"),
        PropertyOrder(4), TypeConverter(typeof(EnumTypeConverter))]
        public TopopointDrawType DrawType1000 { get; set; }
        [Category("Отображение топознака -  2000"),
             DisplayName("Знак 2000"),
            Description("Название блока или текст для отображения для масштаба 1:2000"),
            Editor(typeof(BlockSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor)),
            PropertyOrder(5)]
        public string Name2000 { get; set; }
        /// <summary>
        /// Filled by UpdateNamePath from column 6, or set to "S" by the two-argument constructor.
        /// </summary>
        [Category("Отображение топознака -  2000"),
        DisplayName("Путь"),
        Description("Путь к файлу с описанием блока, которым отображается знак"), 
            PropertyOrder(5),ReadOnly(true)]
        public string Path2000 { get; set; }

        /// <summary>
        /// Same join and separator rule as CombinedPath500, for the 1:2000 block.
        /// </summary>
        string CombinedPath2000
        {
            get
            {
                var strRes = Path.Combine(Path2000, Name2000);
                if (strRes.Count(x => x == '\\') == 1)
                {
                    strRes = strRes.Replace('\\', '/');
                }
                return strRes;
            }
        }


        /// <summary>
        /// Read from column 7 and written back there as an integer.
        /// </summary>
        [Category("Отображение топознака -  2000"),
        DisplayName("Тип отрисовки 2000"),
        Description("Тип отрисовки знака при сколке для 1:2000 масштаба"),
        PropertyOrder(6), TypeConverter(typeof(EnumTypeConverter))]
        public TopopointDrawType DrawType2000 { get; set; }
        [Category("Отображение топознака -  5000"),
             DisplayName("Знак 5000"),
            Description("Название блока или текст для отображения для масштаба 1:5000"),
            Editor(typeof(BlockSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor)),
            PropertyOrder(7)]
        public string Name5000 { get; set; }
        /// <summary>
        /// Filled by UpdateNamePath from column 8.
        /// </summary>
        [Category("Отображение топознака -  5000"),
        DisplayName("Путь"),
        Description("Путь к файлу с описанием блока, которым отображается знак"), 
            PropertyOrder(7),ReadOnly(true)]
        public string Path5000 { get; set; }

        /// <summary>
        /// Same join and separator rule as CombinedPath500, for the 1:5000 block.
        /// </summary>
        string CombinedPath5000
        {
            get
            {
                var strRes = Path.Combine(Path5000, Name5000);
                if (strRes.Count(x => x == '\\') == 1)
                {
                    strRes = strRes.Replace('\\', '/');
                }
                return strRes;
            }
        }


        /// <summary>
        /// Read from column 9 and written back there as an integer.
        /// </summary>
        [Category("Отображение топознака -  5000"),
        DisplayName("Тип отрисовки 5000"),
        Description("Тип отрисовки знака при сколке для 1:5000 масштаба"),
        PropertyOrder(8), TypeConverter(typeof(EnumTypeConverter))]
        public TopopointDrawType DrawType5000 { get; set; }
        [Category("Отображение топознака - 10000"),
             DisplayName("Знак 10000"),
            Description("Название блока или текст для отображения для масштаба 1:10000"),
            Editor(typeof(BlockSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor)),
            PropertyOrder(9)]
        public string Name10000 { get; set; }
        /// <summary>
        /// Filled by UpdateNamePath from column 10. This is the last path column before the name.
        /// </summary>
        [Category("Отображение топознака - 10000"),
        DisplayName("Путь"),
        Description("Путь к файлу с описанием блока, которым отображается знак"), 
            PropertyOrder(9),ReadOnly(true)]
        public string Path10000 { get; set; }

        /// <summary>
        /// Same join and separator rule as CombinedPath500, for the 1:10000 block. Its result is
        /// column 10 of ToFileString.
        /// </summary>
        string CombinedPath10000
        {
            get
            {
                var strRes = Path.Combine(Path10000, Name10000);
                if(strRes.Count(x=>x=='\\') == 1)
                {
                    strRes = strRes.Replace('\\', '/');
                }
                return strRes;
            }
        }

        /// <summary>
        /// This is the last property in grid order, and column 11 of the file, just before the name
        /// column.
        /// </summary>
        [Category("Отображение топознака - 10000"),
        DisplayName("Тип отрисовки 10000"),
        Description("Тип отрисовки знака при сколке для 1:10000 масштаба"),
        PropertyOrder(10), TypeConverter(typeof(EnumTypeConverter))]
        public TopopointDrawType DrawType10000 { get; set; }
    }
}
