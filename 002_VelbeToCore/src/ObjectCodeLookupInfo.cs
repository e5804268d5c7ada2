using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using CMS.DataEngine;
using CMS.Helpers;

namespace VelbeTo.Core
{
    /// <summary>
    /// Helps to quickly match codenames and guids with IDs during import/export. We don't want to keep track of all dependencies in memory- so we look up ID codes from GUIDs and code names
    /// as needed. However, on export, we can cache all Kentico objects related to the export so that we can resolve the export quicker.
    /// </summary>
    public class ObjectCodeLookupInfo
    {
        /// <summary>
        /// Name of the column in the dataset to match and replace. Should be the IDs.
        /// </summary>
        private string columnName;

        /// <summary>
        /// Code fields whose names serve as placeholder text when their value cannot be read.
        /// </summary>
        public enum CodeFieldEnum
        {
            SITECODENAME
        }

        /// <summary>
        /// The ends with match.
        /// </summary>
        private bool endsWithMatch;

        /// <summary>
        /// If specified, only applies to this type of object.
        /// </summary>
        private string objectTypeMatch;

        /// <summary>
        /// The dictionary between codenames and objects.
        /// </summary>
        private Dictionary<string, string> keyValuePairs;

        /// <summary>
        /// The SQL load list.
        /// </summary>
        private string sqlLoadList;

        /// <summary>
        /// The SQL table.
        /// </summary>
        private string sqlTable;

        /// <summary>
        /// The SQL identifier field.
        /// </summary>
        private string sqlIdField;

        /// <summary>
        /// Name of the column.
        /// </summary>
        private string sqlNameField;

        /// <summary>
        /// The codelist has been loaded.
        /// </summary>
        private bool codeListLoaded;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectCodeLookupInfo"/> class.
        /// </summary>
        /// <param name="ObjectType">The object type the rule belongs to.</param>
        /// <param name="ColumnName">Name of the column.</param>
        /// <param name="EndsWithMatch">if set to <c>true</c> [ends with match].</param>
        /// <param name="ObjectTypeMatch">The object type match; when empty, the rule's own object type.</param>
        public ObjectCodeLookupInfo(string ObjectType, string ColumnName, bool EndsWithMatch = false, string ObjectTypeMatch = "")
        {
            // A rule of an object type and a column has no SQL and no table: its code list holds
            // only what is loaded by hand (ManuallyLoad).
            this.ColumnName = ColumnName;
            this.EndsWithMatch = EndsWithMatch;
            this.ObjectTypeMatch = string.IsNullOrEmpty(ObjectTypeMatch) ? ObjectType : ObjectTypeMatch;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectCodeLookupInfo"/> class.
        /// </summary>
        /// <param name="ColumnName">Name of the column.</param>
        /// <param name="SqlTable">The SQL table.</param>
        /// <param name="SqlIdField">The SQL identifier field.</param>
        /// <param name="SqlNameField">Name of the SQL.</param>
        /// <param name="EndsWithMatch">if set to <c>true</c> [ends with match].</param>
        /// <param name="ObjectTypeMatch">The object type match.</param>
        public ObjectCodeLookupInfo(string ColumnName, string SqlTable, string SqlIdField, string SqlNameField, bool EndsWithMatch = false, string ObjectTypeMatch = "")
        {
            this.ColumnName = ColumnName;
            this.sqlTable = SqlTable;
            this.sqlIdField = SqlIdField;
            this.sqlNameField = SqlNameField;
            this.EndsWithMatch = EndsWithMatch;
            this.ObjectTypeMatch = ObjectTypeMatch;
        }

        /// <summary>
        /// Gets or sets the name of the column.
        /// </summary>
        /// <value>The name of the column.</value>
        public string ColumnName
        {
            get
            {
                return this.columnName;
            }

            set
            {
                this.columnName = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [ends with match].
        /// </summary>
        /// <value><c>true</c> if [ends with match]; otherwise, <c>false</c>.</value>
        public bool EndsWithMatch
        {
            get
            {
                return this.endsWithMatch;
            }

            set
            {
                this.endsWithMatch = value;
            }
        }

        /// <summary>
        /// Gets or sets the object type match.
        /// </summary>
        /// <value>The object type match.</value>
        public string ObjectTypeMatch
        {
            get
            {
                return this.objectTypeMatch;
            }

            set
            {
                this.objectTypeMatch = value;
            }
        }

        /// <summary>
        /// Gets or sets the code list count.
        /// </summary>
        /// <value>The code list count.</value>
        public int CodeListCount
        {
            get;
            set;
        }

        /// <summary>
        /// The codes
        /// </summary>
        private Dictionary<string, string> KeyValuePairs
        {
            get
            {
                return this.keyValuePairs;
            }

            set
            {
                this.keyValuePairs = value;
            }
        }

        /// <summary>
        /// Loads from SQL.
        /// </summary>
        public void LoadIdCodeListFromSql()
        {
            this.KeyValuePairs = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(this.sqlLoadList) && string.IsNullOrEmpty(this.sqlTable))
            {
                // Nothing to read: the list stays empty and GetCodeById returns each ID as it is.
                this.codeListLoaded = true;
                return;
            }
            if (string.IsNullOrEmpty(this.sqlLoadList))
            {
                // The table and field names are inserted into the SQL text directly, so they must
                // be valid identifiers.
                this.sqlLoadList = string.Format("SELECT {1}, {2} FROM {0}", this.sqlTable, this.sqlIdField, this.sqlNameField);
            }

            using (var myConnection = new SqlConnection(ConnectionHelper.ConnectionString))
            {
                myConnection.Open();
                using (var cmd = new SqlCommand(this.sqlLoadList, myConnection))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Both columns are read as text, so integer IDs and GUIDs become
                            // their string form. A duplicate first column throws
                            // ArgumentException.
                            this.KeyValuePairs.Add(reader[0].ToString(), reader[1].ToString());
                        }
                    }
                }
            }

