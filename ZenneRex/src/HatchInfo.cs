using System.ComponentModel;

namespace ZenneRex
{
    /// <summary>
    /// Класс описывает штриховку знаков контура
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class HatchInfo
    {
        /// <summary>
        /// Starts empty rather than null, so ToString and HatchValue return an empty string until a
        /// name is chosen.
        /// </summary>
        public HatchInfo()
        {
            HatchName = "";
        }

        /// <summary>
        /// The property grid shows this text for the collapsed hatch object.
        /// </summary>
        public override string ToString()
        {
            return HatchName;
        }
        /// <summary>
        /// Имя штриховки для записи в файл
        /// </summary>
        [Browsable(false)]
        public virtual string HatchValue
        {
            get => HatchName;
        }


        [Category("Топознак - Отображение - Штриховка"),
         DisplayName("Название"),
         Description("Название штриховки"),
         PropertyOrder(0),
         Editor(typeof(HatchSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public virtual string HatchName { get; set; }

        /// <summary>
        /// Установка внутренних параметров в запись о топознаке
        /// </summary>
        /// <param name="strCode">Код топознака</param>
        /// <param name="nScale">Масштаб топознака</param>
        public virtual void SetRecordInfo(string strCode, int nScale)
        {

        }
    }
    /// <summary>
    /// Штриховка блоком
    /// </summary>
    public class HatchInfoBlock : HatchInfo
    {
        public HatchInfoBlock()
        {
            // HatchName holds the display text, while HatchValue returns the file value, so the
            // grid and the file see different strings.
            HatchName = TopoAreaDatabaseRecord.HatchByBlockDisplayValue;
        }

      
        /// <summary>
        /// Hidden because the constructor fixes the name.
        /// </summary>
        [Browsable(false)]
        public override string HatchName { get; set; }
        /// <summary>
        /// Константное значение для записи в файл
        /// </summary>
        public override string HatchValue => TopoAreaDatabaseRecord.HatchByBlockDataValue;

        [Category("Топознак - Отображение - Штриховка"),
             DisplayName("Параметры штриховки блоком"),
             Description("Параметры штриховки для масштаба 1:500"),
             PropertyOrder(1),
             Editor(typeof(HatchByBlockTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public TopoHatchData HatchData { get; set; }

        public override void SetRecordInfo(string strCode, int nScale)
        {
            // Loads this code's hatch data for the given scale from the shared hatch database. The
            // base class does nothing here.
            HatchData = TopoHatchDatabase.Database.Record(strCode, nScale, true);
                
        }
    }
}
