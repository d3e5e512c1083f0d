/*
 * Checks the COM registration helpers against a throwaway CLSID key. It also checks the helper
 * that builds the variable table and looks up the demand data path in the user and machine hives.
 * Keys are made under fresh GUID names and removed in finally blocks, so a failed assertion leaves
 * none behind.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using BelneLia.ATUDFEEquationEditor;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class RegistryTests
    {
        [Fact]
        public void RegisterClassWritesItsKeysAndUnregisterClassRemovesThem()
        {
            string clsid = @"CLSID\{" + Guid.NewGuid() + "}";
            // InprocServer32 exists beforehand, and after UnregisterClass it is the only subkey
            // expected to remain.
            Registry.ClassesRoot.CreateSubKey(clsid + @"\InprocServer32").Close();
            try
            {
                ATUDFEEquationEditor.RegisterClass(@"HKEY_CLASSES_ROOT\" + clsid);
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(clsid))
                {
                    // Lower-cased and sorted, so the check ignores the case and order in which the
                    // registry returns names.
                    Assert.Equal(new[] { "control", "inprocserver32", "miscstatus", "typelib", "version" }, Sorted(key.GetSubKeyNames()));
                    Assert.Equal("131457", key.OpenSubKey("MiscStatus").GetValue(""));
                    Assert.Equal("1.0", key.OpenSubKey("Version").GetValue(""));
                    Assert.Equal(typeof(ATUDFEEquationEditor).Assembly.CodeBase, key.OpenSubKey("InprocServer32").GetValue("CodeBase"));
                }
                ATUDFEEquationEditor.UnregisterClass(@"HKEY_CLASSES_ROOT\" + clsid);
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(clsid))
                {
                    Assert.Equal(new[] { "inprocserver32" }, Sorted(key.GetSubKeyNames()));
                }
            }
            finally
            {
                // DeleteSubKeyTree removes the CLSID key and everything under it.
                Registry.ClassesRoot.DeleteSubKeyTree(clsid);
            }
        }

        /// <summary>The names in lower case (Mono's registry keeps them so), sorted.</summary>
        static string[] Sorted(string[] names)
        {
            return names.Select(n => n.ToLowerInvariant()).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void HelperMakesTheVariableTableAndFindsTheDemandDataFromEitherHive()
        {
            DataTable table;
            new DfeEquationHelperFunctions().CreateVariableDefinitionTable("Vars", out table);
            Assert.Equal("varID", table.PrimaryKey[0].ColumnName);
            DataRow row = table.Rows.Add();
            // A new row takes the column defaults: empty strings, a null second column and "1"
            // last.
            Assert.Equal(new object[] { "", DBNull.Value, "", "", "1" }, row.ItemArray);

            string version = "test-" + Guid.NewGuid();
            // The key prefix is a private constant read by reflection, and the random version
            // keeps the test off real settings.
            string prefix = (string)typeof(ATUDFEEquationEditor).GetField("ATUTILTYKEY", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            string key = prefix + version + @"\Databases";
            DfeEquationHelperFunctions helper = new DfeEquationHelperFunctions();
            try
            {
                Assert.Equal("", helper.GetDemandDataLocation(version));
                Registry.LocalMachine.CreateSubKey(key).SetValue("DemandData", "machine.db");
                // An empty user value falls back to the machine hive, while a non-empty one wins,
                // as the next two checks expect.
                Registry.CurrentUser.CreateSubKey(key).SetValue("DemandData", "");
                Assert.Equal("machine.db", helper.GetDemandDataLocation(version));
                Registry.CurrentUser.CreateSubKey(key).SetValue("DemandData", "user.db");
                Assert.Equal("user.db", helper.GetDemandDataLocation(version));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(prefix + version);
                Registry.LocalMachine.DeleteSubKeyTree(prefix + version);
            }
        }
    }
}
