/*
 * A modal dialog that collects a variable's ID, description, value and type (user, mode or
 * production rate), plus a default value and, for mode variables, an ordered list of allowed mode
 * values. Callers set VariableType before VariableValue and DefaultValue, because those setters
 * write to the box the checked radio button selects. Each radio handler swaps which of two
 * overlapping control sets is visible: free-text boxes and the mode list for mode variables,
 * numeric-only boxes filtered by NumbersOnly for the others. OK validates against the checked type
 * and only then copies the ID and description into the fields the getters return.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace BelneLia.ATUDFEEquationEditor
{
    [ComVisible(false)]
    public class AddUserVariable : System.Windows.Forms.Form
    {
        private Button btnCancel;
        private Button btnOK;
        private Label label2;
        private Label label1;
        private Label label3;
        private TextBox varDesc;
        private TextBox varID;
        private TextBox varValue;
        /// <summary>
        /// The getters for ID, description, value and type return these backing fields. They hold
        /// whatever the caller set until btnOK_Click overwrites them, so after Cancel they still
        /// hold the caller's values.
        /// </summary>
        private string m_varID;
        private string m_varDesc;
        private string m_varValue;
        private VariableType m_varType;
        private RadioButton radioUserVariable;
        private RadioButton radioMode;
        private RadioButton radioProduction;
        private GroupBox groupBox1;
        private TextBox textDefaultValue;
        private Label labelModes;
        private ListBox listBoxModes;
        private ContextMenu rmbModeMenu;
        private MenuItem menuItem4;
        private MenuItem menuItem7;
        private MenuItem menuItemAdd;
        private MenuItem menuItemDelete;
        private MenuItem menuItemEdit;
        private MenuItem menuItemUp;
        private MenuItem menuItemDown;
        private MenuItem menuItemSetDefault;
        private Label labelUnits;
        private string m_sUnit;
        private TextBox textBoxNumeric;
        /// <summary>
        /// Taken from the current culture at construction, for example '.' or ','. NumbersOnly
        /// compares every keystroke in both numeric boxes against it.
        /// </summary>
        private char decimalSeperator;
        private Label lblDefaultValue;
        private TextBox textBoxDefaultNumeric;
        /// <summary>
        /// Assigning this field directly skips the title change that the Editing setter performs.
        /// </summary>
        public bool m_bEditing;

        public AddUserVariable()
        {
            InitializeComponent();
            decimalSeperator = Convert.ToChar(System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            // The starting state is false, so this fires radioUserVariable_CheckedChanged, which
            // sets the first visibility. Without it, both overlapping value boxes would show at
            // once.
            radioUserVariable.Checked = true;
            textBoxNumeric.Text = "";
            // F1 in the dialog opens the help topic given by this number.
            HelpRequested += new HelpEventHandler(AddUserVariable_HelpRequested);
        }

        private void AddUserVariable_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            BelneLia.ATULogger.HtmlHelp.ShowHelp(680337);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Only the window title depends on this flag. Validation and the values are the same in
        /// both modes.
        /// </summary>
        public bool Editing
        {
            get
            {
                return m_bEditing;
            }
            set
            {
                m_bEditing = value;
                if (m_bEditing)
                {
                    this.Text = "Edit Variable";
                }
                else
                {
                    this.Text = "Add Variable";
                }
            }
        }

        public string VariableID
        {
            get
            {
                return m_varID;
            }
            set
            {
                m_varID = value;
                varID.Text = m_varID;
            }
        }

        public string VariableDescription
        {
            get
            {
                return m_varDesc;
            }
            set
            {
                m_varDesc = value;
                varDesc.Text = m_varDesc;
            }
        }

        /// <summary>
        /// The setter routes the value by the current radio: varValue for mode, textBoxNumeric
        /// otherwise. If VariableType is set afterwards, a mode value ends up in the hidden numeric
        /// box.
        /// </summary>
        public string VariableValue
        {
            get
            {
                return m_varValue;
            }
            set
            {
                m_varValue = value;
                if (radioMode.Checked)
                {
                    varValue.Text = value;
                    return;
                }
                textBoxNumeric.Text = value;
            }
        }

        /// <summary>
        /// Checking a radio button fires its CheckedChanged handler, which swaps the visible
        /// controls. Any type other than production rate or mode checks the user radio, while
        /// m_varType keeps the value given.
        /// </summary>
        public VariableType VariableType
        {
            get
            {
                return m_varType;
            }
            set
            {
                m_varType = value;
                switch (m_varType)
                {
                    case VariableType.VAR_PRODUCTIONRATE:
                        radioProduction.Checked = true;
                        break;
                    case VariableType.VAR_MODE:
                        radioMode.Checked = true;
                        break;
                    default:
                        radioUserVariable.Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// There is no backing field here. Both get and set go to the live box chosen by radioMode,
        /// so the getter returns the box's text even after Cancel and depends on the radio state at
        /// the time it is read.
        /// </summary>
        public string DefaultValue
        {
            get
            {
                if (radioMode.Checked)
                {
                    return textDefaultValue.Text;
                }
                return textBoxDefaultNumeric.Text;
            }
            set
            {
                if (radioMode.Checked)
                {
                    textDefaultValue.Text = value;
                    return;
                }
                textBoxDefaultNumeric.Text = value;
            }
        }

        /// <summary>
        /// The getter copies the list items in display order, so an empty list gives an empty
        /// array. The setter appends to any existing items without clearing them and without the
        /// duplicate check that menuItemAdd applies.
        /// </summary>
        public string[] ModeValues
        {
            get
            {
                string[] ret = new string[listBoxModes.Items.Count];
                for (int i = 0; i < listBoxModes.Items.Count; ++i)
                {
                    ret[i] = listBoxModes.Items[i].ToString();
                }
                return ret;
            }
            set
            {
                foreach (string mode in value)
                {
                    listBoxModes.Items.Add(mode);
                }
            }
        }

        public string Unit
        {
            get
            {
                return m_sUnit;
            }
            set
            {
                m_sUnit = value;
                labelUnits.Text = value;
            }
        }

        /// <summary>
        /// textBoxNumeric and varValue share the location (117, 72), as do textBoxDefaultNumeric
        /// and textDefaultValue at (232, 99). The radio handlers must therefore hide one box of
        /// each pair.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddUserVariable));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.varDesc = new System.Windows.Forms.TextBox();
            this.varID = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.varValue = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.radioUserVariable = new System.Windows.Forms.RadioButton();
            this.radioMode = new System.Windows.Forms.RadioButton();
            this.radioProduction = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textDefaultValue = new System.Windows.Forms.TextBox();
            this.listBoxModes = new System.Windows.Forms.ListBox();
            this.rmbModeMenu = new System.Windows.Forms.ContextMenu();
            this.menuItemAdd = new System.Windows.Forms.MenuItem();
            this.menuItemDelete = new System.Windows.Forms.MenuItem();
            this.menuItemEdit = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItemUp = new System.Windows.Forms.MenuItem();
            this.menuItemDown = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItemSetDefault = new System.Windows.Forms.MenuItem();
            this.labelModes = new System.Windows.Forms.Label();
            this.labelUnits = new System.Windows.Forms.Label();
            this.textBoxNumeric = new System.Windows.Forms.TextBox();
            this.lblDefaultValue = new System.Windows.Forms.Label();
            this.textBoxDefaultNumeric = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            //
            // btnCancel
            //
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.Location = new System.Drawing.Point(256, 192);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 24);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            //
            // btnOK
            //
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnOK.Location = new System.Drawing.Point(8, 192);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 24);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            //
            // varDesc
            //
            this.varDesc.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.varDesc.Location = new System.Drawing.Point(117, 40);
            this.varDesc.Name = "varDesc";
            this.varDesc.Size = new System.Drawing.Size(216, 20);
            this.varDesc.TabIndex = 1;
            //
            // varID
            //
            this.varID.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.varID.Location = new System.Drawing.Point(117, 8);
            this.varID.Name = "varID";
            this.varID.Size = new System.Drawing.Size(80, 20);
            this.varID.TabIndex = 0;
            //
            // label2
            //
            this.label2.Location = new System.Drawing.Point(0, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(112, 24);
            this.label2.TabIndex = 9;
            this.label2.Text = "Variable description:";
            //
            // label1
            //
            this.label1.Location = new System.Drawing.Point(0, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(112, 24);
            this.label1.TabIndex = 8;
            this.label1.Text = "Variable ID:";
            //
            // varValue
            //
            this.varValue.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.varValue.Location = new System.Drawing.Point(117, 72);
            this.varValue.Name = "varValue";
            this.varValue.Size = new System.Drawing.Size(80, 20);
            this.varValue.TabIndex = 2;
            //
            // label3
            //
            this.label3.Location = new System.Drawing.Point(0, 72);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(112, 24);
            this.label3.TabIndex = 12;
            this.label3.Text = "Variable value:";
            //
            // radioUserVariable
            //
            this.radioUserVariable.Location = new System.Drawing.Point(8, 160);
            this.radioUserVariable.Name = "radioUserVariable";
            this.radioUserVariable.Size = new System.Drawing.Size(104, 24);
            this.radioUserVariable.TabIndex = 13;
            this.radioUserVariable.Text = "User Variable";
            this.radioUserVariable.CheckedChanged += new System.EventHandler(this.radioUserVariable_CheckedChanged);
            //
            // radioMode
            //
            this.radioMode.Location = new System.Drawing.Point(8, 128);
            this.radioMode.Name = "radioMode";
            this.radioMode.Size = new System.Drawing.Size(104, 24);
            this.radioMode.TabIndex = 14;
            this.radioMode.Text = "Mode Variable";
            this.radioMode.CheckedChanged += new System.EventHandler(this.radioMode_CheckedChanged);
            //
            // radioProduction
            //
            this.radioProduction.Location = new System.Drawing.Point(8, 96);
            this.radioProduction.Name = "radioProduction";
            this.radioProduction.Size = new System.Drawing.Size(152, 24);
            this.radioProduction.TabIndex = 15;
            this.radioProduction.Text = "Production Rate Variable";
            this.radioProduction.CheckedChanged += new System.EventHandler(this.radioProduction_CheckedChanged);
            //
            // groupBox1
            //
            this.groupBox1.Location = new System.Drawing.Point(152, 91);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(2, 96);
            this.groupBox1.TabIndex = 16;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "groupBox1";
            //
            // textDefaultValue
            //
            this.textDefaultValue.Location = new System.Drawing.Point(232, 99);
            this.textDefaultValue.Name = "textDefaultValue";
            this.textDefaultValue.Size = new System.Drawing.Size(104, 20);
            this.textDefaultValue.TabIndex = 18;
            //
            // listBoxModes
            //
            this.listBoxModes.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.listBoxModes.ContextMenu = this.rmbModeMenu;
            this.listBoxModes.Location = new System.Drawing.Point(232, 128);
            this.listBoxModes.Name = "listBoxModes";
            this.listBoxModes.Size = new System.Drawing.Size(104, 56);
            this.listBoxModes.TabIndex = 19;
            //
            // rmbModeMenu
            //
            this.rmbModeMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemAdd,
            this.menuItemDelete,
            this.menuItemEdit,
            this.menuItem4,
            this.menuItemUp,
            this.menuItemDown,
            this.menuItem7,
            this.menuItemSetDefault});
            //
            // menuItemAdd
            //
            this.menuItemAdd.Index = 0;
            this.menuItemAdd.Text = "Add Mode";
            this.menuItemAdd.Click += new System.EventHandler(this.menuItemAdd_Click);
            //
            // menuItemDelete
            //
            this.menuItemDelete.Index = 1;
            this.menuItemDelete.Text = "Delete Mode";
            this.menuItemDelete.Click += new System.EventHandler(this.menuItemDelete_Click);
            //
            // menuItemEdit
            //
            this.menuItemEdit.Index = 2;
            this.menuItemEdit.Text = "Edit Mode";
            this.menuItemEdit.Click += new System.EventHandler(this.menuItemEdit_Click);
            //
            // menuItem4
            //
            this.menuItem4.Index = 3;
            this.menuItem4.Text = "-";
            //
            // menuItemUp
            //
            this.menuItemUp.Index = 4;
            this.menuItemUp.Text = "Move Up";
            this.menuItemUp.Click += new System.EventHandler(this.menuItemUp_Click);
            //
            // menuItemDown
            //
            this.menuItemDown.Index = 5;
            this.menuItemDown.Text = "Move Down";
            this.menuItemDown.Click += new System.EventHandler(this.menuItemDown_Click);
            //
            // menuItem7
            //
            this.menuItem7.Index = 6;
            this.menuItem7.Text = "-";
            //
            // menuItemSetDefault
            //
            this.menuItemSetDefault.Index = 7;
            this.menuItemSetDefault.Text = "Set As Default";
            this.menuItemSetDefault.Click += new System.EventHandler(this.menuItemSetDefault_Click);
            //
            // labelModes
            //
            this.labelModes.Location = new System.Drawing.Point(160, 128);
            this.labelModes.Name = "labelModes";
            this.labelModes.Size = new System.Drawing.Size(64, 56);
            this.labelModes.TabIndex = 20;
            this.labelModes.Text = "Modes: (right mouse click for options)";
            //
            // labelUnits
            //
            this.labelUnits.Location = new System.Drawing.Point(216, 75);
            this.labelUnits.Name = "labelUnits";
            this.labelUnits.Size = new System.Drawing.Size(100, 13);
            this.labelUnits.TabIndex = 21;
            this.labelUnits.Text = "Units";
            //
            // textBoxNumeric
            //
            this.textBoxNumeric.Location = new System.Drawing.Point(117, 72);
            this.textBoxNumeric.Name = "textBoxNumeric";
            this.textBoxNumeric.Size = new System.Drawing.Size(80, 20);
            this.textBoxNumeric.TabIndex = 22;
            this.textBoxNumeric.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxNumeric_KeyPress);
            //
            // lblDefaultValue
            //
            this.lblDefaultValue.Location = new System.Drawing.Point(160, 102);
            this.lblDefaultValue.Name = "lblDefaultValue";
            this.lblDefaultValue.Size = new System.Drawing.Size(100, 23);
            this.lblDefaultValue.TabIndex = 23;
            this.lblDefaultValue.Text = "Default value:";
            //
            // textBoxDefaultNumeric
            //
            this.textBoxDefaultNumeric.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.textBoxDefaultNumeric.Location = new System.Drawing.Point(232, 99);
            this.textBoxDefaultNumeric.Name = "textBoxDefaultNumeric";
            this.textBoxDefaultNumeric.Size = new System.Drawing.Size(104, 20);
            this.textBoxDefaultNumeric.TabIndex = 24;
            this.textBoxDefaultNumeric.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxDefaultNumeric_KeyPress);
            //
            // AddUserVariable
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(344, 221);
            this.Controls.Add(this.textBoxDefaultNumeric);
            this.Controls.Add(this.textDefaultValue);
            this.Controls.Add(this.varValue);
            this.Controls.Add(this.varDesc);
            this.Controls.Add(this.varID);
            this.Controls.Add(this.listBoxModes);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.radioProduction);
            this.Controls.Add(this.radioMode);
            this.Controls.Add(this.radioUserVariable);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.labelModes);
            this.Controls.Add(this.labelUnits);
            this.Controls.Add(this.lblDefaultValue);
            this.Controls.Add(this.textBoxNumeric);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AddUserVariable";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add Variable";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Only DialogResult changes here. The backing fields keep their previous values.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Only the value box of the checked type counts. Production and mode variables get
            // stricter checks below.
            if ((varID.Text.Length == 0) || (radioMode.Checked ? varValue.Text : textBoxNumeric.Text).Length == 0)
            {
                string message = "You must supply a variable ID and a variable value.";
                MessageBox.Show(message, "Missing Values", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // Production and user variables take their value from the numeric box, and a mode
            // variable's value replaces it below. This assignment, and the m_varType assignments,
            // happen before the later checks, so a rejected OK can still change what VariableValue
            // and VariableType return.
            m_varValue = textBoxNumeric.Text;
            if (radioProduction.Checked)
            {
                m_varType = VariableType.VAR_PRODUCTIONRATE;
                if (textBoxDefaultNumeric.Text.Length <= 0)
                {
                    string message = "You must supply a variable ID, a variable value and a default value for a production rate variable.";
                    MessageBox.Show(message, "Missing Values", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
            }

            if (radioMode.Checked)
            {
                m_varType = VariableType.VAR_MODE;
                if (textDefaultValue.Text.Length <= 0 || listBoxModes.Items.Count <= 0)
                {
                    String message = "You must supply a variable ID, a variable value, a default value and at least one mode value for a mode variable.";
                    MessageBox.Show(message, "Missing Values", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                // IndexOf on the item collection is an exact, case-sensitive string match. For
                // example, a default of "On" fails against a list that holds only "on".
                if (listBoxModes.Items.IndexOf(this.textDefaultValue.Text) == -1)
                {
                    string message = "The default value entered is not one of the mode values entered, either change the default value or add this value to the mode values.";
                    MessageBox.Show(this, message, "Missing Values", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                if (listBoxModes.Items.IndexOf(this.varValue.Text) == -1)
                {
                    string message = "The variable value entered is not one of the mode values entered, either change the variable value or add this value to the mode values.";
                    MessageBox.Show(this, message, "Missing Values", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                m_varValue = varValue.Text;
            }
            if (radioUserVariable.Checked)
            {
                m_varType = VariableType.VAR_USER;
            }

            m_varID = varID.Text;
            m_varDesc = varDesc.Text;

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// This handler does not read Checked, so it also runs when this button becomes unchecked.
        /// It shows the numeric value box, the numeric default box and the units label, and hides
        /// the mode list.
        /// </summary>
        private void radioProduction_CheckedChanged(object sender, EventArgs e)
        {
            lblDefaultValue.Visible = true;
            textDefaultValue.Visible = false;
            textBoxDefaultNumeric.Visible = true;
            labelModes.Visible = false;
            listBoxModes.Visible = false;
            labelUnits.Visible = true;
            textBoxNumeric.Visible = true;
            varValue.Visible = false;
        }

        /// <summary>
        /// A user variable needs no default, so both default boxes and their label are hidden and
        /// only the numeric value box and units show.
        /// </summary>
        private void radioUserVariable_CheckedChanged(object sender, EventArgs e)
        {
            lblDefaultValue.Visible = false;
            textDefaultValue.Visible = false;
            textBoxDefaultNumeric.Visible = false;
            labelModes.Visible = false;
            listBoxModes.Visible = false;
            labelUnits.Visible = true;
            textBoxNumeric.Visible = true;
            varValue.Visible = false;
        }

        /// <summary>
        /// The mode layout swaps in the free-text value and default boxes and the mode list, and
        /// hides the units label, because mode values are names rather than numbers.
        /// </summary>
        private void radioMode_CheckedChanged(object sender, EventArgs e)
        {
            lblDefaultValue.Visible = true;
            textDefaultValue.Visible = true;
            textBoxDefaultNumeric.Visible = false;
            labelModes.Visible = true;
            listBoxModes.Visible = true;
            labelUnits.Visible = false;
            textBoxNumeric.Visible = false;
            varValue.Visible = true;
        }

        /// <summary>
        /// The variable ID box text is passed as ModeID. A returned value already in the list,
        /// compared exactly, is rejected; otherwise it is appended and selected.
        /// </summary>
        private void menuItemAdd_Click(object sender, EventArgs e)
        {
            AddModeValueForm varForm = new AddModeValueForm();
            varForm.ModeID = varID.Text;

            varForm.ShowDialog(this);

            if (varForm.DialogResult == DialogResult.OK)
            {

                string val = varForm.ModeValue;
                if (listBoxModes.Items.IndexOf(val) != -1)
                {
                    MessageBox.Show(this, "Unable to add mode value because a mode value already exists with the name entered for this mode",
                                    "Unable to create mode value");
                    return;
                }

                listBoxModes.Items.Add(val);
                listBoxModes.SelectedIndex = listBoxModes.Items.Count - 1;
            }
        }

        /// <summary>
        /// With nothing selected this does nothing. The default value box is not cleared even if it
        /// named the deleted item.
        /// </summary>
        private void menuItemDelete_Click(object sender, EventArgs e)
        {

            if (listBoxModes.SelectedIndex != -1)
            {
                listBoxModes.Items.Remove(listBoxModes.SelectedItem);
            }
        }

        /// <summary>
        /// The selected item is passed as ModeID. An unchanged value does nothing, and a value that
        /// duplicates another item is rejected. Otherwise the item is replaced in place: with [A,
        /// B, C], editing B to D gives [A, D, C], with index 1 still selected.
        /// </summary>
        private void menuItemEdit_Click(object sender, EventArgs e)
        {
            int curSelected = listBoxModes.SelectedIndex;
            if (curSelected != -1)
            {
                string item = listBoxModes.SelectedItem.ToString();

                AddModeValueForm varForm = new AddModeValueForm();
                varForm.ModeID = item;

                varForm.ShowDialog(this);

                if (varForm.DialogResult == DialogResult.OK)
                {
                    if (!(item.Equals(varForm.ModeValue)))
                    {
                        if (listBoxModes.Items.IndexOf(varForm.ModeValue) != -1)
                        {
                            MessageBox.Show(this, "Unable to add mode value because a mode value already exists with the name entered for this mode",
                                            "Unable to create mode value");
                            return;
                        }
                        listBoxModes.Items.RemoveAt(curSelected);
                        listBoxModes.Items.Insert(curSelected, varForm.ModeValue);
                        listBoxModes.SelectedIndex = curSelected;
                    }
                }
            }
        }

        /// <summary>
        /// This fills the mode default box, textDefaultValue, with the selected item. btnOK_Click
        /// later requires that text to be in the list.
        /// </summary>
        private void menuItemSetDefault_Click(object sender, EventArgs e)
        {
            if (listBoxModes.SelectedIndex != -1)
            {
                textDefaultValue.Text = listBoxModes.SelectedItem.ToString();
            }
        }

        private void menuItemUp_Click(object sender, EventArgs e)
        {
            int curSelected = listBoxModes.SelectedIndex;
            // A value below 1 covers both no selection (-1) and the top item (0). For example,
            // with [A, B, C] and C selected at index 2, the list becomes [A, C, B] and index 1 is
            // selected.
            if (curSelected < 1)
            {
                return;
            }

            string item = listBoxModes.SelectedItem.ToString();

            listBoxModes.Items.RemoveAt(curSelected);
            listBoxModes.Items.Insert(curSelected - 1, item);
            listBoxModes.SelectedIndex = curSelected - 1;
        }

        private void menuItemDown_Click(object sender, EventArgs e)
        {
            int curSelected = listBoxModes.SelectedIndex;
            // Nothing moves when no item is selected or the last item is selected. Otherwise the
            // item swaps with the one below it, and the selection follows it.
            if (curSelected == -1 || curSelected == listBoxModes.Items.Count - 1)
            {
                return;
            }

            string item = listBoxModes.SelectedItem.ToString();

            listBoxModes.Items.RemoveAt(curSelected);
            listBoxModes.Items.Insert(curSelected + 1, item);
            listBoxModes.SelectedIndex = curSelected + 1;
        }

        private void textBoxNumeric_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Setting Handled to true suppresses the keystroke, so the box never receives a
            // rejected character.
            e.Handled = !NumbersOnly(e.KeyChar, (TextBox)sender);
        }

        /// <summary>
        /// Accepts digits 0–9 (codes 48–57), backspace (8) and the culture's decimal separator, so
        /// a minus sign or letter is refused. A second separator is refused if the box text already
        /// has one anywhere, even inside a selection that the keystroke would replace. For example,
        /// in "3.5" a further '.' is rejected.
        /// </summary>
        private bool NumbersOnly(char c, TextBox t)
        {
            int i = c;
            if ((i < 48 || i > 57) && i != 8 && i != this.decimalSeperator)
            {
                return false;
            }
            if (i == this.decimalSeperator && t.Text.IndexOf(this.decimalSeperator.ToString()) != -1)
            {
                return false;
            }
            return true;
        }

        private void textBoxDefaultNumeric_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = !NumbersOnly(e.KeyChar, (TextBox)sender);
        }
    }
}
