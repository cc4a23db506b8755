using Microsoft.Win32;
using Teigha.DatabaseServices;
using ZenneRex.Forms;
using System.Windows.Forms;

namespace ZenneRex {
    /// <summary>
    /// Opens the editing forms modally. Each method returns quietly when the proxy yields no
    /// manager.
    /// </summary>
    class ZenneRex {
        GcProxy gcProxy;

        public ZenneRex() {
            gcProxy = new GcProxy();
        }

        public void EditSigns() {
            var dtp = gcProxy.GetDatabaseManager();
            if (dtp == null) return;
            var ds = new FrmEditSigns(dtp);
            ds.ShowDialog();
        }

        public void EditRules(string ruleName, DBObject selectedObject = null) {
            // Only the rule editor initialises the manager before requesting it.
            gcProxy.gcdtInitManager();
            var dtp = gcProxy.GetDatabaseManager();
            if (dtp == null) return;
            var dru = new FrmEditRules(ruleName, dtp, selectedObject);
            dru.ShowDialog();
        }

        public void EditDbRecord(string ruleName) {
            var dtp = gcProxy.GetDatabaseManager();
            if (dtp == null) return;
            var dru = new FrmEditDbRecord(ruleName, dtp);
            dru.ShowDialog();
        }

        public void EditGeotreePanel(string panelPath) {
            var dtp = gcProxy.GeotreeManager();
            if (dtp == null) return;
            var dru = new FormEditGeotree(dtp, panelPath);
            dru.ShowDialog();
        }
    }
}
