/*
 * Modal dialog for naming an equation that is being added or edited. The caller sets Editing to
 * pick the title and fills ID, Description and DemandVariable. It then shows the form and reads
 * the values back once the form closes with DialogResult.OK. OK refuses an empty ID and keeps the
 * dialog open; otherwise it copies the ID and description text into m_eqnID and m_eqnDesc. Cancel
 * closes with DialogResult.Cancel and copies nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace BelneLia.ATUDFEEquationEditor
{
    [ComVisible(false)]
    public class AddEquationForm : System.Windows.Forms.Form
    {
        private Button btnCancel;
        private Button btnOK;
        private Label label1;
        private Label label2;
        private TextBox eqnID;
        private TextBox eqnDesc;
        private CheckBox checkDemandVariable;
        /// <summary>
        /// Only a successful OK writes these, so after Cancel they keep whatever they held before;
        /// the ID and Description properties give the boxes' current text instead.
        /// </summary>
        public string m_eqnID;
        public string m_eqnDesc;
        /// <summary>
        /// Setting this field directly leaves the title as it was; only the Editing setter changes
        /// both.
        /// </summary>
        public bool m_bEditing;

        public AddEquationForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Changes only the window title.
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
                    this.Text = "Edit Equation";
                }
                else
                {
                    this.Text = "Add Equation";
                }
            }
        }

        public string ID
        {
            get
            {
                return eqnID.Text;
            }
            set
            {
                eqnID.Text = value;
            }
        }

        public string Description
        {
            get
            {
                return eqnDesc.Text;
            }
            set
            {
                eqnDesc.Text = value;
            }
        }

        /// <summary>
        /// Whether the equation defines a demand variable.
        /// </summary>
        public bool DemandVariable
        {
            get
            {
                return checkDemandVariable.Checked;
            }
            set
            {
                checkDemandVariable.Checked = value;
            }
        }

        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.eqnID = new System.Windows.Forms.TextBox();
            this.eqnDesc = new System.Windows.Forms.TextBox();
            this.checkDemandVariable = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            //
            // btnCancel
            //
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.Location = new System.Drawing.Point(256, 104);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 24);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            //
            // btnOK
            //
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnOK.Location = new System.Drawing.Point(8, 104);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 24);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            //
            // label1
            //
            this.label1.Location = new System.Drawing.Point(0, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(112, 24);
            this.label1.TabIndex = 5;
            this.label1.Text = "Equation ID:";
            //
            // label2
            //
            this.label2.Location = new System.Drawing.Point(0, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(112, 24);
            this.label2.TabIndex = 6;
            this.label2.Text = "Equation description:";
            //
            // eqnID
            //
            this.eqnID.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.eqnID.Location = new System.Drawing.Point(117, 8);
            this.eqnID.Name = "eqnID";
            this.eqnID.Size = new System.Drawing.Size(120, 20);
            this.eqnID.TabIndex = 0;
            //
            // eqnDesc
            //
            this.eqnDesc.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.eqnDesc.Location = new System.Drawing.Point(117, 40);
            this.eqnDesc.Name = "eqnDesc";
            this.eqnDesc.Size = new System.Drawing.Size(216, 20);
            this.eqnDesc.TabIndex = 1;
            //
            // checkDemandVariable
            //
            this.checkDemandVariable.Location = new System.Drawing.Point(117, 72);
            this.checkDemandVariable.Name = "checkDemandVariable";
            this.checkDemandVariable.Size = new System.Drawing.Size(216, 24);
            this.checkDemandVariable.TabIndex = 2;
            this.checkDemandVariable.Text = "Defines a demand variable";
            //
            // AddEquationForm
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(344, 133);
            this.Controls.Add(this.checkDemandVariable);
            this.Controls.Add(this.eqnDesc);
            this.Controls.Add(this.eqnID);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Name = "AddEquationForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add Equation";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Only a zero-length ID is refused, so an ID of spaces passes; returning here without
            // setting DialogResult leaves the dialog open for another try.
            if (eqnID.Text.Length == 0)
            {
                string message = "You must supply an equation ID.";
                MessageBox.Show(message, "Missing Values", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            m_eqnID = eqnID.Text;
            m_eqnDesc = eqnDesc.Text;

            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
