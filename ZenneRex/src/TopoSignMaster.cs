/*
 * Defines two property-grid objects for a topographic sign: a bare code holder and a fuller master
 * record. TopoSignMaster fills its name and layer from the code when constructed and starts as a
 * point sign; its code is read-only in the grid.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.Serialization;

namespace ZenneRex
{
    public class TopoSignMasterBase
    {
        public TopoSignMasterBase()
        {
            Code = "";
        }

        [Category("Топознак")]
        [DisplayName("Код")]
        [Description("Код топознака")]
        [PropertyOrder(0)]
        public string       Code { get; set; }
    }

    /// <summary>
    /// Does not inherit from TopoSignMasterBase; it repeats Code with ReadOnly added.
    /// </summary>
    public class TopoSignMaster
    {
        public TopoSignMaster()
        {
            Code = "";
            InitValues();
        }
        public TopoSignMaster( string strCode)
        {
            Code = strCode;
            InitValues();
        }
        /// <summary>
        /// Must run after Code is set. For example, new TopoSignMaster("K12") gets name and layer
        /// "K12", and the parameterless constructor gives both empty strings.
        /// </summary>
        void InitValues()
        {
            SignName = Code;
            SignLayer = Code;
            SignType = TopoType.ePoint;
        }

        [Category("Топознак")]
        [DisplayName("Код")]
        [Description("Код топознака")]
        [ReadOnly(true)]
        [PropertyOrder(0)]
        public string       Code { get; set; }

        [Category("Топознак")]
        [DisplayName("Название")]
        [Description("Название топознака")]
        [PropertyOrder(1)]
        public string       SignName { get; set; }

        [Category("Топознак")]
        [DisplayName("Слой")]
        [Description("Слой, на котором будет размещен топознак")]
        [PropertyOrder(2)]
        public string       SignLayer { get; set; }

        [Category("Топознак")]
        [DisplayName("Тип знака")]
        [Description("Тип знака")]
        [PropertyOrder(3)]
        [TypeConverter(typeof(EnumTypeConverter))] 
        public TopoType     SignType { get; set; }
    }
}
