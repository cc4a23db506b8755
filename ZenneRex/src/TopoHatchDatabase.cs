/*
 * Keeps hatch settings per symbol code and per scale, stored as XML in one file. Record finds a
 * code, then the exact scale inside it, and with bCreate adds whichever is missing. LoadData
 * deserializes the whole list, and SaveData backs up the file and serializes the list again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using System.IO;

namespace ZenneRex
{
	public class TopoHatchDatabase
	{	
		static public TopoHatchDatabase Database = new TopoHatchDatabase();

		private string FileName;
		private string strPath;
		
		public TopoHatchDatabase()
		{
			FileName = "HatchBlockData.xml";
			
			IntPtr ip = GcProxy.gcdtGetDataPath();
			strPath = Marshal.PtrToStringBSTR(ip);
			strPath = strPath.Replace("\\DB\\", "\\");
			strPath = strPath.Replace("\\DBA\\", "\\");

            // The serializer is given the list of per-scale entries as an extra known type.
            _serializer = new XmlSerializer(typeof(List<TopoHatchRecord>), new[] { typeof(List<TopoHatchScaleData>) });

			LoadData();
		}
		
		public List<TopoHatchRecord> Records = new List<TopoHatchRecord>();

        public TopoHatchData Record(string strFilter, int nScale, bool bCreate = false)
		{
			// Codes match by case-insensitive substring and the first hit wins; the scale below
			// must match exactly.
			TopoHatchRecord rec = Records.Find(x=> x.Code.ToUpper().Contains(strFilter.Trim().ToUpper()));
            if( rec == null )
            {
                if (!bCreate)
                    return null;

                rec = new TopoHatchRecord();
                rec.Code = strFilter;
                // Entries created here exist only in memory until SaveData is called.
                Records.Add(rec);
            }

            var scaleData = rec.HatchScale.Find( x => x.ScaleValue == nScale );
            if (scaleData == null)
            {
                if (!bCreate)
                    return null;

                scaleData = new TopoHatchScaleData();
                scaleData.ScaleValue = nScale;
                rec.HatchScale.Add(scaleData);
            }

            return scaleData.HatchData;
		}
		
		public bool LoadData( bool bReload = true)
		{
			if (Records.Count > 0 && !bReload ) 
				return true;

            string strFilename = Path.Combine(strPath, FileName); 
					
			if ( string.IsNullOrEmpty(strFilename) || !File.Exists(strFilename) )            
                return false;

            // The list is cleared only when the file exists. A failed deserialization leaves it
            // empty, shows the error and returns false.
            Records.Clear();

            try
            { 
                using (var fs = new FileStream(strFilename, FileMode.OpenOrCreate, FileAccess.Read))
                {
                    // Deserialize returns a new list object, which replaces Records rather than
                    // filling the old list.
                    Records = (List<TopoHatchRecord>)_serializer.Deserialize(fs);
                }

            }
            catch (Exception e)
            {
                GcUtilities.ShowError(e.Message);
                return false;
            }

            return true;
		}
		
		public bool SaveData()
		{
            string strFilename = Path.Combine(strPath, FileName);

            if ( string.IsNullOrEmpty(strFilename) )
			    return false;
					
			if (File.Exists(strFilename) )
			{	
                // The old file is copied over any earlier .bak before it is deleted.
                File.Copy(strFilename, strFilename.Replace(".xml", ".bak"), true);
                
                File.Delete(strFilename);
            }

            try
            { 
                using (var fs = new FileStream(strFilename, FileMode.OpenOrCreate))
                {
                    _serializer.Serialize(fs, Records);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
		}

        private readonly XmlSerializer _serializer;		
	}
}