            this.CodeListCount = this.KeyValuePairs.Count;
            // Loading happens once. Later lookups reuse this dictionary until ManuallyLoad changes
            // it.
            this.codeListLoaded = true;
        }

        /// <summary>
        /// Gets the code by identifier.
        /// </summary>
        /// <param name="Id">An identifier.</param>
        /// <returns>The name that corresponds to the ID / GUID.</returns>
        public string GetCodeById(string Id)
        {
            if (!this.codeListLoaded)
            {
                this.LoadIdCodeListFromSql();
            }

            string name;
            // Matching is exact and case-sensitive. A null Id throws.
            if (!this.KeyValuePairs.TryGetValue(Id, out name))
            {
                // We could't find anything, return the original
                return Id;
            }

            return name;
        }

        /// <summary>
        /// Mannually overrides single record.
        /// </summary>
        /// <param name="value">The value.</param>
        public void MannuallyOverrideSingleRecord(string value)
        {
            // This does nothing unless exactly one entry exists. It throws if nothing has been
            // loaded yet.
            if (this.KeyValuePairs.Count == 1)
            {
                this.KeyValuePairs[this.KeyValuePairs.First().Key] = value;
            }
        }

        /// <summary>
        /// Mannuallies the load.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="clear">if set to <c>true</c> [clear].</param>
        public void ManuallyLoad(string key, string value, bool clear)
        {
            // Without clear, a duplicate key throws. The dictionary must already exist, either
            // from a SQL load or from an earlier call.
            if (clear)
            {
                this.KeyValuePairs.Clear();
            }

            this.KeyValuePairs.Add(key, value);
            // codeListLoaded is not set here, so a later GetCodeById still reloads from SQL and
            // discards these entries.
            this.CodeListCount = this.KeyValuePairs.Count;
        }
    }
}
