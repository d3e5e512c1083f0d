/*
 * Exercises the Variables dialog that the editor opens. Each test arms answers for the modal
 * forms, clicks the button that opens them and works on the grid inside the dialog. It then checks
 * the rows that reached the shared DemandData tables and the names the equation box offers. The
 * seeded variables appear in the grid as Loss, M1, CF1. A nested dialog is answered by arming its
 * answer inside the handler of the form that opens it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BelneLia.ATUDataManager;
using BelneLia.ATUDFEEquationEditor;
using Infragistics.Win.UltraWinGrid;
using Xunit;

namespace Tests
{
    /// <summary>Variables... opens DisplayVariables over the editor's variables.</summary>
    public class VariablesDialogTests : EditorTest
    {
        /// <summary>Opens the dialog, does what is asked on its grid, then closes it.</summary>
        void InVariables(Action<DisplayVariables, DataGridView> act)
        {
            // Armed before the click, which blocks until btnCancel closes the dialog; the
            // DataGridView sits inside the UltraGrid control.
            Dialogs.Answer<DisplayVariables>(f =>
            {
                act(f, Dialogs.Field<UltraGrid>(f, "ultraGridVariable").Controls.OfType<DataGridView>().Single());
                Dialogs.Click(f, "btnCancel");
            });
            Click("btnShowVariables");
        }

        static string[] Shown(DataGridView grid)
        {
            // Only visible rows count, so filtered-out variables drop from the result.
            return grid.Rows.Cast<DataGridViewRow>().Where(r => r.Visible).Select(r => r.Cells["varID"].Value.ToString()).ToArray();
        }

        static void Edit(DataGridView grid, string varID, Action<Control> edit)
        {
            // Selects the varValue cell of the row with that ID; EndEdit commits the change that
            // the action makes to the editing control.
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => r.Cells["varID"].Value.Equals(varID)).Cells["varValue"];
            grid.BeginEdit(true);
            edit(grid.EditingControl);
            grid.EndEdit();
        }

        [Fact]
        public void ListsTheVariablesOfTheTypesTheFilterShows()
        {
            InVariables((f, grid) => Assert.Equal(new[] { "Loss", "M1", "CF1" }, Shown(grid)));
            Dialogs.Answer<VariableFilter>(f =>
            {
                // Hiding mode variables drops M1 from the next listing.
                f.ShowModeVariables = false;
                Dialogs.Click(f, "btnOK");
            });
            Click("btnVariableFilter");
            InVariables((f, grid) => Assert.Equal(new[] { "Loss", "CF1" }, Shown(grid)));
        }

        [Fact]
        public void AddCreatesAModeVariableWithTheValuesItsMenuAdds()
        {
            InVariables((f, grid) =>
            {
                Dialogs.Answer<AddUserVariable>(a =>
                {
                    a.VariableID = "M2";
                    a.VariableDescription = "Pump mode";
                    a.VariableType = VariableType.VAR_MODE;
                    foreach (string value in new[] { "Low", "Hgh" })
                    {
                        // Each Add menu click opens AddModeValueForm for M2, and the value typed
                        // there becomes a mode value.
                        Dialogs.Answer<AddModeValueForm>(m =>
                        {
                            Assert.Equal("M2", m.ModeID);
                            Dialogs.Field<TextBox>(m, "modeValue").Text = value;
                            Dialogs.Click(m, "btnOK");
                        });
                        Dialogs.Field<MenuItem>(a, "menuItemAdd").PerformClick();
                    }
                    Dialogs.Answer<AddModeValueForm>(m =>
                    {
                        // The Edit form is expected to carry the selected value, the last added
                        // Hgh, which is renamed High.
                        Assert.Equal("Hgh", m.ModeID);
                        Dialogs.Field<TextBox>(m, "modeValue").Text = "High";
                        Dialogs.Click(m, "btnOK");
                    });
                    Dialogs.Field<MenuItem>(a, "menuItemEdit").PerformClick();
                    a.VariableValue = "High";
                    a.DefaultValue = "Low";
                    Dialogs.Click(a, "btnOK");
                });
                Dialogs.Click(f, "btnAdd");
                Assert.Contains("M2", Shown(grid));
            });
            // Value IDs are the mode ID, a dot and the value. Ordered by Period_ID, the chosen
            // value goes to Period1 and the default to Period2.
            Assert.Equal("M2.Low", ((DemandData.tblModesRow)Data.tblModes.Rows.Find("M2")).DefaultValue);
            Assert.Equal(new[] { "Low", "High" }, Data.tblModeValues.Select("mode_ID = 'M2'").Select(r => r["ValueString"]));
            Assert.Equal(new[] { "M2.High", "M2.Low" }, Data.PeriodModes.Select("mode_ID = 'M2'", "Period_ID").Select(r => r["ModeValueID"]));
            Assert.Contains("M2", Offered("calcVarEquation"));
        }

        [Fact]
        public void AddCreatesUserAndProductionRateVariables()
        {
            InVariables((f, grid) =>
            {
                foreach (VariableType type in new[] { VariableType.VAR_USER, VariableType.VAR_PRODUCTIONRATE })
                {
                    Dialogs.Answer<AddUserVariable>(a =>
                    {
                        // The apostrophe checks that a quote in an ID survives the data layer and
                        // the Find.
                        a.VariableID = type == VariableType.VAR_USER ? "O'Hara" : "CF2";
                        a.VariableType = type;
                        a.VariableValue = "4";
                        a.DefaultValue = "1";
                        Dialogs.Click(a, "btnOK");
                    });
                    Dialogs.Click(f, "btnAdd");
                }
                Assert.True(f.UserVariableChanged);
            });
            Assert.Equal("4", Data.tblUserVariables.Rows.Find("O'Hara")["VarValue"]);
            Assert.Contains("O'Hara", Offered("calcVarEquation"));
            // The production rate becomes XinVal rows holding 4 then 1 in ID order, with 1 also
            // kept as DefaultXVal.
            Assert.Equal(new object[] { 4.0, 1.0 }, Data.XinVal.Select("DFID = 'CF2'", "ID").Select(r => r["X"]));
            Assert.Equal(1.0, Data.DemandForecastingInput.Rows.Find("CF2")["DefaultXVal"]);
        }

        [Theory]
        [InlineData("A[1]", "Invalid Character")]
        [InlineData("Base", "Unable to create variable...")]
        [InlineData("CF1", "Unable to create variable...")]
        public void AddRefusesABracketOrATakenName(string id, string caption)
        {
            InVariables((f, grid) =>
            {
                Dialogs.Answer<AddUserVariable>(a =>
                {
                    a.VariableID = id;
                    a.VariableValue = "1";
                    // The message box is answered inside the AddUserVariable handler. Before it
                    // closes, an answer is armed to cancel the AddUserVariable form shown after
                    // it, which ends the loop.
                    Dialogs.Answer<Form>(m => m.GetType().Name == "MessageBoxForm", m =>
                    {
                        Captions.Add(m.Text);
                        Dialogs.Answer<AddUserVariable>(again => Dialogs.Click(again, "btnCancel"));
                        m.DialogResult = DialogResult.OK;
                    });
                    Dialogs.Click(a, "btnOK");
                });
                Dialogs.Click(f, "btnAdd");
            });
            // There is one message with the expected caption, and still only the seeded Loss row.
            Assert.Equal(new[] { caption }, Captions);
            Assert.Single(Data.tblUserVariables.Rows);
        }

        [Fact]
        public void EditedValuesReachTheData()
        {
            InVariables((f, grid) =>
            {
                Edit(grid, "Loss", c => c.Text = "7");
                // abc is expected to be refused, so the 3.5 entered after it is what reaches
                // XinVal for Period1.
                Edit(grid, "CF1", c => c.Text = "abc");
                Edit(grid, "CF1", c => c.Text = "3.5");
            });
            Assert.Equal("7", Data.tblUserVariables.Rows[0]["VarValue"]);
            Assert.Equal(3.5, Data.XinVal.Rows.Find("CF1.1")["X"]);
        }

        [Fact]
        public void PickingAModeValueSetsTheFirstPeriodsMode()
        {
            InVariables((f, grid) => Edit(grid, "M1", c => ((ComboBox)c).SelectedItem = "Off"));
            // The combo shows the value string while the stored ID is M1.Off, and only Period1 is
            // checked.
            Assert.Equal("M1.Off", Data.PeriodModes.Rows.Find("Period1.M1")["ModeValueID"]);
        }

        [Fact]
        public void DeleteKeyRemovesTheSelectedVariableAfterConfirmation()
        {
            InVariables((f, grid) =>
            {
                // Row 2 is CF1 in the seeded order.
                grid.Rows[2].Selected = true;
                Dialogs.AnswerMessage(DialogResult.Yes, Captions);
                // OnKeyDown is protected, so the Delete key is raised by reflection; the message
                // answer is armed first because the confirmation blocks.
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { new KeyEventArgs(Keys.Delete) });
                Assert.Equal(new[] { "Loss", "M1" }, Shown(grid));
            });
            Assert.Equal(new[] { "Confirm Delete" }, Captions);
            Assert.Empty(Data.DemandForecastingInput.Select());
            // CF1 was the only production rate, so removing it empties its input row and both
            // XinVal rows.
            Assert.Empty(Data.XinVal.Select());
        }
    }
}
