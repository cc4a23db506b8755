/*
 * Connects to the networks reference database, either an Access file through ODBC or an SQLite
 * file, and reads and writes its tables for the network database editor form. The constructor
 * picks the file under the product's data folder, and InitConnection creates a single DbConnection
 * that stays closed between uses. Each later method opens the connection, runs its queries through
 * the adapter GetAdapter picks for the database type, and closes it in a finally block. Table
 * captions, column descriptions and lookup lists come from the metadata tables TABLES_TYPE,
 * FIELDS_TYPE and LU_FIELDS. StartEditor needs both the file and the connection before it shows
 * the form, which then calls back into this object.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;

using ZenneRex.Forms;

namespace ZenneRex
{
    public class GcNetworkDbManager
    {
        /// <summary>
        /// This holds the data path plus СЕТИ\NetNormInfo until InitConnection rewrites it into the
        /// full path of the .mdb or .sqlite file.
        /// </summary>
        private string _DbFilename;
        /// <summary>
        /// The connection stays null when the file was missing or the type is neither Access nor
        /// SQLite; otherwise it is created once and kept closed between calls.
        /// </summary>
        private DbConnection _conn;
        private DatabaseType m_dbType;

        public GcNetworkDbManager(DatabaseType dbType)
        {
            m_dbType = dbType;
            _DbFilename = System.Runtime.InteropServices.Marshal.PtrToStringBSTR(GcProxy.gcdtGetDataPath()) + @"СЕТИ\NetNormInfo";
            InitConnection();
        }

        private void InitConnection()
        {
            // An existing connection is left as it is, so the setup runs at most once per object.
            if(_conn != null)
            {
                return;
            }
            if(this.m_dbType == DatabaseType.eAccess)
            {
                // The two .. steps undo the СЕТИ\NetNormInfo suffix; for a data path D:\Data\ the
                // result is D:\Data\СЕТИ\NetNormInfo.mdb.
                _DbFilename = Path.GetFullPath(_DbFilename + @"\..\..\СЕТИ\NetNormInfo.mdb");
                // A missing file leaves _conn null, and StartEditor then reports the file as not
                // found.
                if (!File.Exists(_DbFilename))
                    return;
                string strCon = "Driver={Microsoft Access Driver (*.mdb, *.accdb)};" + $"Dbq={_DbFilename}";
                strCon = strCon.Replace('\\', '/');
                _conn = new System.Data.Odbc.OdbcConnection(strCon);
                // Opening and closing at once checks that the driver can reach the file. A failure
                // throws out of the constructor and is shown by the calling command's catch.
                _conn.Open();
                _conn.Close();
            }
            else if(this.m_dbType == DatabaseType.eSqlite)
            {
                _DbFilename = Path.GetFullPath(_DbFilename + @"\..\..\СЕТИ\NetNormInfo.sqlite");
                if (!File.Exists(_DbFilename))
                    return;
                string strCon = @"Data Source="+ $"{_DbFilename}";
                strCon = strCon.Replace('\\', '/');
                _conn = new System.Data.SQLite.SQLiteConnection(strCon);
                _conn.Open();
                _conn.Close();
            }
            
        }

        private DbDataAdapter GetAdapter(DbCommand cm)
        {
            // Only Access and SQLite have provider types; eUndefined gives null here and in the
            // two helpers below.
            switch(m_dbType)
            {
                case DatabaseType.eAccess:
                    return new System.Data.Odbc.OdbcDataAdapter((System.Data.Odbc.OdbcCommand)cm);
                case DatabaseType.eSqlite:
                    return new System.Data.SQLite.SQLiteDataAdapter((System.Data.SQLite.SQLiteCommand)cm);
            }
            return null;
        }

        private DbCommand GetCommand(string strQuery)
        {
            switch(m_dbType)
            {
                case DatabaseType.eAccess:
                    return new System.Data.Odbc.OdbcCommand(strQuery, (System.Data.Odbc.OdbcConnection) _conn);
                case DatabaseType.eSqlite:
                    return new System.Data.SQLite.SQLiteCommand(strQuery, (System.Data.SQLite.SQLiteConnection)_conn);
            }
            return null;
        }

        private DbCommandBuilder GetCommandBuilder(DbDataAdapter adapter)
        {
            switch(m_dbType)
            {
                case DatabaseType.eAccess:
                    return new System.Data.Odbc.OdbcCommandBuilder((System.Data.Odbc.OdbcDataAdapter)adapter);
                case DatabaseType.eSqlite:
                    return new System.Data.SQLite.SQLiteCommandBuilder((System.Data.SQLite.SQLiteDataAdapter)adapter);
            }
            return null;
        }

        internal void StartEditor()
        {
            // The checks run in this order so the user learns whether the file is missing or only
            // the connection failed.
            if (!File.Exists(_DbFilename))
            {
                GcUtilities.ShowError($"Файл {_DbFilename} БД сетей не найден!");
                return;
            }
            if (_conn == null)
            {
                GcUtilities.ShowError($"Не удалось создать подключение к БД ({_DbFilename})!");
                return;
            }
            // The form receives this manager and runs its queries through it while shown modally.
            var fm = new FrmNetworkDbEditor(this);
            fm.ShowDialog();
        }

        public class TableInfo
        {
            public string Name { get; set; }

            public string Desc { get; set; }
        }

        internal ColumnInfo GetColumnInfo(string tableName, string columnName)
        {
            _conn.Open();
            try
            {
                var cm = _conn.CreateCommand();
                // Get table description
                cm.CommandText = "SELECT * FROM TABLES_TYPE WHERE table_name = ?";
                var tableParam = cm.CreateParameter();
                tableParam.Value = tableName;
                cm.Parameters.Add(tableParam);
                // The adapter keeps cm as its select command, so changing cm.CommandText below
                // makes the next Fill run the new query.
                var adapter = GetAdapter(cm);
                var dbTableInfo = new DataTable();
                adapter.Fill(dbTableInfo);
                // The parameters are cleared because the second query has no placeholder and would
                // otherwise carry a stray parameter.
                cm.Parameters.Clear();
                // Zero or several matching table rows yield null.
                if (dbTableInfo.Rows.Count != 1)
                    return null;
                // The first column of the table row is taken as its id and inserted into the
                // FIELDS_TYPE query as text.
                var id = dbTableInfo.Rows[0][0];
                // get fields type info
                dbTableInfo = new DataTable();
                cm.CommandText = $"SELECT * FROM FIELDS_TYPE WHERE fieldtable = {id}";
                adapter.Fill(dbTableInfo);
                ColumnInfo cInfo = null;
                foreach(DataRow row in dbTableInfo.Rows)
                {
                    // Field rows are matched on their first column. The first match wins, and no
                    // match returns null.
                    if (row[0].ToString() != columnName)
                        continue;
                    cInfo = new ColumnInfo();
                    cInfo.Name = columnName;
                    cInfo.Desc = row["FieldDescription"].ToString();
                    cInfo.IsVisible = System.Convert.ToBoolean(row["FieldVisible"]);
                    break;
                }
                return cInfo;
            }
            finally
            {
                _conn.Close();
            }
        }

        public class ColumnInfo
        {
            /// <summary>
            /// ValueType and UseValueList keep these defaults, since GetColumnInfo fills only the
            /// name, description and visibility.
            /// </summary>
            public ColumnInfo()
            {
                ValueType = typeof(object);
                UseValueList = false;
            }

            public string Name { get; set; }

            public string Desc { get; set; }

            public bool IsVisible { get; set; }

            public System.Type ValueType { get; set; }
            
            public bool UseValueList { get; set; }

        }

        internal List<TableInfo> TablesList()
        {
            var tList = new List<TableInfo>();
            _conn.Open();
            var dt = new DataTable();
            try
            {
                var cm = _conn.CreateCommand();
                // Get table description
                cm.CommandText = "SELECT table_name, table_caption FROM TABLES_TYPE WHERE is_system_table = FALSE order by table_caption";
                var adapter = GetAdapter(cm);
                adapter.Fill(dt);
            }
            finally
            {
                _conn.Close();
            }
            if (dt.Rows.Count == 0)
                return tList;
            foreach (DataRow row in dt.Rows)
            {
                tList.Add(new TableInfo { Name = row[0].ToString(), Desc = row[1].ToString() });
            }
            return tList;
        }

        internal void LoadTable(string tableName, ref DataTable currentTable)
        {
            try
            {
                _conn.Open();
                var cm = _conn.CreateCommand();
                cm.CommandText = $"SELECT * FROM {tableName}";
                var adapter = GetAdapter(cm);
                // Fill adds rows to the table the caller passed in, so rows it already holds stay.
                adapter.Fill(currentTable);
                // An unnamed table is named after its source, and UpdateData later uses that name
                // to build its SELECT.
                if (string.IsNullOrEmpty(currentTable.TableName))
                    currentTable.TableName = tableName;
            }
            catch
            {
                // Any error, including a failed Open, ends the load quietly and leaves the table
                // with whatever was filled.
                return;
            }
            finally
            {
                _conn.Close();
            }
        }

        //          Работа с подстановочными таблицами 

        public class LookUpInfo
        {
            public LookUpInfo()
            {
                ParentTable = new DataTable();
            }

            public string FieldName { get; set; }

            public string ParentTableName { get; set; }

            public string ParentValueField { get; set; }

            public string ParentDisplayField { get; set; }

            public DataTable ParentTable { get; set; }
        }

        internal List<LookUpInfo> GetLookUpInfo(string tableName)
        {
            var result = new List<LookUpInfo>();
            _conn.Open();
            try
            {
                var cm = _conn.CreateCommand();
                // Get LookUp Info
                cm.CommandText = "SELECT * FROM LU_FIELDS where table_name=?";
                var tableParam = cm.CreateParameter();
                tableParam.Value = tableName;
                cm.Parameters.Add(tableParam);
                var adapter = GetAdapter(cm);
                var lookUpDesc = new DataTable();
                adapter.Fill(lookUpDesc);
                cm.Parameters.Clear();
                foreach (DataRow row in lookUpDesc.Rows)
                {
                    var luInfo = new LookUpInfo();
                    luInfo.FieldName = row["table_lu_field"].ToString();
                    luInfo.ParentTableName = row["LU_table_name"].ToString();
                    luInfo.ParentValueField = row["LU_table_key"].ToString();
                    luInfo.ParentDisplayField = row["LU_table_desc"].ToString();
                    // For each lookup row, a second query reuses the adapter to load the parent
                    // table's key and display columns, sorted by display text, into that
                    // LookUpInfo's own table.
                    cm.CommandText = $"select {luInfo.ParentValueField}, {luInfo.ParentDisplayField} from {luInfo.ParentTableName} order by {luInfo.ParentDisplayField}";
                    adapter.Fill(luInfo.ParentTable);
                    result.Add(luInfo);
                }
            }
            finally
            {
                _conn.Close();
            }
            return result;
        }

        internal int UpdateData(ref DataTable currentTable)
        {
            int result = -1;
            // A null table returns -1 without touching the database.
            if (currentTable == null)
                return result;
            try
            {
                _conn.Open();
                var cm = _conn.CreateCommand();
                cm.CommandText = $"SELECT * FROM {currentTable.TableName}";
                var adapter = GetAdapter(cm);
                // Creating the builder attaches it to the adapter, which lets Update generate
                // INSERT, UPDATE and DELETE commands from the SELECT.
                var cb = this.GetCommandBuilder(adapter);
                // This writes the table's pending row changes; errors are shown to the user and
                // not rethrown.
                adapter.Update(currentTable);
            }
            catch (System.Exception ex)
            {
                GcUtilities.ShowError(ex.Message);
            }
            finally
            {
                _conn.Close();
            }
            return result;
        }

        internal int UpdateData(ref DataTable dt, out string fieldName)
        {
            // The table is saved first, then the connection is reopened to read the source schema
            // of the same table.
            int result = UpdateData(ref dt);
            fieldName = "";
            try
            {
                _conn.Open();
                var tableName = dt.TableName;
                var cm = _conn.CreateCommand();
                cm.CommandText = $"SELECT * FROM {tableName}";
                var adapter = GetAdapter(cm);
                var table = new DataTable(dt.TableName);
                adapter.FillSchema(table, SchemaType.Source);
                foreach (DataColumn col in table.Columns)
                {
                    // The first column that forbids nulls and is unique is reported as the key
                    // field. If there is no such column, or any error occurs, the name stays
                    // empty.
                    if (!col.AllowDBNull && col.Unique)
                    {
                        fieldName = col.ColumnName;
                        break;
                    }
                }
            }
            catch(System.Exception)
            {
            }
            finally
            {
                _conn.Close();
            }
            return result;
        }

        /// <summary>
        /// The integer values match the DatabaseType value read from the registry by
        /// GcNtDatabaseEditor: 0 is Access, 1 is SQLite.
        /// </summary>
        public enum DatabaseType : int
        {
            eUndefined = -1,
            eAccess = 0,
            eSqlite = 1
        }
    }
}
