/*
 * Wraps the host's linetype dialog and keeps the chosen linetype as an ObjectId, converting to and
 * from its name by reading the active document's linetype table in a read-only transaction.
 * Callers can set LineTypeName before ShowDialog to preselect a linetype, then read it back after
 * OK.
 */
using System.Windows.Forms;

using HostMgd.ApplicationServices;

using Teigha.DatabaseServices;

namespace ZenneRex.Forms
{
    internal class FrmTopolineManager
    {
        public bool IncludeByBlockByLayer { get; set; }

        public string LineTypeName
        {
            get { return LinetypeName(LinetypeId); }
            // An empty or unknown name stores ObjectId.Null, so the dialog then opens with no
            // preset linetype.
            set { LinetypeId = LinetypeObjectId(value); }            
        }
        private ObjectId LinetypeId { get; set; }
        public FrmTopolineManager()
        {
            IncludeByBlockByLayer = false;
        }

        public DialogResult ShowDialog()
        {
            var dlg = new HostMgd.Windows.LinetypeDialog { IncludeByBlockByLayer = IncludeByBlockByLayer };
            // Only preselects when an id is known, and after Cancel the earlier LinetypeId is
            // kept.
            if (LinetypeId != ObjectId.Null) { dlg.Linetype = LinetypeId; }
            var res = dlg.ShowDialog();
            if (res == DialogResult.OK)
            {
                LinetypeId = dlg.Linetype;
            }

            return res;
        }

        private ObjectId LinetypeObjectId(string strName)
        {
            ObjectId resID = ObjectId.Null;
            if (string.IsNullOrEmpty(strName))
            {
                return resID;
            }
            // Any exception, for example when there is no active document, is caught, and the
            // method then returns ObjectId.Null or whatever id was already found.
            try
            {
                    Document doc = HostMgd.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                    using (Transaction tr = doc.TransactionManager.StartTransaction())
                    {
                        LinetypeTable ltt = (LinetypeTable)tr.GetObject(doc.Database.LinetypeTableId, OpenMode.ForRead);
                        // Linear scan with case-sensitive string equality; the first matching
                        // record wins.
                        foreach (ObjectId ltId in ltt)
                        {
                            LinetypeTableRecord ltr = (LinetypeTableRecord)tr.GetObject(ltId, OpenMode.ForRead);
                            if (ltr.Name == strName)
                            {
                                resID = ltId;
                                break;
                            }
                        }
                        tr.Commit();
                    }
                }
            catch { }

            return resID;
        }

        private string LinetypeName(ObjectId objId)
        {
            string resName = "";
            // If opening the record fails, the catch leaves the empty name as the result.
            try
            {
                Document doc = HostMgd.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    LinetypeTableRecord ltr = (LinetypeTableRecord)tr.GetObject(objId, OpenMode.ForRead);
                    if (ltr != null) { resName = ltr.Name; }
                    tr.Commit();
                }
            }
            catch { }

            return resName;
        }
    }
}
