/*
 * Base form that saves a dialog's position, size and window state, plus any named values, under a
 * per-user registry key built from a product key and the dialog's DialogName. The constructor
 * fetches the product key once from GcProxy. While that key is empty or its lookup threw, or while
 * DialogName is empty, every save and load method returns without touching the registry.
 * Subclasses set DialogName, call LoadDialogData to restore the layout and SaveDialogData to store
 * it.
 */
using Microsoft.Win32;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ZenneRex.Forms
{
    public class BaseGeonicsForm : Form
    {
        /// <summary>
        /// Prefix of the registry path; it stays null when the constructor's lookup throws.
        /// </summary>
        private string strRegProductKey;
        private IContainer components = null;

        public string DialogName { get; set; }
 
        public BaseGeonicsForm()
        {
            InitializeComponent();

            this.DialogName = "";
            try
            {
                // The native call returns a BSTR pointer, which is converted to a managed string.
                // Any exception is swallowed, so the form still opens but saves and loads nothing.
                strRegProductKey = Marshal.PtrToStringBSTR(GcProxy.gcdtRegistryProductKey());
            }
            catch
            { }
        }

        protected void ShowHelp(string strHelp)
        {
            GcUtilities.ShowHelp(Handle, strHelp);
        }

        public virtual void SaveDialogData()
        {
            if (DialogName == "") { return; }
            if (string.IsNullOrEmpty(strRegProductKey)) { return; }

            // For example, product key "P" and DialogName "Opts" give
            // HKEY_CURRENT_USER\PTopoEditor\Opts. The product key sits directly in front of
            // TopoEditor, with no separator.
            string strPath = string.Format(@"{0}\{1}TopoEditor\{2}", Registry.CurrentUser.Name, strRegProductKey, DialogName);
            // Int values are written as DWORD, which is what the (int) casts in LoadDialogData
            // expect. A minimized dialog stands off screen, so its normal bounds are kept.
            var bounds = WindowState == FormWindowState.Minimized ? RestoreBounds : Bounds;
            Registry.SetValue(strPath, "LocX", bounds.X);
            Registry.SetValue(strPath, "LocY", bounds.Y);
            Registry.SetValue(strPath, "SizeWidth", bounds.Width);
            Registry.SetValue(strPath, "SizeHeight", bounds.Height);
            Registry.SetValue(strPath, "WindowState", (int)WindowState);
        }
        public virtual void SaveDialogData(string strName, object value)
        {
            if (DialogName == "") { return; }
            if (string.IsNullOrEmpty(strRegProductKey)) { return; }

            string strPath = string.Format(@"{0}\{1}TopoEditor\{2}", Registry.CurrentUser.Name, strRegProductKey, DialogName);
            Registry.SetValue(strPath, strName, value);
        }
        public virtual bool LoadDialogData()
        {
            if (DialogName == "") { return false; }
            if (string.IsNullOrEmpty(strRegProductKey)) { return false; }

            string strPath = string.Format(@"{0}\{1}TopoEditor\{2}", Registry.CurrentUser.Name, strRegProductKey, DialogName);
            // A missing key makes Registry.GetValue return null, so the load ends with false
            // before anything is applied. A missing value name inside an existing key yields the
            // form's current value instead.
            object tmp = Registry.GetValue(strPath, "LocX", Location.X); if (tmp == null) { return false; }
            int x = (int)tmp;
            tmp = Registry.GetValue(strPath, "LocY", Location.Y); if (tmp == null) { return false; }
            int y = (int)tmp;

            Location = new System.Drawing.Point(x, y);

            tmp = Registry.GetValue(strPath, "SizeWidth", Size.Width); if (tmp == null) { return false; }
            int width = (int)tmp;
            tmp = Registry.GetValue(strPath, "SizeHeight", Size.Height); if (tmp == null) { return false; }
            int height = (int)tmp;

            Size = new System.Drawing.Size(width, height);

            tmp = Registry.GetValue(strPath, "WindowState", (int)WindowState); if (tmp == null) { return false; }
            WindowState = (FormWindowState)tmp;
            // A dialog saved while minimized is reopened in the normal state instead.
            if (WindowState == FormWindowState.Minimized)
            {
                WindowState = FormWindowState.Normal;
            }

            return true;
        }
        public virtual object LoadDialogData(string strName)
        {
            if (DialogName == "") { return null; }
            if (string.IsNullOrEmpty(strRegProductKey)) { return null; }

            string strPath = string.Format(@"{0}\{1}TopoEditor\{2}", Registry.CurrentUser.Name, strRegProductKey, DialogName);
            // Returns null when either the key or the named value is absent.
            return Registry.GetValue(strPath, strName, null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseGeonicsForm));
            this.SuspendLayout();
            // 
            // BaseGeonicsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(933, 519);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "BaseGeonicsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BaseGeonicsForm";
            this.ResumeLayout(false);

        }
    }
}
