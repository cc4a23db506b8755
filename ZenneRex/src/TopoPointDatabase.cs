/*
 * Holds the point symbol table as records in memory, one per line of the file. Loading splits at
 * tabs and passes field index and text to SetData; saving writes each record's ToFileString in
 * list order. Record looks up by code, then by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

using System.IO;
using System.Xml.Serialization;

namespace ZenneRex
{	
	/// <summary>
	/// The point symbol table in db0.txt: tab-separated, code page 1251. It is loaded by the static
	/// instance, and again by each run of ZenneRex.EditDbRecord.
	/// </summary>
	public class TopoPointDatabase : TopoplanDatabase
	{
		static public TopoPointDatabase Database = new TopoPointDatabase();
		
		public TopoPointDatabase()
		{
			FileName = "db0.txt";
			
			// The BSTR from the platform gives the data folder, and any \DB\ or \DBA\ segment is
			// collapsed.
			IntPtr ip = GcProxy.gcdtGetDataPath();
			strPath = Marshal.PtrToStringBSTR(ip);
            strPath = strPath.Replace("\\DB\\", "\\");
            strPath = strPath.Replace("\\DBA\\", "\\");

			LoadData();
		}
		
		public List<TopoPointDatabaseRecord> Records = new List<TopoPointDatabaseRecord>();

		public override TopoplanDatabaseRecord Record(string strFilter)
		{
			// Case-insensitive substring match on the code; the name is tried only when no code
			// matches, and the first hit is returned.
			TopoPointDatabaseRecord rec = Records.Find(x=> x.Code != null && x.Code.ToUpper().Contains(strFilter.Trim().ToUpper()));
			if (rec == null)
				rec = Records.Find(x=> x.Name != null && x.Name.ToUpper().Contains(strFilter.Trim().ToUpper()));
			
			return rec;
		}
		
		public override bool LoadData(string strFilename = "", bool bReload = true)
		{
			if (!bReload && Records.Count > 0)
				return true;
			
			// Emptied before the existence check, so a missing file leaves no records and returns
			// false.
			Records.Clear();
			
			if (strFilename == "")
				strFilename = strPath+ FileName;
					
			if (!File.Exists(strFilename) )
			{
				return false;
			}
			
			Encoding encoding = Encoding.GetEncoding(1251);
			FileStream fSt = new FileStream(strFilename, FileMode.Open, FileAccess.Read);
			StreamReader reader = new StreamReader(fSt, encoding);
			
			try
			{
				do  
				{
					string line = reader.ReadLine()?.Trim();
					if(!string.IsNullOrEmpty(line))
					{
						string[] fields = line.Split('\t');
						
						if (fields.Length >= 2)
						{
							TopoPointDatabaseRecord record = new TopoPointDatabaseRecord();
							// Added before its fields are filled, so an exception in SetData
							// leaves that record partly set.
							Records.Add(record);
							
							for (int i = 0; i < fields.Length; i++)
							{
								record.SetData(i, fields[i]);
							}
						}
					}
				} while (!reader.EndOfStream);
			}
			catch (SystemException e)
			{
                GcUtilities.ShowError(e.Message);
                return false;
			}
			finally
			{
				reader.Close();
				fSt.Close();
			}
			
			return true;
		}
		
		public override bool SaveData(string strFilename = "")
		{
			// The old file is deleted because FileMode.CreateNew below throws if the file exists.
			if (strFilename == "")
				strFilename = strPath + "\\" + FileName;
					
			// mind: check the next line when saving to another filename
            if (File.Exists(strFilename) )
                File.Delete(strFilename);
			
			Encoding encoding = Encoding.GetEncoding(1251);
			FileStream fSt = new FileStream(strFilename, FileMode.CreateNew);
			StreamWriter writer = new StreamWriter(fSt, encoding);
			
			try
			{
				foreach (var rec in Records)
				{
					writer.WriteLine(rec.ToFileString());
				}
			}
			catch (SystemException e)
			{
                GcUtilities.ShowError(e.Message);
                return false;
			}
			finally
			{
				writer.Close();
				fSt.Close();
			}
			
			return true;
		}
	}
}
