/*
 * Base for the symbol tables: a file name and folder, lookup by filter, load and save.
 */
using System.Xml.Serialization;

namespace ZenneRex
{
    public abstract class TopoplanDatabase
    {
		protected string FileName;
		protected string strPath = "";

        public abstract TopoplanDatabaseRecord Record(string strFilter);

        public abstract bool LoadData(string strFilename = "", bool bReload = true);
        public abstract bool SaveData(string strFilename = "");
    }
}
