/*
 * Shared test plumbing: each test gets a new SQLite demand file built from the schema script plus
 * seed rows, the data layer is pointed at it, and the editor is hosted in a shown window. A modal
 * dialog blocks the click that opens it, so Dialogs arms a polling timer before the click and
 * answers the form from inside the modal loop. Field and Click reach private controls by
 * reflection, and the state is process-wide.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BelneLia.ATUDataManager;
using BelneLia.ATUDFEEquationEditor;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A demand database made from src/DemandData.sql and these rows, new for each test.</summary>
    public static class Database
    {
        /// <summary>
        /// Doubled quote marks in the verbatim string become one, so the Steam equation reads
        /// IF([M1] = "M1.On", [Base] + [Loss], 0), which comes to 12 * 2 + 5 = 29 for Period1.
        /// </summary>
        const string Rows = @"
INSERT INTO Period VALUES ('Period1', 1), ('Period2', 2);
INSERT INTO tblUnits VALUES (1, 'kg/h');
INSERT INTO tblEquipmentProperties VALUES ('Steam', 1);
INSERT INTO tblDemandVarMap VALUES (1, 'D1', 'Steam', 1), (2, 'D1', 'Power', 2);
INSERT INTO DemandForecastingInput VALUES ('CF1', 'Production rate', 'CF1', 10);
INSERT INTO XinVal VALUES ('CF1.1', 'CF1', 'D1', 'Period1', 12), ('CF1.2', 'CF1', 'D1', 'Period2', 10);
INSERT INTO tblUserVariables VALUES (1, 'Loss', 'Losses', '5');
INSERT INTO tblModes VALUES ('M1', 'Boiler mode', 'Boiler mode', 'M1.On');
INSERT INTO tblModeValues VALUES ('M1.On', 'M1', 'On', 1), ('M1.Off', 'M1', 'Off', 2);
INSERT INTO PeriodModes VALUES ('Period1.M1', 'Period1', 'M1', 'M1.On'), ('Period2.M1', 'Period2', 'M1', 'M1.On');
INSERT INTO tblEquationDefinition VALUES (1, 'Base', 'Per unit', '[CF1] * 2'), (2, 'Steam', 'Steam demand', 'IF([M1] = ""M1.On"", [Base] + [Loss], 0)');
INSERT INTO DemandCalcsEquations VALUES ('Steam', 'Steam');";

        public static string Path { get; private set; }

        /// <summary>Writes a new file, names it in DEMAND_DATA and lets the data layer load it anew.</summary>
        public static void Fresh(string moreRows = "")
        {
            // A new GUID name per call keeps each test off the files of earlier ones.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".db");
            SqliteConnection.CreateFile(Path);
            // The schema runs first, then the seed rows, then moreRows, so extra rows may refer to
            // seeded keys; the whole script runs as one command.
            Execute(File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DemandData.sql")) + Rows + moreRows);
            Environment.SetEnvironmentVariable("DEMAND_DATA", Path);
            // Clears the private static singleton field, so the instance built over a previous
            // test's file is dropped.
            typeof(DataManager).GetField("theDataManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>
        /// Returns the first column of every result row, on a connection of its own.
        /// </summary>
        public static List<object> Query(string sql)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path))
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                connection.Open();
                List<object> values = new List<object>();
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        values.Add(reader.GetValue(0));
                    }
                }
                return values;
            }
        }

        static void Execute(string sql)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path))
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>Answers the modal dialogs that a click opens, from a timer their modal loop runs.</summary>
    public static class Dialogs
    {
        public static void Answer<T>(Action<T> answer) where T : Form
        {
            Answer<T>(f => true, answer);
        }

        /// <summary>Answers the next message box and adds its caption to captions.</summary>
        public static Timer AnswerMessage(DialogResult result, List<string> captions = null)
        {
            // Message boxes are matched by runtime type name, and setting DialogResult closes the
            // modal form with that result.
            return Answer<Form>(f => f.GetType().Name == "MessageBoxForm", f =>
            {
                if (captions != null)
                {
                    captions.Add(f.Text);
                }
                f.DialogResult = result;
            });
        }

        public static Timer Answer<T>(Func<T, bool> which, Action<T> answer) where T : Form
        {
            // WinForms timer ticks run on the UI thread, also inside a dialog's modal loop, so the
            // answer runs while the opening click is still blocked; the timer must be armed before
            // that click.
            Timer timer = new Timer { Interval = 20 };
            timer.Tick += delegate
            {
                // LastOrDefault takes the most recently opened visible match, so a dialog
                // underneath it is skipped.
                T form = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible && which(f));
                if (form != null)
                {
                    // Disposed before answering, so it fires once; a nested dialog that the answer
                    // opens needs a timer of its own.
                    timer.Dispose();
                    answer(form);
                }
            };
            timer.Start();
            return timer;
        }

        public static T Field<T>(object owner, string name)
        {
            // Reads a private or public instance field by name; with a wrong name GetField returns
            // null and the call throws.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);
        }

        public static void Click(object owner, string button)
        {
            Field<Button>(owner, button).PerformClick();
        }
    }

    /// <summary>The editor in a window, as a host loads it, over a new database.</summary>
    public abstract class EditorTest : IDisposable
    {
        protected readonly Form Window = new Form();
        protected readonly ATUDFEEquationEditor Editor;
        protected readonly List<string> Captions = new List<string>();

        static EditorTest()
        {
            // An exception in a handler fails the test, where Mono would otherwise end the loop.
            Application.ThreadException += (s, e) => System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.Exception).Throw();
        }

        protected EditorTest() : this("", "")
        {
        }

        /// <summary>The editor on demandCalcID, over the test rows with moreRows run after them.</summary>
        protected EditorTest(string moreRows, string demandCalcID)
        {
            Database.Fresh(moreRows);
            Editor = new ATUDFEEquationEditor();
            Window.ClientSize = Editor.Size;
            Window.Controls.Add(Editor);
            // Initialize with demandCalcID comes before PopulateControl fills the controls;
            // DoEvents then lets the shown window handle its pending messages before the test
            // acts.
            Control.Initialize(demandCalcID, "", "");
            Control.PopulateControl();
            Window.Show();
            Application.DoEvents();
        }

        protected IDfeEqnControl Control
        {
            get { return Editor; }
        }

        protected DemandData Data
        {
            get { return DataManager.GetDataManager().Demand_Data; }
        }

        protected T Field<T>(string name)
        {
            return Dialogs.Field<T>(Editor, name);
        }

        protected void Click(string button)
        {
            Dialogs.Click(Editor, button);
        }

        protected void Pick(int gridRow)
        {
            DataGrid grid = Field<DataGrid>("calcVarGrid");
            // Setting the current cell to column 1 of the row stands for a user's selection.
            grid.CurrentCell = new DataGridCell(gridRow, 1);
        }

        protected string EditorText
        {
            get { return Field<BelneLia.IntellisenseBox.MagicTextBox>("calcVarEquation").mtbText; }
            set { Field<BelneLia.IntellisenseBox.MagicTextBox>("calcVarEquation").mtbText = value; }
        }

        protected List<string> Offered(string box)
        {
            ListBox list = Field<BelneLia.IntellisenseBox.MagicTextBox>(box).Controls.OfType<ListBox>().Single();
            // Keeps the text before the first space of each entry, which is the variable ID.
            return list.Items.Cast<object>().Select(i => i.ToString().Split(' ')[0]).ToList();
        }

        public void Dispose()
        {
            // xUnit makes an instance per test and disposes it afterwards, so each window goes
            // with its test.
            Window.Dispose();
        }
    }
}
