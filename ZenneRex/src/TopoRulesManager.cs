/*
 * Keeps the shared sign and rule lists in static fields, loads them from and saves them to two
 * text files in one data folder, and keeps names free of duplicates that differ only in case.
 * InitManager must run first. It sets the folder, creates the lists, loads them, copies each file
 * once to a .backup file and takes an in-memory snapshot of both lists. Insert adds an item or
 * merges it with the existing one of the same name, and nextSignName and nextRuleName produce free
 * names such as "X_1". RulesRestore puts back the snapshot taken by RulesBackup, and SaveData
 * writes the current lists and can reload the drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;

namespace ZenneRex
{
    public class TopoRulesManager
    {
        /// <summary>
        /// Folder prefix set by InitManager. File names are appended with no separator added, so it
        /// needs a trailing one, e.g. "C:\data\" + "topoplan.sgn".
        /// </summary>
        private static string strFolder = "";

        /// <summary>
        /// False until the first InitManager finishes. A later InitManager passes true to
        /// ReloadData, so a second call clears and rereads the lists instead of keeping them.
        /// </summary>
        private static bool IsInitialized = false;
        /// <summary>
        /// Live lists read by the editor code and by TopoSign.UsedInRules. ReloadData can replace
        /// them with new list objects from the serializers, so a reference taken earlier may no
        /// longer be the current list.
        /// </summary>
        public static List<TopoSign> CurrentSignsList = null;
        /// <summary>
        /// Copies taken by RulesBackup. RulesRestore moves them into the current lists and then
        /// empties them.
        /// </summary>
        public static List<TopoSign> BackupSignsList = null;
        public static List<TopoRule> CurrentRulesList = null;
        public static List<TopoRule> BackupRulesList = null;
        private const string strSignsFilename = @"topoplan.sgn";
        private const string strRulesFilename = @"topoplan.rul";

        /// <summary>
        /// Copies of the data files made by BackupData, which only creates them when absent.
        /// ReloadData reads these when bFromBackup is set.
        /// </summary>
        private const string strSignsFilenameBackup = @"topoplan.sgn.backup";
        private const string strRulesFilenameBackup = @"topoplan.rul.backup";

        /// <summary>
        /// Decides how Insert treats an item whose trimmed name already exists, ignoring case.
        /// Insert has no case for Skip, so Skip leaves the list unchanged and returns the name.
        /// </summary>
        public enum DublicateProcessMethod
        {
            Rename = 0,
            Skip = 1,
            Overwrite = 2
        }

        /// <summary>
        /// Loads the signs and rules of the data folder (again, once loaded before), keeps the
        /// first copy of both files and takes the in-memory backup that RulesRestore puts back.
        /// </summary>
        public static void InitManager(string strDataFolder)
        {
            strFolder = strDataFolder;
            // ??= keeps existing lists on a repeated call, so ReloadData can clear them.
            CurrentSignsList ??= new List<TopoSign>();
            CurrentRulesList ??= new List<TopoRule>();
            // On the first call this passes false, so a list that already holds items would be
            // kept rather than reread.
            ReloadData(IsInitialized);
            BackupData();
            // The snapshot is taken after loading, so RulesRestore returns to the state read from
            // disk.
            RulesBackup();
            IsInitialized = true;
        }

        /// <summary>
        /// Copies each data file to its .backup name only if that backup does not exist yet, so the
        /// backup holds the first version seen. One try covers both copies: an error on the signs
        /// file, such as a missing source, also skips the rules copy, and nothing is reported.
        /// </summary>
        private static void BackupData()
        {
            try
            {
                string strBackupFile = String.Format("{0}{1}", strFolder, strSignsFilenameBackup);
                string strSrcFile = String.Format("{0}{1}", strFolder, strSignsFilename);
                if (!File.Exists(strBackupFile))
                {
                    File.Copy(strSrcFile, strBackupFile);
                }

                strBackupFile = String.Format("{0}{1}", strFolder, strRulesFilenameBackup);
                strSrcFile = String.Format("{0}{1}", strFolder, strRulesFilename);
                if (!File.Exists(strBackupFile))
                {
                    File.Copy(strSrcFile, strBackupFile);
                }
            }
            catch { }
        }

        /// <summary>
        /// Loads signs, then rules, from the data files or from the .backup pair. A list is filled
        /// only when it is empty, so without bReload a list that already holds items is left as it
        /// is. bReload clears both lists first and also suppresses the loaded-count messages.
        /// Parsing runs under the invariant culture, so culture-dependent parsing inside the
        /// serializers does not follow the user's settings.
        /// </summary>
        public static void ReloadData(bool bReload = false, bool bFromBackup = false)
        {
            var oldCulture = System.Globalization.CultureInfo.CurrentCulture;
            //  Сделать culture интвариантным
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            try
            {
                // Both backup files must exist. If either is missing, the current lists stay
                // untouched, and the return still passes through finally, which restores the
                // culture.
                if (bFromBackup)
                {
                    if (!File.Exists(strFolder + strSignsFilenameBackup) ||
                        !File.Exists(strFolder + strRulesFilenameBackup))
                    {
                        MessageBox.Show("Резервная копия не найдена.");
                        return;
                    }
                }

                if (bReload)
                {
                    CurrentSignsList.Clear();
                    CurrentRulesList.Clear();
                }

                string strFilename = strFolder + (bFromBackup ? strSignsFilenameBackup : strSignsFilename);
                // After a reload with no file present, the list stays empty.
                if ((CurrentSignsList.Count == 0) && (File.Exists(strFilename)))
                {
                    TopoSignSerializerTopoplan ser = new TopoSignSerializerTopoplan();

                    // The list object is replaced rather than filled.
                    CurrentSignsList = ser.Load(strFilename);

                    if (!bReload)
                    {
                        GcUtilities.PrintAutocadMessage(string.Format("\nЗагружено {0} значков для правил топознаков.",
                            CurrentSignsList.Count));
                    }
                }

                strFilename = strFolder + (bFromBackup ? strRulesFilenameBackup : strRulesFilename);
                if ((CurrentRulesList.Count == 0) && (File.Exists(strFilename)))
                {
                    TopoRuleSerializerTopoplan ser = new TopoRuleSerializerTopoplan();

                    CurrentRulesList = ser.Load(strFilename);

                    if (!bReload)
                    {
                        GcUtilities.PrintAutocadMessage(string.Format("\nЗагружено {0} правил топознаков.",
                            CurrentRulesList.Count));
                    }
                }
            }
            catch (Exception ex)
            {
                // Whatever was loaded before the failure stays, so signs can be new while rules
                // are old; the error is shown.
                GcUtilities.ShowError(ex.Message);
                return;
            }
            finally
            {
                //  Чтобы при работе с .NET форматы даты/времени не изменялись на внутренние
                System.Globalization.CultureInfo.CurrentCulture = oldCulture;
            }

        }

        /// <summary>
        /// Writes both text files under the invariant culture. An error while writing signs is
        /// shown and skips the rules file and the drawing reload.
        /// </summary>
        public static void SaveData(bool bUpdateDrawing = true)
        {
            var oldCulture = System.Globalization.CultureInfo.CurrentCulture;
            //  Сделать culture интвариантным
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            try
            {
                TopoSignSerializerTopoplan serSgn = new TopoSignSerializerTopoplan();

                string strFilename = strFolder + strSignsFilename;
                // Save returns false when it catches its own error. That result becomes an
                // exception carrying the file name, so the catch can report it.
                if (!serSgn.Save(strFilename, CurrentSignsList))
                    throw new IOException(strFilename);

                TopoRuleSerializerTopoplan serRul = new TopoRuleSerializerTopoplan();

                strFilename = strFolder + strRulesFilename;
                if (!serRul.Save(strFilename, CurrentRulesList))
                    throw new IOException(strFilename);

                // Reached only after both files have been written.
                if (bUpdateDrawing)
                    GcProxy.gcdtReloadDb();
            }
            catch (Exception ex)
            {
                GcUtilities.ShowError(ex.Message);
                return;
            }
            finally
            {
                //  Чтобы при работе с .NET форматы даты/времени не изменялись на внутренние
                System.Globalization.CultureInfo.CurrentCulture = oldCulture;
            }
        }

        /// <summary>
        /// Returns strName if no rule has that name (ignoring case), otherwise tries strName_1,
        /// strName_2 and so on. Example: with rules "Road" and "ROAD_1", it tests "Road" (taken)
        /// and "Road_1" (taken, since case is ignored), then returns "Road_2". The suffix always
        /// goes onto the original name, never onto the last candidate.
        /// </summary>
        public static string nextRuleName(string strName)
        {
            string strNextName = strName;
            if (CurrentRulesList == null)
            {
                return strNextName;
            }

            int i = 0;
            while(true)
            {
                // Проверим уникальность strNextName
                if (!CurrentRulesList.Any(x => x.Name.ToUpper() == strNextName.ToUpper()))
                {
                    break;
                }
                i++;
                strNextName = string.Format("{0}_{1}", strName, i);
            }

            return strNextName;
        }

        /// <summary>
        /// Same search over the sign list. TopoSign.Name calls it from its setter when
        /// CanGenerateNextName is on.
        /// </summary>
        public static string nextSignName(string strName)
        {
            string strNextName = strName;
            if (CurrentSignsList == null)
            {
                return strNextName;
            }

            int i = 0;
            while (true)
            {
                // Проверим уникальность strNextName
                if (!CurrentSignsList.Any(x => x.Name.ToUpper() == strNextName.ToUpper()))
                {
                    break;
                }
                i++;
                strNextName = string.Format("{0}_{1}", strName, i);
            }

            return strNextName;
        }

        /// <summary>
        /// Compares upper-cased names without trimming sign.Name. Insert trims the name before
        /// calling.
        /// </summary>
        public static bool IsExists(TopoSign sign)
        {
            return CurrentSignsList.Any(x => (x.Name.ToUpper() == sign.Name.ToUpper()));
        }

        /// <summary>
        /// Trims only the incoming name. Stored names are compared as they are.
        /// </summary>
        public static bool IsExists(TopoRule rule)
        {
            return CurrentRulesList.Any(x => (x.Name.ToUpper() == rule.Name.Trim().ToUpper()));
        }

        /// <summary>
        /// Returns the name the sign ends up under, or null for a null sign.
        /// </summary>
        public static string Insert(TopoSign sign, DublicateProcessMethod processMethod = DublicateProcessMethod.Overwrite)
        {
            if (sign == null)
                return null;
            // If the incoming sign already has CanGenerateNextName on, this assignment goes
            // through nextSignName. A clashing name is then suffixed here, and the sign is added
            // as new.
            sign.Name = sign.Name.Trim();
            string strAddedName = sign.Name;
            if (!IsExists(sign))
            {
                // Дубликатов не найдено, можно просто добавлять
                sign.CanGenerateNextName = true;
                CurrentSignsList.Add(sign);
            }
            else
            {
                switch (processMethod)
                {
                    case DublicateProcessMethod.Rename:
                        // Найдем все значки с похожим именем
                        List<TopoSign> similarSigns = CurrentSignsList.Where(x => x.Name.ToUpper().StartsWith(sign.Name.ToUpper())).ToList();
                        foreach(var curSign in similarSigns)
                        {
                            // Проверим все ли данные совпадают. Если да, то просто вернем существующий
                            sign.Name = curSign.Name;
                            if (curSign.Equals(sign))
                                return curSign.Name;
                        }

                        // Придумаем свободное имя
                        strAddedName = nextSignName(strAddedName);
                        sign.Name = strAddedName;
                        sign.CanGenerateNextName = true;
                        CurrentSignsList.Add(sign);
                        break;
                    case DublicateProcessMethod.Overwrite:
                        // Uses the same upper-case match as IsExists. The existing object is
                        // updated in place and keeps its own name and CanGenerateNextName flag.
                        TopoSign signToOverwrite =
                            CurrentSignsList.Find(x => x.Name.ToUpper() == sign.Name.ToUpper());
                        signToOverwrite.Description = sign.Description;
                        signToOverwrite.Bound = sign.Bound;
                        // The old component list is emptied, then the incoming list object itself
                        // is assigned, so both signs now hold the same list.
                        signToOverwrite.Components.Clear();
                        signToOverwrite.Components = sign.Components;
                        break;
                }
            }

            return strAddedName;
        }

        /// <summary>
        /// Works like the sign overload, except that Rename does not look for an identical existing
        /// rule. It adds the rule under a free name.
        /// </summary>
        public static string Insert(TopoRule rule, DublicateProcessMethod processMethod = DublicateProcessMethod.Overwrite)
        {
            if (rule == null)
                return null;

            rule.Name = rule.Name.Trim();
            string strAddedName = rule.Name;
            if (!IsExists(rule))
            {
                // Дубликатов не найдено, можно просто добавлять
                rule.CanGenerateNextName = true;
                CurrentRulesList.Add(rule);
            }
            else
            {
                switch (processMethod)
                {
                    case DublicateProcessMethod.Rename:
                        // Придумаем свободное имя
                        strAddedName = nextRuleName(strAddedName);
                        rule.Name = strAddedName;
                        rule.CanGenerateNextName = true;
                        CurrentRulesList.Add(rule);
                        break;
                    case DublicateProcessMethod.Overwrite:
                        TopoRule ruleToOverwrite =
                            CurrentRulesList.Find(x => x.Name.ToUpper() == rule.Name.ToUpper());
                        ruleToOverwrite.Description = rule.Description;
                        ruleToOverwrite.GraphViews.Clear();
                        ruleToOverwrite.GraphViews = rule.GraphViews;
                        break;
                }
            }
            return strAddedName;
        }

        /// <summary>
        /// Builds new TopoRule and TopoSign objects from each current item, so replacing items in
        /// the current lists does not touch the snapshot. The current lists must exist, and
        /// InitManager calls this after loading them.
        /// </summary>
        public static void RulesBackup()
        {
            if(BackupRulesList == null)
            {
                BackupRulesList = new List<TopoRule>();
            }
            BackupRulesList.Clear();
            foreach(TopoRule r in CurrentRulesList)
            {
                BackupRulesList.Add(new TopoRule(r, r.Name, false));
            }
            if(BackupSignsList == null)
            {
                BackupSignsList = new List<TopoSign>();
            }
            BackupSignsList.Clear();
            foreach (TopoSign s in CurrentSignsList)
            {
                BackupSignsList.Add(new TopoSign(s));
            }
        }

        /// <summary>
        /// Moves the backup objects themselves, without copying them again, into the current list
        /// objects, so references to those lists stay valid. The backups are then emptied but not
        /// nulled, so a second restore without a new RulesBackup leaves both current lists empty.
        /// </summary>
        public static void RulesRestore()
        {
            if(BackupRulesList == null || BackupSignsList == null)
            {
                return;
            }

            CurrentRulesList.Clear();
            foreach (var item in BackupRulesList)
            {
                // Set so that later renames of restored items pick free names. The TopoSign copy
                // constructor creates copies with this flag off.
                item.CanGenerateNextName = true;
                CurrentRulesList.Add(item);
            }
            BackupRulesList.Clear();

            CurrentSignsList.Clear();
            foreach (var item in BackupSignsList)
            {
                item.CanGenerateNextName = true;
                CurrentSignsList.Add(item);
            }
            BackupSignsList.Clear();
        }
    }
}
