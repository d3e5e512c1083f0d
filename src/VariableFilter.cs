/*
 * Modal dialog of four check boxes that switch equation, mode, production rate and user variables
 * on or off. The caller sets the four Show properties before showing it and reads them back when
 * it closes with DialogResult.OK. Each property reads or writes its box's Checked state directly,
 * so nothing is kept apart from the boxes. OK accepts any mix, including all four unchecked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace BelneLia.ATUDFEEquationEditor
{
    /// <summary>
    /// Which types of variable the equation boxes offer.
    /// </summary>
    [ComVisible(false)]
    public class VariableFilter : System.Windows.Forms.Form
    {
        private Button btnCancel;
        private Button btnOK;
        private CheckBox checkEquation;
        private CheckBox checkMode;
        private CheckBox checkProductionRate;
        private CheckBox checkUser;

        public VariableFilter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Like the other three Show properties, the getter reflects the user's clicks even after
        /// Cancel, so callers should check DialogResult before reading it.
        /// </summary>
        public bool ShowEquationVariables
        {
            get
            {
                return checkEquation.Checked;
            }
            set
            {
                checkEquation.Checked = value;
            }
        }

        public bool ShowModeVariables
        {
            get
            {
                return checkMode.Checked;
            }
            set
            {
                checkMode.Checked = value;
            }
        }

        public bool ShowProdRateVariables
        {
            get
            {
                return checkProductionRate.Checked;
            }
            set
            {
                checkProductionRate.Checked = value;
            }
        }

        public bool ShowUserVariables
        {
            get
            {
                return checkUser.Checked;
            }
            set
            {
                checkUser.Checked = value;
            }
        }

        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.checkEquation = new System.Windows.Forms.CheckBox();
            this.checkMode = new System.Windows.Forms.CheckBox();
            this.checkProductionRate = new System.Windows.Forms.CheckBox();
            this.checkUser = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            //
            // btnCancel
            //
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.Location = new System.Drawing.Point(136, 136);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 24);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            //
            // btnOK
            //
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnOK.Location = new System.Drawing.Point(8, 136);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 24);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            //
            // checkEquation
            //
            this.checkEquation.Location = new System.Drawing.Point(8, 8);
            this.checkEquation.Name = "checkEquation";
            this.checkEquation.Size = new System.Drawing.Size(208, 24);
            this.checkEquation.TabIndex = 0;
            this.checkEquation.Text = "Equation variables";
            //
            // checkMode
            //
            this.checkMode.Location = new System.Drawing.Point(8, 40);
            this.checkMode.Name = "checkMode";
            this.checkMode.Size = new System.Drawing.Size(208, 24);
            this.checkMode.TabIndex = 1;
            this.checkMode.Text = "Mode variables";
            //
            // checkProductionRate
            //
            this.checkProductionRate.Location = new System.Drawing.Point(8, 72);
            this.checkProductionRate.Name = "checkProductionRate";
            this.checkProductionRate.Size = new System.Drawing.Size(208, 24);
            this.checkProductionRate.TabIndex = 2;
            this.checkProductionRate.Text = "Production rate variables";
            //
            // checkUser
            //
            this.checkUser.Location = new System.Drawing.Point(8, 104);
            this.checkUser.Name = "checkUser";
            this.checkUser.Size = new System.Drawing.Size(208, 24);
            this.checkUser.TabIndex = 3;
            this.checkUser.Text = "User variables";
            //
            // VariableFilter
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(224, 165);
            this.Controls.Add(this.checkUser);
            this.Controls.Add(this.checkProductionRate);
            this.Controls.Add(this.checkMode);
            this.Controls.Add(this.checkEquation);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Name = "VariableFilter";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Variable Filter";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Setting DialogResult to Cancel tells the caller to keep its previous choices, since the
        /// boxes are not reset to the values set before showing.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// No check is made here, unlike the other dialogs, because every combination of boxes is
        /// accepted.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
