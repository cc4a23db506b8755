/*
 * Base of the symbol table records, with a name and a code shown in the property editor. Helpers
 * map a record's runtime type to a TopoType and that type to a short label suffix, and derived
 * records implement Insert and Remove.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ZenneRex
{
    public abstract class TopoplanDatabaseRecord
    {
		[Category(" Топознак")]
		[DisplayName("Название")]
		[Description("Название условного знака")]
		[PropertyOrder(0)]
		public string Name {get; set;}
		[Category(" Топознак")]
		[DisplayName("Код")]
		[Description("Код условного знака")]
		[PropertyOrder(0)]
        public string Code {get; protected set;}

        public static string Suffix(TopoType topoSignType)
                {
                    switch( topoSignType )
                    {
                        // Any other TopoType value gives an empty suffix.
                        case TopoType.ePoint: return " - Т";
                        case TopoType.eLine:	  return " - Л";
                        case TopoType.eArea:	  return " - П";
                        default:    return "";
                    }
                }

                public static TopoType TopoSignType(TopoplanDatabaseRecord record)
                {
                    // The type must match exactly; any type other than the point and line records
                    // counts as area.
                    if (record.GetType() == typeof(TopoPointDatabaseRecord))
                        return TopoType.ePoint;

                    if (record.GetType() == typeof(TopoLineDatabaseRecord))
                        return TopoType.eLine;

                    return TopoType.eArea;
                }

        public abstract void Insert(bool bSave = false);        
        public abstract void Remove(bool bSave = false);   
    }
}
