using System;
using System.Data;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using IntelliBox;
using Microsoft.Win32;
namespace BelneLia.ATUDFEEquationEditor
{
    [ComVisible(false)]
    public class DfeEquationHelperFunctions
    { 
        public DfeEquationHelperFunctions()
        {
            
        }

        #region Public Functions
        /// <summary>
        /// Create a new table for storing the Equation Variables.
        /// Create the table with the 5 col names.  
        /// </summary>
        /// <param name="name"></param>
        /// <param name="theDataTable"></param>
        public void CreateVariableDefinitionTable(string name ,out DataTable theDataTable)
        {
            // A new table is built on every call, so whatever the caller passed in is replaced,
            // not extended.
            theDataTable = new DataTable(name);

            // ** Add Data Columns **
            DataColumn idCol = new DataColumn();
            idCol.DataType = System.Type.GetType("System.String");
            idCol.ColumnName = "varID";
            // New rows that give no id get the empty string. Because this column is the key, only
            // one such row can exist.
            idCol.DefaultValue = "";
            theDataTable.Columns.Add(idCol);

            DataColumn typeCol = new DataColumn();
            typeCol.DataType = System.Type.GetType("System.Enum");
            typeCol.ColumnName = "varType";
            theDataTable.Columns.Add(typeCol);

            DataColumn descCol = new DataColumn();
            descCol.DataType= System.Type.GetType("System.String");
            descCol.ColumnName = "varDesc";
            descCol.DefaultValue = "";
            theDataTable.Columns.Add(descCol);

            DataColumn valueCol = new DataColumn();
            valueCol.DataType= System.Type.GetType("System.String");
            valueCol.ColumnName = "varValue";
            valueCol.DefaultValue = "";
            theDataTable.Columns.Add(valueCol);

            DataColumn visible = new DataColumn();
            visible.DataType= System.Type.GetType("System.String");
            visible.ColumnName = "varVisible";
            // Visibility is kept as the string "1", not a boolean, so new rows are visible by
            // default.
            visible.DefaultValue = "1";
            theDataTable.Columns.Add(visible);

            // Set Primary Key for the datatable using the ID Column
            DataColumn[] PrimaryKeys = new DataColumn[1];
            PrimaryKeys[0]  = idCol;
            // The single-column key makes varID unique and non-null. Adding a duplicate id throws
            // a ConstraintException, and rows can be looked up by id with Rows.Find.
            theDataTable.PrimaryKey =  PrimaryKeys;
        }
        /// <summary>
        /// Method to get the location where Demandata is installed
        /// It first tries to get the locaton from HKEY_CURERNT_USER registry
        /// If it does not get the key the looks in HKEY_LOCAL_MACHINE
        /// If the key is not found in HKEY_LOCAL_MACHINE then returns an empty string.
        /// </summary>
        /// <param name="sVersion">String version of the Aspen Utilities release</param>
        /// <returns>The Location where demand data is installed</returns>
        public string GetDemandDataLocation(string sVersion)
        {
            // The version string goes into the path as given, so each release reads its own key.
            string regKey = @"Software\Belnelia\Aspen Utilities\" + sVersion + @"\Databases";
            object val = null;

            RegistryHelper.ReadRegistry(Registry.CurrentUser, regKey, "DemandData", ref val);

            string location = string.Empty;
            if (val != null)
            {
                location = val.ToString();
            }
            // A value that is present but empty in the current user's hive also falls back to the
            // machine hive, not only a missing one.
            if (location.Length == 0)
            {
                // val is passed by ref, so it is cleared first so the second read does not see the
                // first result.
                val = null;
                RegistryHelper.ReadRegistry(Registry.LocalMachine, regKey, "DemandData", ref val);

                if (val != null)
                {
                    location = val.ToString();
                }
            }
            // The result is never null; it is the empty string when neither hive has a value.
            return location;
        }
        #endregion
    }
}
