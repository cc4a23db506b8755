/*
 * Opens the plugin's modal editors for topographic signs, rules, database records and geotree
 * panels through a GcProxy created per instance. Each method first gets a manager from the proxy
 * and returns silently when it is null, then shows its form and disposes it after it closes.
 */
using Microsoft.Win32;
using Teigha.DatabaseServices;
using ZenneRex.Forms;
using System.Windows.Forms;

namespace ZenneRex {
    public class ZenneRex {
        GcProxy gcProxy;

        public ZenneRex() {
            gcProxy = new GcProxy();
        }

        public void EditSigns() {
            var manager = gcProxy.GetDatabaseManager();
            if (manager == null) return;
            using var form = new FrmEditSigns(manager);
            form.ShowDialog();
        }

        public void EditRules(string ruleName, DBObject selectedObject = null) {
            // gcdtInitManager runs before the manager is fetched here, unlike in the other
            // editors.
            gcProxy.gcdtInitManager();
            var manager = gcProxy.GetDatabaseManager();
            if (manager == null) return;
            // The form receives this object together with the rule name and the optional picked
            // object.
            using var form = new FrmTopoRuleTreeEditor(this, ruleName, selectedObject);
            form.ShowDialog();
        }

        public void EditDbRecord(string ruleName) {
            var manager = gcProxy.GetDatabaseManager();
            if (manager == null) return;
            // The tables are read from their files each time, so an edit left with Cancel is not kept.
            TopoLineDatabase.Database.LoadData(); TopoPointDatabase.Database.LoadData(); TopoAreaDatabase.Database.LoadData();
            // The line, point and area tables are searched in that order and the first match wins,
            // so a code found in more than one table opens the line record.
            TopoplanDatabaseRecord rec = TopoLineDatabase.Database.Record(ruleName) ?? TopoPointDatabase.Database.Record(ruleName) ?? TopoAreaDatabase.Database.Record(ruleName);
            if (rec == null) { GcUtilities.ShowError($"Топознак с кодом \"{ruleName}\" не найден."); return; }
            using var form = new FrmEditTopoplanDbRecord(rec);
            form.ShowDialog();
        }

        public void EditGeotreePanel(string panelPath) {
            var panel = gcProxy.GeotreeManager();
            if (panel == null) return;
            // The panel is first loaded into the static geotree manager, and the form, which takes
            // no arguments, works on what was loaded. A failed load ends the command without a
            // message.
            if (!GeotreeRecord.GeotreeManager.LoadPanel(panelPath, false)) return;
            using var form = new FrmEditGeotree();
            form.ShowDialog();
        }
    }
}
