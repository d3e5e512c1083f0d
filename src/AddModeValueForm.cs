/*
 * Modal dialog that asks for one value of a mode. The caller puts the mode's ID into ModeID, which
 * shows it in a label the user cannot edit. After the dialog closes with DialogResult.OK, the
 * caller reads the typed text from ModeValue. OK refuses an empty value with a message box; Cancel
 * closes with DialogResult.Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace BelneLia.ATUDFEEquationEditor
{
    /// <summary>
    /// Asks for one value of a mode variable.
    /// </summary>
    [ComVisible(false)]
    public class AddModeValueForm : System.Windows.Forms.Form
    {
        private Button btnCancel;
        private Button btnOK;
        private Label label1;
        private Label label2;
        private Label modeID;
        private TextBox modeValue;

        public AddModeValueForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shown to the user as the mode the value belongs to.
        /// </summary>
        public string ModeID
        {
            get
            {
                return modeID.Text;
            }
            set
            {
                modeID.Text = value;
            }
        }

        /// <summary>
        /// Has no stored copy and reads the text box itself, so after Cancel it still returns
        /// whatever was typed; check DialogResult before using it.
        /// </summary>
        public string ModeValue
        {
            get
            {
                return modeValue.Text;
            }
        }

        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.modeID = new System.Windows.Forms.Label();
            this.modeValue = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            //
            // btnCancel
            //
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.Location = new System.Drawing.Point(160, 72);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 24);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            //
            // btnOK
            //
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnOK.Location = new System.Drawing.Point(8, 72);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 24);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            //
            // label1
            //
            this.label1.Location = new System.Drawing.Point(0, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 24);
            this.label1.TabIndex = 3;
            this.label1.Text = "Mode:";
            //
            // label2
            //
            this.label2.Location = new System.Drawing.Point(0, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(80, 24);
            this.label2.TabIndex = 4;
            this.label2.Text = "Mode value:";
            //
            // modeID
            //
            this.modeID.Location = new System.Drawing.Point(85, 8);
            this.modeID.Name = "modeID";
            this.modeID.Size = new System.Drawing.Size(152, 24);
            this.modeID.TabIndex = 5;
            //
            // modeValue
            //
            this.modeValue.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.modeValue.Location = new System.Drawing.Point(85, 40);
            this.modeValue.Name = "modeValue";
            this.modeValue.Size = new System.Drawing.Size(152, 20);
            this.modeValue.TabIndex = 0;
            //
            // AddModeValueForm
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(248, 101);
            this.Controls.Add(this.modeValue);
            this.Controls.Add(this.modeID);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Name = "AddModeValueForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Mode Value";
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
            // Only a zero-length value is refused, so a value of spaces passes; returning without
            // setting DialogResult keeps the dialog open.
            if (modeValue.Text.Length == 0)
            {
                string message = "You must supply a mode value.";
                MessageBox.Show(message, "Missing Values", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
