/*
 * Keeps a tree of commands for one panel. Each node holds a name, a command, a layer, an icon and
 * a help page, with a parent link and an ordered child list. The nested static manager holds the
 * open panel as a list of top-level nodes plus its name and file name. Loading rebuilds parent
 * links from the level number at the start of each semicolon-separated line. Saving writes each
 * top-level node, which then writes its children, indented by tabs. Inserting, moving and deleting
 * all work on a node's sibling list: the panel list for top-level nodes, otherwise the parent's
 * child list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ZenneRex
{
	/// <summary>
	/// A node of the panel tree. A node without a parent sits in GeotreeManager.CurrentPanel, and
	/// every other node sits in its parent's ChildRecords.
	/// </summary>
	public class GeotreeRecord
	{
        /// <summary>
        /// Static state and operations for the single open panel; every method here reads or
        /// changes CurrentPanel, so there is one panel at a time.
        /// </summary>
        public static class GeotreeManager
        {
            /// <summary>
            /// Top-level nodes in display and file order. LoadPanel clears and refills it, and
            /// InsertRecord, MoveRecord and Delete edit it in place when the node has no parent.
            /// </summary>
            public static List<GeotreeRecord> CurrentPanel = new List<GeotreeRecord>();

            /// <summary>
            /// LoadPanel and SavePanel set this together with CurrentPanelFilename; it is the file
            /// name without its extension, e.g. roads for a file roads.ttd.
            /// </summary>
            public static string CurrentPanelName = "";
            /// <summary>
            /// An empty value makes SavePanel ask for a file name.
            /// </summary>
            public static string CurrentPanelFilename = "";

            /// <summary>
            /// Joins the icon file path and the icon name in the fifth field of a line, as
            /// path::/name. LoadPanel splits at the first occurrence, and Save writes the separator
            /// only when IconPath is not empty.
            /// </summary>
            public const string IconPathSeparator = "::/";

            /// <summary>
            /// Reads a .ttd file in code page 1251, one record per line as
            /// level;name;command[;layer;icon;help]. An empty or missing strFilename opens a file
            /// dialog instead. Cancelling that dialog returns false before CurrentPanel is cleared,
            /// so the open panel stays as it was.
            /// </summary>
            public static bool LoadPanel(string strFilename = "", bool askSaving = true)
            {
                // The prompt appears only when the open panel has records. Answering Yes saves
                // before the panel is replaced, and SavePanel itself asks for a file when none is
                // set.
                if (askSaving)
                { 
                    if(CurrentPanel.Count > 0)
                        if (MessageBox.Show("Сохранить изменения в текущей вкладке?", "Сохранение изменений", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            SavePanel();
                }

                // A missing file is handled like no name: the user picks a file instead of getting
                // an error.
                if ((strFilename == "") || (!File.Exists(strFilename)))
                {
                    var dlg = new OpenFileDialog();
                    dlg.Filter = "Файлы геодерева (*.ttd)|*.ttd";
                    if (dlg.ShowDialog() != DialogResult.OK)
                        return false;
                    
                    // A name from the dialog that does not exist returns false and leaves the open
                    // panel untouched.
                    if(!File.Exists(dlg.FileName))
                        return false;

                    CurrentPanelFilename = dlg.FileName;
                    CurrentPanelName     = Path.GetFileNameWithoutExtension(CurrentPanelFilename);

                    strFilename = CurrentPanelFilename;
                }
                else
                {
                    CurrentPanelFilename = strFilename;
                    CurrentPanelName     = Path.GetFileNameWithoutExtension(CurrentPanelFilename);
                }

                // Only now is the old panel dropped, after an existing file has been chosen.
                CurrentPanel.Clear();
                Encoding encoding = Encoding.GetEncoding(1251);
                FileStream fSt = new FileStream(strFilename, FileMode.Open, FileAccess.Read);
                StreamReader reader = new StreamReader(fSt, encoding);

                // -1 marks that no record has been read yet. The first record's level becomes the
                // reference level, and that record goes to the top of the panel.
                int nPrevLevel = -1;
                GeotreeRecord prevrec = null;

                try
                {
                    do  
                    {
                        // ReadLine gives null at the end of the stream, and the ?. turns that into
                        // a skipped line. Trim also strips the leading tabs that Save writes, so
                        // nesting comes only from the level numbers, not from the indentation.
                        string line = reader.ReadLine()?.Trim();
                        if(!string.IsNullOrEmpty(line))
                        {
                            string[] fields = line.Split(';');
                            // Lines with a single field, i.e. no semicolon, are skipped without a
                            // message.
                            if (fields.Length >= 2)
                            {
                                GeotreeRecord rec = new GeotreeRecord();

                                // Fields past the sixth are read but ignored by the switch. A line
                                // with only level and name keeps the constructor's defaults for
                                // the rest.
                                for (int i = 0; i < fields.Length; i++)
                                {
                                    string field = fields[i];
                                    switch (i)
                                    {
                                        case 0: // уровень
                                            {
                                                // A non-numeric level throws FormatException, which
                                                // the catch below shows. Reading stops there, the
                                                // records before it stay in the panel, and the
                                                // method still returns true.
                                                rec.TreeLevel = Convert.ToInt32(field);
                                                // The parent comes from comparing this level with
                                                // the previous line's. For levels 1, 2, 2, 1 on
                                                // lines A, B, C, D: A is top level; B is deeper, so
                                                // its parent is A; C is equal, so it shares B's
                                                // parent A; D is shallower, so the walk starts at
                                                // C's parent A and steps once to A's parent, null,
                                                // making D top level. A deeper level becomes a child
                                                // of the previous line whatever the size of the
                                                // jump.
                                                if (nPrevLevel == -1)
                                                    nPrevLevel = rec.TreeLevel;
                                                else if (nPrevLevel == rec.TreeLevel)
                                                    rec.ParentRecord = prevrec.ParentRecord;
                                                else if (nPrevLevel < rec.TreeLevel)
                                                    rec.ParentRecord = prevrec;
                                                else if (nPrevLevel > rec.TreeLevel)
                                                {
                                                    // Each level stepped up moves one ancestor up,
                                                    // starting from the previous record's parent. The
                                                    // walk stops early at null, so a level shallower
                                                    // than the first record still lands at top level.
                                                    GeotreeRecord ancestor = prevrec.ParentRecord;

                                                    while (nPrevLevel > rec.TreeLevel && (ancestor != null))
                                                    {
                                                        nPrevLevel--;
                                                        ancestor = ancestor.ParentRecord;
                                                    }
                                                    rec.ParentRecord = ancestor;
                                                }


                                                // Records are appended in file order, so sibling
                                                // order in the tree matches line order in the file.
                                                if (rec.ParentRecord == null)
                                                    CurrentPanel.Add(rec);
                                                else
                                                    rec.ParentRecord.ChildRecords.Add(rec);

                                                // The next line is compared against this record, not
                                                // against its parent.
                                                prevrec = rec;
                                                nPrevLevel = rec.TreeLevel;
                                            }
                                            break;
                                        case 1: // name
                                            rec.Name = field;
                                            break;
                                        case 2: // command
                                            rec.Command = field;
                                            break;
                                        case 3: // slayer
                                            rec.LayerName = field;
                                            break;
                                        case 4: // icon
                                            {
                                                // Example: the field icons\road.ico::/road gives
                                                // IconPath icons\road.ico and IconName road. A field
                                                // without the separator sets only IconName and keeps
                                                // the empty IconPath from the constructor.
                                                if (field.Contains(IconPathSeparator))
                                                {
                                                    int sep = field.IndexOf(IconPathSeparator);
                                                    rec.IconPath = field.Substring(0, sep);
                                                    rec.IconName = field.Substring(sep + GeotreeRecord.GeotreeManager.IconPathSeparator.Length);
                                                }
                                                else
                                                    rec.IconName = field;
                                            }                    
                                            break;
                                        case 5: // helpPage
                                            rec.HelpPage = field;
                                            break;
                                    }
                                }
                            }
                        }
                    } while (!reader.EndOfStream);
                }
                catch (SystemException e)
                {
                    // Errors are only shown; the method still returns true with whatever was read.
                    GcUtilities.ShowError(e.Message);
                }
                finally
                {
                    reader.Close();
                    fSt.Close();
                }
                return true;
            }

            /// <summary>
            /// Writes the open panel in code page 1251. A dialog asks for the target when
            /// askFilename is set or no file name is known; cancelling it writes nothing and keeps
            /// the old name.
            /// </summary>
            public static void SavePanel(bool askFilename = false)
            {
                if (askFilename || string.IsNullOrEmpty(CurrentPanelFilename))
                {
                    var dlg = new SaveFileDialog();
                    dlg.Filter = "Файлы геодерева (*.ttd)|*.ttd";
                    if (dlg.ShowDialog() != DialogResult.OK)
                        return;
                    
                    CurrentPanelFilename = dlg.FileName;

                    CurrentPanelName = Path.GetFileNameWithoutExtension(CurrentPanelFilename);
                }

                // The previous panel file is kept beside it with the extension .bak. Any older
                // backup is removed first, because File.Copy with two arguments does not
                // overwrite.
                string fileBak = Path.ChangeExtension(CurrentPanelFilename, ".bak");
                // clear backup file if exists
                if(System.IO.File.Exists(fileBak))
                    System.IO.File.Delete(fileBak);
                if (System.IO.File.Exists(CurrentPanelFilename)) // move old file to backup
                {
                    System.IO.File.Copy(CurrentPanelFilename, fileBak);
                    System.IO.File.Delete(CurrentPanelFilename);
                }

                Encoding encoding       = Encoding.GetEncoding(1251);
                // FileMode.CreateNew throws IOException if the file exists, which the deletion
                // above prevents. The stream is opened before the try, so an error here is not
                // caught by it.
                FileStream fSt          = new FileStream(CurrentPanelFilename, FileMode.CreateNew);
                StreamWriter writer     = new StreamWriter(fSt, encoding);

                try
                {
                    // Only top-level records are written here; each one's Save writes its subtree
                    // recursively.
                    foreach (var gr in CurrentPanel)
                        gr.Save(writer);
                }
                catch (SystemException e)
                {
                    // A write error is shown and the file stays as far as it got, while the .bak
                    // still holds the previous version.
                    GcUtilities.ShowError(e.Message);
                }
                finally
                {
                    writer.Close();
                    fSt.Close();
                }
            }

            /// <summary>
            /// Inserts a copy of newRecord (with its subtree when insertAllChilds is set) as a
            /// sibling of insertBefore. The level is nStartLevel if given, else insertBefore's
            /// level, else StartTreeLevel. The copy goes before insertBefore. A null insertBefore
            /// appends at top level.
            /// </summary>
            public static GeotreeRecord InsertRecord( GeotreeRecord insertBefore, GeotreeRecord newRecord, 
                                                      bool insertAllChilds, int nStartLevel = -1)
            {
                // assign tree level
                var level = nStartLevel == -1 ? StartTreeLevel : nStartLevel;
                // An explicit nStartLevel wins. Otherwise the copy takes insertBefore's level, and
                // StartTreeLevel only when there is no insertBefore. Example: nStartLevel -1 with
                // insertBefore at level 3 gives 3; no insertBefore with the first panel record at
                // level 1 gives 1.
                if(nStartLevel == -1 && insertBefore != null)
                    level = insertBefore.TreeLevel;

                // The constructor copies newRecord's fields and, with insertAllChilds, its
                // subtree, with levels counting up from level. newRecord itself is not placed in
                // the tree.
                GeotreeRecord insertedRecord = new GeotreeRecord(newRecord, insertAllChilds, level);
                // This overrides the parent the constructor took from newRecord, so the copy is a
                // sibling of insertBefore. With no insertBefore, the copy becomes top level.
                insertedRecord.ParentRecord = insertBefore?.ParentRecord;

                if (insertBefore == null)
                    GeotreeManager.CurrentPanel.Add(insertedRecord);
                else // search parent of the record
                {
                    if (insertBefore.ParentRecord == null) // на верхнем уровне дерева
                    {
                        // insertBefore must be in this list; otherwise IndexOf gives -1 and Insert
                        // throws ArgumentOutOfRangeException.
                        int indx = GeotreeManager.CurrentPanel.IndexOf(insertBefore);
                        GeotreeManager.CurrentPanel.Insert(indx, insertedRecord);
                    }
                    else
                    {
                        // The copy takes insertBefore's index, which pushes insertBefore and the
                        // later siblings one place down.
                        int indx = insertBefore.ParentRecord.ChildRecords.IndexOf(insertBefore);
                        insertBefore.ParentRecord.ChildRecords.Insert(indx, insertedRecord);
                    }
                }
                return insertedRecord;
            }

            /// <summary>
            /// The level at which top-level records sit, taken from the first one. An empty panel
            /// starts at 1, and -1 comes back only if the list itself is null.
            /// </summary>
            public static int StartTreeLevel
            {
                get
                {
                    if(CurrentPanel == null)
                        return -1;
                    return CurrentPanel.Count == 0 ? 1 :CurrentPanel.First().TreeLevel;
                }
            }

            /// <summary>
            /// Swaps a record with its neighbour in its own sibling list. It changes neither the
            /// parent nor TreeLevel, so a record cannot leave its branch this way.
            /// </summary>
            internal static void MoveRecord(GeotreeRecord record, bool bUp) 
            {
                if (record == null)
                    return;

                List<GeotreeRecord> records = record.ParentRecord == null ? CurrentPanel : record.ParentRecord.ChildRecords;

                // Example moving down: in [A, B, C], A has index 0; after Remove the list is [B,
                // C], and Insert at 1 gives [B, A, C]. Moving up from index 2 removes the record
                // and reinserts it at 1.
                int indx = records.IndexOf(record);
                if(bUp)
                {
                    // The first sibling cannot move up and the last cannot move down; both calls
                    // do nothing.
                    if (indx == 0)
                        return;
                    records.Remove(record);
                    records.Insert(indx - 1, record);
                }
                else // down
                {
                    if (records.Last() == record)
                        return;
                    records.Remove(record);
                    records.Insert(indx + 1, record);
                }
            }
        }

        /// <summary>
        /// A fresh record has the default name, empty strings for the other text fields, no parent,
        /// no children and TreeLevel 0. Setting IconPath to an empty string goes through its
        /// setter, which also clears the image editor's static path.
        /// </summary>
        public GeotreeRecord()
		{
            ChildRecords = new List<GeotreeRecord>();

            Name      = "Новая команда";
            Command   = "";
            LayerName = "";
            IconName  = "";
            IconPath  = "";
            HelpPage  = "";
        }
        /// <summary>
        /// Copies rec into a new record at level nStartTreeLevel. A null rec gives a default record
        /// at that level with the given parent.
        /// </summary>
        public GeotreeRecord(GeotreeRecord rec, bool insertAllChilds, int nStartTreeLevel, GeotreeRecord parentRecord = null)
        {
            ChildRecords = new List<GeotreeRecord>();
            TreeLevel = nStartTreeLevel;
            ParentRecord = parentRecord;

            if (rec == null)
            {
                Name      = "Новая команда";
                Command   = "";
                LayerName = "";
                IconName  = "";
                IconPath  = "";
                HelpPage  = "";
                return;
            }
            
            Name      = rec.Name;
            Command   = rec.Command;
            LayerName = rec.LayerName;
            // IconPath is assigned before IconName, as in LoadPanel, because its setter replaces
            // IconName.
            IconPath  = rec.IconPath;
            IconName  = rec.IconName;
            HelpPage  = rec.HelpPage;

            // Without an explicit parent, the copy keeps rec's parent but is not added to that
            // parent's ChildRecords. Callers such as InsertRecord put it into a list themselves.
            if (parentRecord == null)
                ParentRecord = rec.ParentRecord;
        
            // Each child copy gets one level more and this copy as parent. A subtree copied at
            // level 2 has its children at 3 and grandchildren at 4, whatever levels the source
            // used.
            if (insertAllChilds)
                foreach(var c in rec.ChildRecords)
                    ChildRecords.Add(new GeotreeRecord(c, insertAllChilds, nStartTreeLevel + 1, this));
        }        

        /// <summary>
        /// Set only inside this class, by LoadPanel from the file and by the copy constructor.
        /// MoveRecord and Delete leave it unchanged.
        /// </summary>
        [Category("Общее")]
        [DisplayName("Уровень геодерева")]
        [Description("На каком уровне дерева находится команда")]
        [PropertyOrder(0)]
        public int TreeLevel {get; private set; }

        [Category("Команда геодерева")]
        [DisplayName("Название")]
        [Description("Название команды. Поле обязательно для ввода!")]
        [PropertyOrder(0)]
        public string Name { get; set; }
        
        [Category("Команда геодерева")]
        [DisplayName("Команда")]
        [Description("Команда платформы, которая будет выполнена. Поле обязательно для ввода!")]
        [PropertyOrder(1)]
        public string Command { get; set; }

        [Category("Команда геодерева")]
        [DisplayName("Слой")]
        [Description("Название слоя. Например, на каком слое будет отображен топознак, который будет создан этой командой.")]
        [PropertyOrder(2)]
        public string LayerName { get; set; }

        [Category("Команда геодерева")]
        [DisplayName("Иконка")]
        [Description("Название иконки. По-умолчанию берется из файла иконок, поставляемом с приложением.")]
        [PropertyOrder(3)]
        [Editor(typeof(ImageSelectorTypeEditor), typeof(UITypeEditor))]
        public string IconName { get; set; }

        /// <summary>
        /// Starts null; both constructors then set it to a string through the property.
        /// </summary>
        private string _IconPath;

        [Category("Команда геодерева")]
        [DisplayName("Иконка (путь к файлу)")]
        [Description("Путь к файлу иконки. Актуально в первую очередь для пользовательских команд.")]
        [PropertyOrder(4)]
        [Editor(typeof(FileSelectorTypeEditor), typeof(UITypeEditor))]
        public string IconPath
        {
            get => _IconPath;
            set
            {
                // Assigning the same value returns early, so IconName and the editor path change
                // only on a real change.
                if (_IconPath == value)
                    return;

                _IconPath = value;
                // This is one static value shared by all records, so it holds the path of
                // whichever record last changed its IconPath.
                ImageSelectorTypeEditor.FilePath = value;
                // Clearing the path keeps the current IconName.
                if (value == "")
                    return;

                // The test is a case-insensitive substring match on the extension. Example:
                // icons\Road.ICO sets IconName to Road, while a path ending in .png sets it to an
                // empty string.
                bool isIconPath = Path.GetExtension(value).ToLower().Contains("ico");
                IconName = isIconPath ? Path.GetFileNameWithoutExtension(value) : "" ;
            }
        }

        [Category("Команда геодерева")]
        [DisplayName("Помощь")]
        [Description("Ссылка на страничку помощи.")]
        [PropertyOrder(5)]
        public string HelpPage { get; set; }

        /// <summary>
        /// Writes one line per record and then its children depth-first, each nesting depth
        /// prefixed by one more tab. Example: a level-2 child of a top-level record, named Well
        /// with command WELL and no other fields, is written as a tab followed by 2;Well;WELL; .
        /// </summary>
        private void Save(StreamWriter writer, int nTabCount = 0)
        {
            string line = "";
            for (int i = 0; i < nTabCount; i++)
                line += "\t";
            
            line += String.Format("{0};{1};{2};", TreeLevel, Name, Command);
            // The last three fields are written only when layer, icon name or help is set; an
            // IconPath with an empty IconName does not trigger them. Without them the line ends in
            // a semicolon, which LoadPanel reads back as an empty fourth field, giving an empty
            // LayerName.
            if( !string.IsNullOrEmpty(LayerName) || !string.IsNullOrEmpty(IconName) || !string.IsNullOrEmpty(HelpPage) )
            {
                // Path and name are joined with the separator only when a path is set, which
                // matches how LoadPanel splits the field.
                string iconField = string.IsNullOrEmpty(IconPath) ? IconName : (IconPath + GeotreeRecord.GeotreeManager.IconPathSeparator + IconName);
                line += String.Format("{0};{1};{2}", LayerName, iconField, HelpPage);
            }

            writer.WriteLine(line);

            foreach (GeotreeRecord geoRec in ChildRecords)
                geoRec.Save(writer, nTabCount + 1);
        }

        /// <summary>
        /// Detaches the record from its sibling list and empties its child list, which drops the
        /// whole subtree from the panel. ParentRecord keeps its old value.
        /// </summary>
        public void Delete()
        {
            if (ParentRecord == null)
                GeotreeRecord.GeotreeManager.CurrentPanel.Remove(this);
            else
                ParentRecord.ChildRecords.Remove(this);

            ChildRecords.Clear();
        }

        /// <summary>
        /// Null means the record is top level and lives in CurrentPanel.
        /// </summary>
        private GeotreeRecord ParentRecord;
        /// <summary>
        /// Ordered children. Both constructors create the list, and Delete clears it.
        /// </summary>
        public List<GeotreeRecord> ChildRecords = null;

        /// <summary>
        /// Walks up the parent chain, so the result is true for any ancestor, not only the direct
        /// parent. Example: with A &gt; B &gt; C, C.IsChildOf(A) is true, while A.IsChildOf(C) and
        /// C.IsChildOf(C) are false.
        /// </summary>
        internal bool IsChildOf(GeotreeRecord record)
        {
            if (ParentRecord == null)
                return false;

            if (ParentRecord == record)
                return true;

            return ParentRecord.IsChildOf(record);
        }
    }
}
