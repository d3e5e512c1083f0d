/*
 * Drives the equation editor control through a form, with its private controls reached by name
 * through Field<T>, and checks the result in the typed data set, the grid's DataView, labels,
 * error texts and the database. Answers for a dialog such as AddEquationForm or VariableFilter, or
 * for a message box, are set up before the click that shows them. Captions collects the caption of
 * each message box answered with it, so a test can check which messages appeared and how many.
 * Every test in EditorTests starts from the same seeded data: the equations Base and Steam, one
 * DemandCalcsEquations row for Steam, and a first user variable whose stored value is "5".
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using BelneLia.ATUDataManager;
using BelneLia.ATUDFEEquationEditor;
using Xunit;

namespace Tests
{
    public class EditorTests : EditorTest
    {
        [Fact]
        public void OpenShowsTheEquationsTheFirstInTheEditorAndTheViewersList()
        {
            // The grid's source is a DataView over the two seeded equations. The editor box shows
            // the first, Base, and the viewer's combo lists both IDs.
            Assert.Equal(2, ((DataView)Field<DataGrid>("calcVarGrid").DataSource).Count);
            Assert.Equal("[CF1] * 2", EditorText);
            Assert.Equal(new object[] { "Base", "Steam" }, Field<ComboBox>("comboBoxDemVars").Items.Cast<object>());
        }

        [Fact]
        public void PickingAnEquationShowsItsTextAndID()
        {
            // Pick(1) selects the second grid row, Steam. Its label starts "Steam = ?", and
            // Evaluate later puts the value where the ? stands.
            Pick(1);
            Assert.Equal("IF([M1] = \"M1.On\", [Base] + [Loss], 0)", EditorText);
            Assert.StartsWith("Steam = ?", Field<Label>("calcVarEqnID").Text);
        }

        [Fact]
        public void AddEquationAddsItWithItsDemandVariable()
        {
            // Ticking DemandVariable also adds a DemandCalcsEquations row for Power, and the
            // grid's view grows from 2 rows to 3.
            Dialogs.Answer<AddEquationForm>(f =>
            {
                f.ID = "Power";
                f.Description = "Power demand";
                f.DemandVariable = true;
                Dialogs.Click(f, "btnOK");
            });
            Click("btnAdd");
            Assert.Equal("Power demand", Data.tblEquationDefinition.Select("EqnID = 'Power'").Cast<DemandData.tblEquationDefinitionRow>().Single().EqnDescription);
            Assert.Single(Data.DemandCalcsEquations.Select("DemandVarID = 'Power'"));
            Assert.Equal(3, ((DataView)Field<DataGrid>("calcVarGrid").DataSource).Count);
        }

        [Fact]
        public void EditEquationOpensOnTheSelectedOneAndChangesIt()
        {
            Pick(1);
            // The dialog opens as "Edit Equation" with the picked row's ID and description.
            // DemandVariable is true because Steam has a DemandCalcsEquations row. After the
            // rename, that row's DemandVarEquationID follows to Power and the grid stays on row 1.
            Dialogs.Answer<AddEquationForm>(f =>
            {
                Assert.Equal(new object[] { "Edit Equation", "Steam", "Steam demand", true }, new object[] { f.Text, f.ID, f.Description, f.DemandVariable });
                f.ID = "Power";
                f.Description = "Power demand";
                Dialogs.Click(f, "btnOK");
            });
            Click("btnEditEquation");
            DemandData.tblEquationDefinitionRow row = Data.tblEquationDefinition.Cast<DemandData.tblEquationDefinitionRow>().Last();
            Assert.Equal("Power", row.EqnID);
            Assert.Equal("Power demand", row.EqnDescription);
            Assert.Equal("Power", ((DemandData.DemandCalcsEquationsRow)Data.DemandCalcsEquations.Rows[0]).DemandVarEquationID);
            Assert.Equal(1, Field<DataGrid>("calcVarGrid").CurrentRowIndex);
            Assert.StartsWith("Power = ?", Field<Label>("calcVarEqnID").Text);
        }

        [Fact]
        public void EditEquationKeepsARefusedIDOutOfTheRestOfTheEdit()
        {
            // Renaming Steam to Base clashes with an existing ID, so exactly one message is
            // answered and the ID stays Steam. The new description and the cleared DemandVariable
            // still apply, which empties DemandCalcsEquations.
            Pick(1);
            Dialogs.Answer<AddEquationForm>(f =>
            {
                f.ID = "Base";
                f.Description = "Steam only";
                f.DemandVariable = false;
                Dialogs.AnswerMessage(DialogResult.OK, Captions);
                Dialogs.Click(f, "btnOK");
            });
            Click("btnEditEquation");
            Assert.Single(Captions);
            Assert.Equal(new[] { "Base", "Steam" }, Data.tblEquationDefinition.Cast<DemandData.tblEquationDefinitionRow>().Select(r => r.EqnID));
            Assert.Equal("Steam only", Data.tblEquationDefinition.Select("EqnID = 'Steam'").Cast<DemandData.tblEquationDefinitionRow>().Single().EqnDescription);
            Assert.Empty(Data.DemandCalcsEquations.Select());
            Assert.Equal(1, Field<DataGrid>("calcVarGrid").CurrentRowIndex);
            Assert.StartsWith("Steam = ?", Field<Label>("calcVarEqnID").Text);
        }

        [Fact]
        public void EditingAnotherEquationLeavesTheViewersEquationAsStored()
        {
            // EditorText changes the editor box while Steam is picked. Focus then passes through
            // the viewer box to OK, and DoEvents runs the queued focus events. Neither the viewer,
            // which shows Base's equation, nor Base's row may take the typed text.
            Pick(1);
            EditorText = "[CF1] * 3";
            Field<BelneLia.IntellisenseBox.MagicTextBox>("demandCalcEquation").TextBox.Focus();
            Field<Button>("btnOK").Focus();
            Application.DoEvents();
            Assert.Equal("[CF1] * 2", Field<BelneLia.IntellisenseBox.MagicTextBox>("demandCalcEquation").mtbText);
            Assert.Equal("[CF1] * 2", Data.tblEquationDefinition.Rows[0]["EqnString"]);
        }

        [Fact]
        public void DeleteEquationRemovesItAfterConfirmation()
        {
            // Nothing is picked, so the first row, Base, is deleted after the "Confirm Delete"
            // message is answered Yes. The grid's view is left with one row.
            Dialogs.AnswerMessage(DialogResult.Yes, Captions);
            Click("btnDelete");
            Assert.Equal(new[] { "Confirm Delete" }, Captions);
            Assert.Empty(Data.tblEquationDefinition.Select("EqnID = 'Base'"));
            Assert.Single((DataView)Field<DataGrid>("calcVarGrid").DataSource);
        }

        [Fact]
        public void TypedTextIsOfferedVariablesAndReachesTheDataOnLeaving()
        {
            // The default filter shows user variables but not equation IDs, so CF1, Loss and M1
            // are offered but neither Base nor Steam. The typed text reaches Base's row only once
            // focus leaves the box for OK.
            Assert.Equal(new[] { "CF1", "Loss", "M1" }, Offered("calcVarEquation"));
            Field<BelneLia.IntellisenseBox.MagicTextBox>("calcVarEquation").TextBox.Focus();
            EditorText = "[CF1] * 3";
            Field<Button>("btnOK").Focus();
            Application.DoEvents();
            Assert.Equal("[CF1] * 3", Data.tblEquationDefinition.Rows[0]["EqnString"]);
        }

        [Fact]
        public void EvaluateShowsTheValueWithItsUnitOrTheErrorMark()
        {
            Pick(1);
            Click("btnEvaluateCalcVar");
            // Evaluate puts the computed value and its unit where the ? stood. For a broken
            // expression such as "[CF1] +", it instead sets an error on calcVarEquation whose text
            // contains "Missing value".
            Assert.Equal("Steam = 29 kg/h", Field<Label>("calcVarEqnID").Text);

            EditorText = "[CF1] +";
            Click("btnEvaluateCalcVar");
            Assert.Contains("Missing value", Field<ErrorProvider>("eqnEvalErrorProvider").GetError(Field<Control>("calcVarEquation")));
        }

        [Fact]
        public void ViewerEvaluatesThePickedEquation()
        {
            // Choosing Steam in the viewer's combo and evaluating there gives the same text in the
            // viewer's own label.
            Field<ComboBox>("comboBoxDemVars").SelectedItem = "Steam";
            Click("btnEvaluateDemandCalc");
            Assert.Equal("Steam = 29 kg/h", Field<Label>("demandCalcVar").Text);
        }

        [Fact]
        public void VariableFilterChangesWhatTheEquationBoxesOffer()
        {
            // The filter dialog opens with the current settings: equation variables off, user
            // variables on. Swapping them makes both boxes offer Base and Steam along with CF1 and
            // M1, and drop Loss.
            Dialogs.Answer<VariableFilter>(f =>
            {
                Assert.False(f.ShowEquationVariables);
                Assert.True(f.ShowUserVariables);
                f.ShowEquationVariables = true;
                f.ShowUserVariables = false;
                Dialogs.Click(f, "btnOK");
            });
            Click("btnVariableFilter");
            Assert.Equal(new[] { "Base", "CF1", "M1", "Steam" }, Offered("calcVarEquation"));
            Assert.Equal(new[] { "Base", "CF1", "M1", "Steam" }, Offered("demandCalcEquation"));
        }

        [Fact]
        public void OkSavesAndTellsTheHost()
        {
            // The sink counts the control's notifications to its host. OK writes the deleted Base
            // row and the changed value to the database and notifies once.
            int heard = 0;
            Control.AddEventSink(() => heard++);
            Data.tblEquationDefinition.Rows[0].Delete();
            ((DemandData.tblUserVariablesRow)Data.tblUserVariables.Rows[0]).VarValue = "6";
            Click("btnOK");
            Assert.Equal(1, heard);
            Assert.Equal(new object[] { "Steam" }, Database.Query("SELECT EqnID FROM tblEquationDefinition"));
            Assert.Equal(new object[] { "6" }, Database.Query("SELECT VarValue FROM tblUserVariables"));
        }

        [Fact]
        public void CancelAsksThenDiscardsOrSaves()
        {
            // Answering Yes to "Discard Changes?" rolls the value back to the stored "5".
            // Answering No saves "7" instead. Each cancel notifies the host, so the count is two.
            int heard = 0;
            Control.AddEventSink(() => heard++);
            Data.tblUserVariables.Rows[0]["VarValue"] = "6";
            Dialogs.AnswerMessage(DialogResult.Yes, Captions);
            Click("btnCancel");
            Assert.Equal("5", Data.tblUserVariables.Rows[0]["VarValue"]);

            Data.tblUserVariables.Rows[0]["VarValue"] = "7";
            Dialogs.AnswerMessage(DialogResult.No, Captions);
            Click("btnCancel");
            Assert.Equal(new object[] { "7" }, Database.Query("SELECT VarValue FROM tblUserVariables"));
            Assert.Equal(new[] { "Discard Changes?", "Discard Changes?" }, Captions);
            Assert.Equal(2, heard);
        }

        [Fact]
        public void RevertDiscardsChangesAfterConfirmationAndShowsTheDataAgain()
        {
            // This AnswerMessage is given no Captions, so the revert confirmation is answered
            // without being recorded. Afterwards nothing is pending, and the grid and combo hold
            // only Base and Steam again.
            Dialogs.Answer<AddEquationForm>(f =>
            {
                f.ID = "Power";
                Dialogs.Click(f, "btnOK");
            });
            Click("btnAdd");
            Dialogs.AnswerMessage(DialogResult.Yes);
            Field<MenuItem>("menuItemRevert").PerformClick();
            Assert.False(Control.ChangesToBeSaved());
            Assert.Equal(2, ((DataView)Field<DataGrid>("calcVarGrid").DataSource).Count);
            Assert.Equal(new object[] { "Base", "Steam" }, Field<ComboBox>("comboBoxDemVars").Items.Cast<object>());
        }

        [Fact]
        public void HostCallsReportAndSaveTheVariables()
        {
            // SetInputVariables takes names separated by a comma and a space, and gives CF9 the
            // XinVal rows CF9.1 and CF9.2. The Get methods join names with bare commas and mode
            // values as value=text pairs. The new rows stay pending until SaveChanges, after which
            // the database counts two for CF9.
            Assert.True(Control.SetInputVariables("CF1, CF9"));
            Assert.Equal(new[] { "CF9.1", "CF9.2" }, Data.XinVal.Select("DFID = 'CF9'").Select(r => r["ID"]));
            Assert.Equal("M1", Control.GetModeVariables());
            Assert.Equal("M1.On=On,M1.Off=Off", Control.GetModeVariableValues("M1"));
            Assert.Equal("CF1,CF9", Control.GetProcessVariables());
            Assert.Equal("Steam", Control.GetDemandVariables());
            Assert.True(Control.ChangesToBeSaved());
            Control.SaveChanges();
            Assert.False(Control.ChangesToBeSaved());
            Assert.Equal(2L, Database.Query("SELECT COUNT(*) FROM XinVal WHERE DFID = 'CF9'")[0]);
        }

        [Theory]
        [InlineData("Base", "Duplicate Equation ID", false)]
        [InlineData("CF1", "Unable to create variable", false)]
        [InlineData("M1", "Unable to create variable", false)]
        [InlineData("Loss", "Unable to create variable", false)]
        [InlineData("Other", "Unable to add equation", true)]
        public void AddEquationRefusesATakenIDAndADemandVariableWithNoUtilityDemand(string id, string caption, bool freeAsPlainEquation)
        {
            // First pass, with DemandVariable ticked: Base clashes with an equation ID, CF1, M1
            // and Loss clash with existing variables, and Other is refused with its own caption.
            // In every case neither table grows.
            Dialogs.Answer<AddEquationForm>(f =>
            {
                f.ID = id;
                f.DemandVariable = true;
                Dialogs.AnswerMessage(DialogResult.OK, Captions);
                Dialogs.Click(f, "btnOK");
            });
            Click("btnAdd");
            Assert.Equal(new[] { caption }, Captions);
            Assert.Equal(2, Data.tblEquationDefinition.Rows.Count);
            Assert.Equal(1, Data.DemandCalcsEquations.Rows.Count);

            // Second pass, without the tick: only Other is added, giving three equations.
            // Disposing the returned Timer stops the answer that, for Other, no message box used.
            Timer refusal = null;
            Dialogs.Answer<AddEquationForm>(f =>
            {
                f.ID = id;
                refusal = Dialogs.AnswerMessage(DialogResult.OK);
                Dialogs.Click(f, "btnOK");
            });
            Click("btnAdd");
            refusal.Dispose();
            Assert.Equal(freeAsPlainEquation ? 3 : 2, Data.tblEquationDefinition.Rows.Count);
        }

        [Fact]
        public void AddEquationKeepsTheDialogOpenWithNoID()
        {
            // With no ID entered, OK shows "Missing Values" and leaves the form open. Cancel then
            // closes it, and nothing is added.
            Dialogs.Answer<AddEquationForm>(f =>
            {
                Dialogs.AnswerMessage(DialogResult.OK, Captions);
                Dialogs.Click(f, "btnOK");
                Assert.True(f.Visible);
                Dialogs.Click(f, "btnCancel");
            });
            Click("btnAdd");
            Assert.Equal(new[] { "Missing Values" }, Captions);
            Assert.Equal(2, Data.tblEquationDefinition.Rows.Count);
        }
    }

    /// <summary>The editor over a demand variable whose equation is not written yet.</summary>
    public class EditorWithNoEquationsTests : EditorTest
    {
        /// <summary>
        /// The base class is given SQL that empties tblEquationDefinition, along with "Steam", so
        /// the demand variable Steam starts with no equation row.
        /// </summary>
        public EditorWithNoEquationsTests() : base("DELETE FROM tblEquationDefinition;", "Steam")
        {
        }

        [Fact]
        public void LeavingTheViewerMakesTheDemandVariablesEquation()
        {
            // Moving focus from the empty viewer box to OK creates Steam's row. Its columns from
            // the third on are the description "Steam equation" and an empty equation string.
            Field<BelneLia.IntellisenseBox.MagicTextBox>("demandCalcEquation").TextBox.Focus();
            Field<Button>("btnOK").Focus();
            Application.DoEvents();
            Assert.Equal(new object[] { "Steam equation", "" }, Data.tblEquationDefinition.Select("EqnID = 'Steam'").Single().ItemArray.Skip(2));
        }
    }
}
