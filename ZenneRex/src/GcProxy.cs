using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GcIfcManager;

namespace ZenneRex
{
    /// <summary>
    /// The plug-in's bridge to the product's native core. The static members are the core's
    /// functions; strings cross as BSTRs. The instance members hand the editors the managers they
    /// work on.
    /// </summary>
    public class GcProxy
    {
        [DllImport(GcSettings.UnmanagedLibraryName)]
        public static extern IntPtr gcdtGetDataPath();

        [DllImport(GcSettings.UnmanagedLibraryName)]
        public static extern IntPtr gcdtRegistryProductKey();

        [DllImport(GcSettings.UnmanagedLibraryName)]
        public static extern void gcdtReloadDb();

        [DllImport(GcSettings.UnmanagedLibraryName)]
        public static extern void gcdtReloadGeotree();

        [DllImport(GcSettings.UnmanagedLibraryName)]
        public static extern void gcdtPickTopolineRule(IntPtr unmanagedObject, out IntPtr bstrRuleName);

        [DllImport(GcSettings.UnmanagedLibraryName)]
        public static extern void gcdtSetTopolineRule(IntPtr unmanagedObject, IntPtr bstrRuleName);

        /// <summary>
        /// Returns the object id of a preview topoline drawn by the rule, or 0 when none is made.
        /// </summary>
        [DllImport(GcSettings.UnmanagedLibraryName)]
        public static extern IntPtr gcdtCreatePreviewTopoline(IntPtr bstrRuleName);

        [DllImport(GcSettings.UnmanagedLibraryName)]
        public static extern bool isLinuxOS();

        /// <summary>
        /// Loads the rules manager from the product's data folder.
        /// </summary>
        public void gcdtInitManager()
        {
            TopoRulesManager.InitManager(Marshal.PtrToStringBSTR(gcdtGetDataPath()));
        }

        /// <summary>
        /// The loaded rules manager; it is loaded first when no command has loaded it yet.
        /// </summary>
        public TopoRulesManager GetDatabaseManager()
        {
            if (TopoRulesManager.CurrentRulesList == null)
                gcdtInitManager();
            return TopoRulesManager.CurrentRulesList == null ? null : new TopoRulesManager();
        }

        /// <summary>
        /// The state of the open geotree panel.
        /// </summary>
        public List<GeotreeRecord> GeotreeManager()
        {
            return GeotreeRecord.GeotreeManager.CurrentPanel;
        }
    }
}
