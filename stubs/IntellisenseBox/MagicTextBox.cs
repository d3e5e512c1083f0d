// Stand-in for the maker's equation text box (BelneLia.IntellisenseBox.MagicTextBox): a text box
// where typing '[' offers the visible variables, and the one picked (Enter or double-click) is
// inserted with its closing ']'. Only the members the component uses are here.
using System.Data;
using System.Windows.Forms;
using IntelliBox;

namespace BelneLia.IntellisenseBox
{
    public class MagicTextBox : UserControl
    {
        private readonly TextBox textBox = new TextBox();
        private readonly VariableListBox variableListBox = new VariableListBox();
        private int insertAt;

        public MagicTextBox()
        {
            textBox.Multiline = true;
            textBox.ScrollBars = ScrollBars.Vertical;
            textBox.Dock = DockStyle.Fill;
            variableListBox.Dock = DockStyle.Right;
            variableListBox.Width = 220;
            variableListBox.Visible = false;
            Controls.Add(textBox);
            Controls.Add(variableListBox);
            textBox.KeyPress += new KeyPressEventHandler(textBox_KeyPress);
            variableListBox.VariablePicked += new System.EventHandler(variableListBox_VariablePicked);
        }

        public TextBox TextBox
        {
            get { return textBox; }
        }

        public string mtbText
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        public bool UserEdit { get; set; }

        public DataTable VariableList { get; set; }

        public string VariableDisplayMember { get; set; }

        public string VariableDescriptionMember { get; set; }

        public string VariableValueMember { get; set; }

        public string VariableVisibilityMember { get; set; }

        /// <summary>
        /// Fills the pop-up list with the variables whose visibility column holds "1", sorted by
        /// name, each shown with its description.
        /// </summary>
        public void PopulateSortedListBox()
        {
            variableListBox.Items.Clear();
            if (VariableList == null)
            {
                return;
            }
            foreach (DataRow row in VariableList.Select(VariableVisibilityMember + " = '1'", VariableDisplayMember))
            {
                variableListBox.Items.Add(new VariableListBox.Entry(row[VariableDisplayMember].ToString(), row[VariableDescriptionMember].ToString()));
            }
        }

        private void textBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '[' && !textBox.ReadOnly && variableListBox.Items.Count > 0)
            {
                e.Handled = true;
                textBox.SelectedText = "[";
                insertAt = textBox.SelectionStart;
                variableListBox.SelectedIndex = 0;
                variableListBox.Visible = true;
                variableListBox.Focus();
            }
        }

        private void variableListBox_VariablePicked(object sender, System.EventArgs e)
        {
            variableListBox.Visible = false;
            textBox.Focus();
            VariableListBox.Entry picked = variableListBox.SelectedItem as VariableListBox.Entry;
            textBox.SelectionStart = insertAt;
            textBox.SelectionLength = 0;
            if (picked != null)
            {
                textBox.SelectedText = picked.Name + "]";
            }
        }
    }
}

namespace IntelliBox
{
    /// <summary>
    /// The pop-up list of variables. Enter or a double-click picks the selected one; Escape
    /// closes the list with nothing picked.
    /// </summary>
    public class VariableListBox : ListBox
    {
        public event System.EventHandler VariablePicked;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
            {
                if (e.KeyCode == Keys.Escape)
                {
                    SelectedIndex = -1;
                }
                e.Handled = true;
                VariablePicked(this, e);
            }
        }

        protected override void OnDoubleClick(System.EventArgs e)
        {
            base.OnDoubleClick(e);
            VariablePicked(this, e);
        }

        public class Entry
        {
            public Entry(string name, string description)
            {
                Name = name;
                Description = description;
            }

            public string Name { get; private set; }

            public string Description { get; private set; }

            public override string ToString()
            {
                return Name + " - " + Description;
            }
        }
    }
}
