using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using BelneLia.EquationLibrary;
using BelneLia.IntellisenseBox;
using System.Data.SqlClient;
using System.Data;
using BelneLia.ATUDataManager;
using BelneLia.ATULogger;

namespace BelneLia.ATUDFEEquationEditor
{
	/// <summary>
	/// User control for editing and evaluating demand forecasting equations.
	/// </summary>
	public class ATUDFEEquationEditor:System.Windows.Forms.UserControl ,IDfeEqnControl
	{
		private System.Windows.Forms.Button btnShowVariables;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.DataGrid calcVarGrid;
		private System.Windows.Forms.Label demandCalcVar;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		/// <summary>
		/// Stored by Product_Version and not read again in this control.
		/// </summary>
		private string m_sProductVersion;
		/// <summary>
		/// Unit text appended to evaluation results. Unit sets it, and it is replaced by the
		/// internal unit of a matching equipment property when a grid row or viewer equation is
		/// chosen. An empty string shows the bare number.
		/// </summary>
		private string m_sUnit;
		/// <summary>
		/// The registry path is built as ATUTILTYKEY + "38.0" + ATDBKEY, and both
		/// GetDemandDataLocation and ConnectionString read their values from that path.
		/// </summary>
		private const string ATUTILTYKEY = @"Software\Belnelia\Aspen Utilities\";
		private const string ATDBKEY = @"\Databases";
		/// <summary>
		/// The demand database connection. PopulateDataSet creates it only while it is null and
		/// reuses it after that, but it opens a new profile connection on every call.
		/// </summary>
		private SqlConnection m_dbCon;
		/// <summary>
		/// One adapter for each table that PopulateDataSet fills. oDemVarAdpt reads through the
		/// profile connection, and all the others read through m_dbCon.
		/// </summary>
		private SqlDataAdapter oDemCalcsEqnAdpt;
		private SqlDataAdapter otblEqnDefAdpt;
		private SqlDataAdapter otblUserVarAdpt;
		private SqlDataAdapter otblModesAdpt;
		private SqlDataAdapter otblModeValsAdpt;
		private SqlDataAdapter oPeriodModesAdpt;
		private SqlDataAdapter oDemForeInputAdpt;
		private SqlDataAdapter oXinValAdpt;
		private SqlDataAdapter oPeriodAdpt;
		private SqlDataAdapter oDemVarAdpt;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// The table name used when equation data sets are built, and when their tables are looked
		/// up by name.
		/// </summary>
		private string m_EqnDefTableName = "tblEquationDefinition"; 
		/// <summary>
		/// Static, so every instance of the control shares one event source. Each constructor
		/// replaces it, and AddEventSink and OnClickButton work on whichever source was created
		/// last.
		/// </summary>
		private static DfeEquationEditorEvent m_eventSrc;
		private DataSet m_EquationData;
		/// <summary>
		/// Set to the data manager's Demand_Data inside demandCalcEquation_LostFocus, just before a
		/// missing equation row is added through it.
		/// </summary>
		private DataSet m_currentDemandCalcEquation;
		/// <summary>
		/// UpdateUserVariableDataSet syncs the first table of this data set, and its Rows.Find
		/// calls need that table to have VarID as its primary key.
		/// </summary>
		private DataSet m_UserVariableData;
		/// <summary>
		/// Set from the variables dialog result. Save, Cancel and Revert set it back to false.
		/// </summary>
		private bool anyUserVarChangeMade;
		/// <summary>
		/// Set to true by text edits, adds and deletes. Save, Cancel and Revert set it back to
		/// false.
		/// </summary>
		private bool anyChangeMade = false;
		private DfeEquationHelperFunctions myHelper;
		/// <summary>
		/// The stored text of the equation now in the editor. calcVarEquation_TextChanged compares
		/// the editor text against it to decide whether anything changed.
		/// </summary>
		private string initialCalcVarEquation;
		/// <summary>
		/// The viewer text set by PopulateControl. demandCalcEquation_TextChanged compares the
		/// viewer text against it.
		/// </summary>
		private string initialDemandCalcEquation;
		private string m_DemandCalcID = string.Empty;
		private string m_DemandCalcDescription = string.Empty;
		/// <summary>
		/// The equation shown in the viewer. PopulateVariableDefinitionTable leaves it out of the
		/// variable list, and the viewer's focus and text handlers read and write its row.
		/// </summary>
		private string m_DemandCalcEquationID = string.Empty;
		/// <summary>
		/// Keeps its default of 0, which is the "Equation ID" column that populateCalcVarGrid adds
		/// first to the grid table.
		/// </summary>
		private int eqnIdFieldIndex;
		/// <summary>
		/// Equation variables start hidden, while production rate, mode and user variables start
		/// visible. btnVariableFilter_Click changes all four flags.
		/// </summary>
		private bool m_showEqnIDVars;
		private bool m_showProdRateVars = true;
		private bool m_showModeVars = true;
		private bool m_showUserVars = true;
		private System.Windows.Forms.DataGridTableStyle eqnGridTableStyle;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxEqnID;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxEqnDesc;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxEqnString;
		/// <summary>
		/// The editable equation box. Its inner TextBox gets text and focus handlers from
		/// Initialize_Control.
		/// </summary>
		private BelneLia.IntellisenseBox.MagicTextBox calcVarEquation;
		/// <summary>
		/// The viewer box. The constructor makes it read-only, and it shows whichever equation
		/// comboBoxDemVars selects.
		/// </summary>
		private BelneLia.IntellisenseBox.MagicTextBox demandCalcEquation;
		private System.Windows.Forms.Button btnSet;
		private System.Windows.Forms.Button btnDelete;
		/// <summary>
		/// One row per variable, keyed by varID. The same table is given to both text boxes as
		/// their variable list and to the evaluator as its source of values.
		/// </summary>
		private DataTable m_VariableDefTable;
		private System.Windows.Forms.Button btnEvaluateCalcVar;
		private System.Windows.Forms.Button btnEvaluateDemandCalc;
		private System.Windows.Forms.Label calcVarEqnID;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextAutoNumber;
		private System.Windows.Forms.ErrorProvider eqnEvalErrorProvider;
		private System.Windows.Forms.Button btnVariableFilter;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItemRevert;
		/// <summary>
		/// Built fresh by setDisplayVariableTable each time the variables dialog opens.
		/// </summary>
		private DataTable m_variableDisplayTable;
		private System.Windows.Forms.ComboBox comboBoxDemVars;
		private BelneLia.ATUDataManager.ProfileData m_oProfileData;
		private BelneLia.ATUDataManager.DataManager atudmDataManager;
		private System.Windows.Forms.Button btnEditEquation;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;

		/// <summary>
		/// Gets the data manager and creates the event source before the designer builds the
		/// controls. demandCalcEquation only exists once InitializeComponent has run, which is why
		/// it is made read-only after that call.
		/// </summary>
		public ATUDFEEquationEditor()
		{
			//
			// Required for Windows Form Designer support
			//
			atudmDataManager = BelneLia.ATUDataManager.DataManager.GetDataManager();
			
			m_eventSrc = new DfeEquationEditorEvent();
			InitializeComponent();
			demandCalcEquation.TextBox.ReadOnly = true;
			myHelper = new DfeEquationHelperFunctions();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only when disposing is true. base.Dispose runs in
			// both cases.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.btnShowVariables = new System.Windows.Forms.Button();
			this.btnAdd = new System.Windows.Forms.Button();
			this.calcVarGrid = new System.Windows.Forms.DataGrid();
			this.eqnGridTableStyle = new System.Windows.Forms.DataGridTableStyle();
			this.dataGridTextBoxEqnID = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dataGridTextBoxEqnDesc = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dataGridTextAutoNumber = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dataGridTextBoxEqnString = new System.Windows.Forms.DataGridTextBoxColumn();
			this.demandCalcVar = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.calcVarEquation = new BelneLia.IntellisenseBox.MagicTextBox();
			this.demandCalcEquation = new BelneLia.IntellisenseBox.MagicTextBox();
			this.btnSet = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.btnEvaluateCalcVar = new System.Windows.Forms.Button();
			this.btnEvaluateDemandCalc = new System.Windows.Forms.Button();
			this.calcVarEqnID = new System.Windows.Forms.Label();
			this.eqnEvalErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.btnVariableFilter = new System.Windows.Forms.Button();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuItemRevert = new System.Windows.Forms.MenuItem();
			this.comboBoxDemVars = new System.Windows.Forms.ComboBox();
			this.btnEditEquation = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			((System.ComponentModel.ISupportInitialize)(this.calcVarGrid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.eqnEvalErrorProvider)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnShowVariables
			// 
			this.btnShowVariables.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnShowVariables.Location = new System.Drawing.Point(336, 236);
			this.btnShowVariables.Name = "btnShowVariables";
			this.btnShowVariables.Size = new System.Drawing.Size(104, 24);
			this.btnShowVariables.TabIndex = 7;
			this.btnShowVariables.Text = "Variables...";
			this.btnShowVariables.Click += new System.EventHandler(this.btnShowVariables_Click);
			// 
			// btnAdd
			// 
			this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnAdd.Location = new System.Drawing.Point(6, 236);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(104, 24);
			this.btnAdd.TabIndex = 4;
			this.btnAdd.Text = "Add Equation...";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// calcVarGrid
			// 
			this.calcVarGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.calcVarGrid.CaptionBackColor = System.Drawing.SystemColors.Control;
			this.calcVarGrid.CaptionForeColor = System.Drawing.Color.Black;
			this.calcVarGrid.DataMember = "";
			this.calcVarGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.calcVarGrid.Location = new System.Drawing.Point(5, 15);
			this.calcVarGrid.Name = "calcVarGrid";
			this.calcVarGrid.ReadOnly = true;
			this.calcVarGrid.Size = new System.Drawing.Size(793, 109);
			this.calcVarGrid.TabIndex = 0;
			this.calcVarGrid.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
																									this.eqnGridTableStyle});
			this.calcVarGrid.CurrentCellChanged += new System.EventHandler(this.calcVarGrid_CurrentCellChanged);
			// 
			// eqnGridTableStyle
			// 
			this.eqnGridTableStyle.DataGrid = this.calcVarGrid;
			this.eqnGridTableStyle.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
																												this.dataGridTextBoxEqnID,
																												this.dataGridTextBoxEqnDesc});
			this.eqnGridTableStyle.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.eqnGridTableStyle.MappingName = "tblEquationDefinition";
			this.eqnGridTableStyle.ReadOnly = true;
			// 
			// dataGridTextBoxEqnID
			// 
			this.dataGridTextBoxEqnID.Format = "";
			this.dataGridTextBoxEqnID.FormatInfo = null;
			this.dataGridTextBoxEqnID.HeaderText = "Equation ID";
			this.dataGridTextBoxEqnID.MappingName = "EqnID";
			this.dataGridTextBoxEqnID.Width = 75;
			// 
			// dataGridTextBoxEqnDesc
			// 
			this.dataGridTextBoxEqnDesc.Format = "";
			this.dataGridTextBoxEqnDesc.FormatInfo = null;
			this.dataGridTextBoxEqnDesc.HeaderText = "Description";
			this.dataGridTextBoxEqnDesc.MappingName = "Description";
			this.dataGridTextBoxEqnDesc.Width = 300;
			// 
			// dataGridTextAutoNumber
			// 
			this.dataGridTextAutoNumber.Format = "";
			this.dataGridTextAutoNumber.FormatInfo = null;
			this.dataGridTextAutoNumber.Width = -1;
			// 
			// dataGridTextBoxEqnString
			// 
			this.dataGridTextBoxEqnString.Format = "";
			this.dataGridTextBoxEqnString.FormatInfo = null;
			this.dataGridTextBoxEqnString.Width = -1;
			// 
			// demandCalcVar
			// 
			this.demandCalcVar.AutoSize = true;
			this.demandCalcVar.Location = new System.Drawing.Point(267, 25);
			this.demandCalcVar.Name = "demandCalcVar";
			this.demandCalcVar.Size = new System.Drawing.Size(342, 13);
			this.demandCalcVar.TabIndex = 2;
			this.demandCalcVar.Text = "(Equation Name) =  ? (Please press evaluate to evaluate this equation.)";
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.Location = new System.Drawing.Point(671, 415);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 24);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.OnClickButton);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.Location = new System.Drawing.Point(749, 415);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(72, 24);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.OnClickButton);
			// 
			// calcVarEquation
			// 
			this.calcVarEquation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.calcVarEquation.Location = new System.Drawing.Point(5, 160);
			this.calcVarEquation.mtbText = "";
			this.calcVarEquation.Name = "calcVarEquation";
			this.calcVarEquation.Size = new System.Drawing.Size(791, 70);
			this.calcVarEquation.TabIndex = 3;
			this.calcVarEquation.UserEdit = false;
			this.calcVarEquation.VariableDescriptionMember = "";
			this.calcVarEquation.VariableDisplayMember = "";
			this.calcVarEquation.VariableList = null;
			this.calcVarEquation.VariableValueMember = "";
			this.calcVarEquation.VariableVisibilityMember = "";
			// 
			// demandCalcEquation
			// 
			this.demandCalcEquation.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.demandCalcEquation.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.demandCalcEquation.Location = new System.Drawing.Point(8, 47);
			this.demandCalcEquation.mtbText = "Read Only";
			this.demandCalcEquation.Name = "demandCalcEquation";
			this.demandCalcEquation.Size = new System.Drawing.Size(788, 78);
			this.demandCalcEquation.TabIndex = 3;
			this.demandCalcEquation.UserEdit = false;
			this.demandCalcEquation.VariableDescriptionMember = "";
			this.demandCalcEquation.VariableDisplayMember = "";
			this.demandCalcEquation.VariableList = null;
			this.demandCalcEquation.VariableValueMember = "";
			this.demandCalcEquation.VariableVisibilityMember = "";
			// 
			// btnSet
			// 
			this.btnSet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSet.Location = new System.Drawing.Point(593, 415);
			this.btnSet.Name = "btnSet";
			this.btnSet.Size = new System.Drawing.Size(72, 24);
			this.btnSet.TabIndex = 4;
			this.btnSet.Text = "Set";
			this.btnSet.Visible = false;
			this.btnSet.Click += new System.EventHandler(this.btnSet_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnDelete.Location = new System.Drawing.Point(226, 236);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(104, 24);
			this.btnDelete.TabIndex = 6;
			this.btnDelete.Text = "Delete Equation";
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// btnEvaluateCalcVar
			// 
			this.btnEvaluateCalcVar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnEvaluateCalcVar.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnEvaluateCalcVar.Location = new System.Drawing.Point(5, 130);
			this.btnEvaluateCalcVar.Name = "btnEvaluateCalcVar";
			this.btnEvaluateCalcVar.Size = new System.Drawing.Size(72, 24);
			this.btnEvaluateCalcVar.TabIndex = 1;
			this.btnEvaluateCalcVar.Text = "Evaluate";
			this.btnEvaluateCalcVar.Click += new System.EventHandler(this.btnEvaluateCalcVar_Click);
			// 
			// btnEvaluateDemandCalc
			// 
			this.btnEvaluateDemandCalc.Location = new System.Drawing.Point(189, 16);
			this.btnEvaluateDemandCalc.Name = "btnEvaluateDemandCalc";
			this.btnEvaluateDemandCalc.Size = new System.Drawing.Size(72, 24);
			this.btnEvaluateDemandCalc.TabIndex = 1;
			this.btnEvaluateDemandCalc.Text = "Evaluate";
			this.btnEvaluateDemandCalc.Click += new System.EventHandler(this.btnEvaluateDemandCalc_Click);
			// 
			// calcVarEqnID
			// 
			this.calcVarEqnID.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.calcVarEqnID.Location = new System.Drawing.Point(83, 136);
			this.calcVarEqnID.Name = "calcVarEqnID";
			this.calcVarEqnID.Size = new System.Drawing.Size(692, 18);
			this.calcVarEqnID.TabIndex = 2;
			this.calcVarEqnID.Text = "(Equation Name) = ? (Please press evaluate to evaluate this equation.)";
			// 
			// eqnEvalErrorProvider
			// 
			this.eqnEvalErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.eqnEvalErrorProvider.ContainerControl = this;
			// 
			// btnVariableFilter
			// 
			this.btnVariableFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnVariableFilter.Location = new System.Drawing.Point(446, 236);
			this.btnVariableFilter.Name = "btnVariableFilter";
			this.btnVariableFilter.Size = new System.Drawing.Size(104, 24);
			this.btnVariableFilter.TabIndex = 8;
			this.btnVariableFilter.Text = "Variable Filter...";
			this.btnVariableFilter.Click += new System.EventHandler(this.btnVariableFilter_Click);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItemRevert});
			// 
			// menuItemRevert
			// 
			this.menuItemRevert.Index = 0;
			this.menuItemRevert.Text = "Revert";
			this.menuItemRevert.Click += new System.EventHandler(this.menuItemRevert_Click);
			// 
			// comboBoxDemVars
			// 
			this.comboBoxDemVars.Location = new System.Drawing.Point(6, 19);
			this.comboBoxDemVars.Name = "comboBoxDemVars";
			this.comboBoxDemVars.Size = new System.Drawing.Size(177, 21);
			this.comboBoxDemVars.TabIndex = 0;
			this.comboBoxDemVars.SelectedIndexChanged += new System.EventHandler(this.comboBoxDemVars_SelectedIndexChanged);
			// 
			// btnEditEquation
			// 
			this.btnEditEquation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnEditEquation.Location = new System.Drawing.Point(116, 236);
			this.btnEditEquation.Name = "btnEditEquation";
			this.btnEditEquation.Size = new System.Drawing.Size(104, 24);
			this.btnEditEquation.TabIndex = 5;
			this.btnEditEquation.Text = "Edit Equation...";
			this.btnEditEquation.Click += new System.EventHandler(this.btnEditEquation_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.btnEvaluateDemandCalc);
			this.groupBox1.Controls.Add(this.comboBoxDemVars);
			this.groupBox1.Controls.Add(this.demandCalcEquation);
			this.groupBox1.Controls.Add(this.demandCalcVar);
			this.groupBox1.Location = new System.Drawing.Point(19, 275);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(802, 134);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Equations Viewer:";
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox2.Controls.Add(this.btnEditEquation);
			this.groupBox2.Controls.Add(this.btnVariableFilter);
			this.groupBox2.Controls.Add(this.calcVarEqnID);
			this.groupBox2.Controls.Add(this.btnEvaluateCalcVar);
			this.groupBox2.Controls.Add(this.btnDelete);
			this.groupBox2.Controls.Add(this.btnShowVariables);
			this.groupBox2.Controls.Add(this.btnAdd);
			this.groupBox2.Controls.Add(this.calcVarGrid);
			this.groupBox2.Controls.Add(this.calcVarEquation);
			this.groupBox2.Location = new System.Drawing.Point(19, 3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(802, 266);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Equation Editor";
			// 
			// ATUDFEEquationEditor
			// 
			this.ContextMenu = this.contextMenu1;
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnSet);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Name = "BelneLia.ATUDFEEquationEditor.";
			this.Size = new System.Drawing.Size(837, 449);
			((System.ComponentModel.ISupportInitialize)(this.calcVarGrid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.eqnEvalErrorProvider)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// PopulateControl uses this value as the grid caption and in the viewer label.
		/// comboBoxDemVars_SelectedIndexChanged overwrites it with the selected equation ID.
		/// </summary>
		public string DemandCalcDescription
		{
			get
			{
				return m_DemandCalcDescription;
			}
			set
			{
				m_DemandCalcDescription = value;
			}
		}

		/// <summary>
		/// OnClickButton raises this shared source through SendButtonClickEvent after OK or Cancel
		/// is pressed.
		/// </summary>
		public virtual void AddEventSink(ButtonClick OnClickButton)
		{
			m_eventSrc.OnClickButton += OnClickButton;
		}
		
		/// <summary>
		/// OK saves the demand data. Cancel with pending changes asks the user what to do: "No"
		/// saves anyway, and "Yes" rolls back and reloads the control. Any exception is shown in a
		/// message box, and the event is still raised in finally.
		/// </summary>
		public void OnClickButton(object sender, EventArgs e)
		{
			try
			{
				if (sender.Equals(btnOK))
				{
					// Any failure from the save goes to the catch below. The sinks are still told
					// about the click.
					atudmDataManager.SaveDemandData();
				}
				else if (sender.Equals(btnCancel))
				{
					// When there are no pending changes, Cancel only raises the event and leaves
					// the data and the flags as they are.
					if(atudmDataManager.Demand_Data.HasChanges())
					{
						DialogResult result = MessageBox.Show(
							"There are changes to the data.  Do you want to discard your changes?",
							"Discard Changes?",
							MessageBoxButtons.YesNo, 
							MessageBoxIcon.Question);
						
						// The question asks whether to discard changes, so "No" means keep them,
						// and they are saved.
						if (result == DialogResult.No)
						{
							// Save the changes to permanent backing store. 
							atudmDataManager.SaveDemandData();
						}
						else
						{
							// RejectChanges rolls every table back to its last accepted state.
							// PopulateControl then rebuilds the variable table, the grid and the
							// viewer from the restored rows.
							atudmDataManager.Demand_Data.RejectChanges();
							PopulateControl();
						}
					
						// Both flags are cleared whichever answer was given, because the data now
						// matches either the store or the last accepted state.
						anyChangeMade = false;
						anyUserVarChangeMade=false;
					}
				}
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(ex.Message,"DFE Equation Editor");
			}
			finally 
			{
				// The same handler may get other senders, but only OK and Cancel raise the event,
				// and they do so even after an exception.
				if(sender.Equals(btnOK) || sender.Equals(btnCancel))
					if (m_eventSrc != null)
					{
						m_eventSrc.SendButtonClickEvent();
					}
			}
		}


		/// <summary>
		/// Each call adds another set of handlers to the inner TextBoxes. Calling Initialize more
		/// than once makes each handler run once for each call made.
		/// </summary>
		private void Initialize_Control()
		{
			calcVarEquation.TextBox.TextChanged+=new EventHandler(calcVarEquation_TextChanged);
			calcVarEquation.TextBox.LostFocus +=new EventHandler(calcVarEquation_LostFocus);
			demandCalcEquation.TextBox.LostFocus +=new EventHandler(demandCalcEquation_LostFocus);
			demandCalcEquation.TextBox.TextChanged+=new EventHandler(demandCalcEquation_TextChanged);
		}

		/// <summary>
		/// Stores the IDs that LoadData and PopulateControl work with and hooks the handlers, so it
		/// has to run before PopulateControl. An empty demandCalcEqnID lets LoadData work out the
		/// ID.
		/// </summary>
		public virtual void Initialize(string demandCalcID, string demandCalcDesc, string demandCalcEqnID)
		{			
			m_DemandCalcID = demandCalcID;
			m_DemandCalcDescription = demandCalcDesc;
			m_DemandCalcEquationID = demandCalcEqnID;

			Initialize_Control();
		}

		/// <summary>
		/// Needs Initialize to have run. It loads and trims the data, builds and binds the variable
		/// table, shows the first equation in the editor and fills the viewer combo box. At the end
		/// it accepts all changes, so later HasChanges calls only see edits made after this point.
		/// </summary>
		public virtual void PopulateControl()
		{			
			// A Graphics object for the label is needed to measure the text. It is disposed right
			// after the width is set.
			Graphics g = demandCalcVar.CreateGraphics();
			calcVarGrid.CaptionText=m_DemandCalcDescription;

			demandCalcVar.Text = m_DemandCalcDescription + " = ? (Please press evalaute to evaluate this equation.)";
			// MeasureString returns a float width, and Math.Ceiling rounds it up. For example,
			// 341.2 becomes 342, so the label is at least as wide as the measured text.
			demandCalcVar.Width = Convert.ToInt32(Math.Ceiling(g.MeasureString(demandCalcVar.Text,demandCalcVar.Font).Width));
			g.Dispose();
			// The trimmed ID is what LoadData compares with the DemandVarID values, which it trims
			// in the same way.
			m_DemandCalcID = m_DemandCalcID.Trim();

			// Loads in ATUDataManager.Demand_Data.DemandCalcsEquations 
			LoadData();

           
			// Create variable definition table
			CreateVariableDefinitionTable();

			// Populate the variable definition table
			PopulateVariableDefinitionTable();

			// Populate the various controls and demand calc equation string
			calcVarEquation.VariableList=m_VariableDefTable;
			// The four member names point the MagicTextBox at the varID, varDesc, varValue and
			// varVisible columns that CreateVariableDefinitionTable defines.
			calcVarEquation.VariableDisplayMember="varID"; 
			calcVarEquation.VariableDescriptionMember="varDesc";
			calcVarEquation.VariableValueMember="varValue";
			calcVarEquation.VariableVisibilityMember="varVisible";
			demandCalcEquation.VariableList=m_VariableDefTable;
			demandCalcEquation.VariableDisplayMember="varID"; 
			demandCalcEquation.VariableDescriptionMember="varDesc";
			demandCalcEquation.VariableValueMember="varValue";
			demandCalcEquation.VariableVisibilityMember="varVisible";
			// Both lists are rebuilt from the table that was just bound, so their drop-downs show
			// the new variables.
			calcVarEquation.PopulateSortedListBox();
			demandCalcEquation.PopulateSortedListBox();

			// Show the first equation in the editor
			string firstEqnString;
			// With no equation rows, the editor is cleared and disabled until btnAdd_Click enables
			// it again.
			if (atudmDataManager.Demand_Data.tblEquationDefinition.Rows.Count > 0)
			{
				DataRow firstRow = atudmDataManager.Demand_Data.tblEquationDefinition.Rows[0];
				firstEqnString = firstRow["EqnString"].ToString();
				calcVarEqnID.Text = firstRow["EqnID"].ToString() + " = ? (Please press evaluate to evaluate this equation.)";
				calcVarEquation.Enabled = true;
			}
			else
			{
				firstEqnString = "";
				calcVarEqnID.Text = " ";
				calcVarEquation.Enabled = false;
			}

			// Storing the baseline before setting mtbText means the TextChanged raised by that
			// assignment does not count as a user change.
			initialCalcVarEquation = firstEqnString;
			calcVarEquation.mtbText = firstEqnString;
			calcVarGrid.CurrentCellChanged += new System.EventHandler(this.calcVarGrid_CurrentCellChanged);

			// Returns an empty string when no row matches m_DemandCalcEquationID, and the viewer
			// then starts empty.
			initialDemandCalcEquation = GetDemandCalcEquation(m_DemandCalcEquationID,atudmDataManager.Demand_Data.tblEquationDefinition.DataSet);
			demandCalcEquation.mtbText =initialDemandCalcEquation;

			// When ProductAttributes.bProductIsECM is set, the two buttons are relabelled "Save"
			// and "Revert". Both branches fill the combo box in the same way.
			if(ProductAttributes.bProductIsECM)
			{
				btnOK.Text =  "Save";
				btnCancel.Text = "Revert";
				comboBoxDemVars.Visible = true;
				comboBoxDemVars.Items.Clear();
				foreach (BelneLia.ATUDataManager.DemandData.tblEquationDefinitionRow tmpRow in atudmDataManager.Demand_Data.tblEquationDefinition)
				{
					// Deleted rows are skipped, because reading a column of a deleted row throws.
					if (tmpRow.RowState != System.Data.DataRowState.Deleted)
						comboBoxDemVars.Items.Add(tmpRow["EqnID"]);
				}
				// Setting Sorted after adding the items sorts them, so index 0 is the smallest ID.
				// For example, "Q2" and "A1" become "A1", "Q2". Selecting that item raises
				// comboBoxDemVars_SelectedIndexChanged, which moves the viewer to that equation.
				comboBoxDemVars.Sorted = true;
				if (comboBoxDemVars.Items.Count > 0)
					comboBoxDemVars.SelectedIndex = 0;
			}
			else
			{
				btnOK.Text =  "OK";
				btnCancel.Text = "Cancel";
				comboBoxDemVars.Visible = true;
				comboBoxDemVars.Items.Clear();
				foreach (BelneLia.ATUDataManager.DemandData.tblEquationDefinitionRow tmpRow in atudmDataManager.Demand_Data.tblEquationDefinition)
				{
					if (tmpRow.RowState != System.Data.DataRowState.Deleted)
						comboBoxDemVars.Items.Add(tmpRow["EqnID"]);
				}
				comboBoxDemVars.Sorted = true;
				if (comboBoxDemVars.Items.Count > 0)
					comboBoxDemVars.SelectedIndex = 0;
			}
			// This marks the trimming done in LoadData, and any new rows, as unchanged, so Cancel
			// and ChangesToBeSaved only react to later edits.
			atudmDataManager.Demand_Data.AcceptChanges();
		}

		public virtual void Product_Version(string sVersion)
		{
			m_sProductVersion = sVersion;
		}

		/// <summary>
		/// Sets the unit appended to evaluation results. Choosing a grid row or viewer equation
		/// that has a matching equipment property replaces it.
		/// </summary>
		public virtual void Unit(string sUnit)
		{
			m_sUnit = sUnit;
		}

		/// <summary>
		/// Splits a comma-separated list of names and adds a DemandForecastingInput row, plus one
		/// XinVal row for each period, for every name not yet present. When anything was added, it
		/// rebuilds the variable table and both lists. It returns true only when at least one input
		/// was added.
		/// </summary>
		public virtual bool SetInputVariables(string VariableNames)
		{
			// Assumes it is getting passed demand profile data variables and correctly structured to work with the DFE Profile 
			// Editor -- e.g. the variables should be in the form, e.g. "CF1, CF2, CF3..."
			string[] strList = VariableNames.Split(',');
			bool bNewVariables = false;
			foreach(string strName in strList)
			{
				// The variable names are trimmed, so "CF1, CF2" names CF1 and CF2.
				string strVal = strName.Trim();
				// Quotes in the name are doubled so the filter stays a valid expression. For
				// example, O'K becomes 'O''K'.
				BelneLia.ATUDataManager.DemandData.DemandForecastingInputRow[] tmpRowCollection = (BelneLia.ATUDataManager.DemandData.DemandForecastingInputRow[])atudmDataManager.Demand_Data.DemandForecastingInput.Select("ID = '" + strVal.Replace("'", "''") + "'");
				// A name that appears twice in the list is added only once, because the second
				// Select finds the newly added row.
				if (tmpRowCollection.Length == 0)
				{
					// Create a new variable  - DemandForecastingInputs - ID is the variable name
					bNewVariables = true;
					// New inputs start with a default value of 0 and a legend built from the name.
					// The TagID is the name itself.
					BelneLia.ATUDataManager.DemandData.DemandForecastingInputRow newRow = (BelneLia.ATUDataManager.DemandData.DemandForecastingInputRow)atudmDataManager.Demand_Data.DemandForecastingInput.NewRow();
					newRow.ID = strVal;
					newRow.TagID = strVal;
					newRow.DefaultXVal = 0.0;
					newRow.Legend = "New input - " + strVal;
					atudmDataManager.Demand_Data.DemandForecastingInput.Rows.Add(newRow);
					
					// Create a row in XinVal for each Period
					foreach (BelneLia.ATUDataManager.DemandData.PeriodRow periodRow in atudmDataManager.Demand_Data.Period)
					{
						BelneLia.ATUDataManager.DemandData.XinValRow xinValRow = (BelneLia.ATUDataManager.DemandData.XinValRow)atudmDataManager.Demand_Data.XinVal.NewRow();
						xinValRow.DFID = strVal;
						// The XinVal ID joins the input name and the period number. For CF2 and
						// periods 1 and 2, this gives "CF2.1" and "CF2.2", both under profile D1
						// with X = 0.
						xinValRow.ID = strVal + "." + periodRow.PeriodNo;
						xinValRow.DemandProfileID = "D1";
						xinValRow.PeriodID = periodRow.PeriodID;
						xinValRow.X = 0.0;
						atudmDataManager.Demand_Data.XinVal.Rows.Add(xinValRow);
					}
				}
			}
			// The tables are rebuilt only when something was added. Without this step, the new
			// inputs would not show up in the lists or be known to the evaluator.
			if (bNewVariables)
			{
				// Recreate the variable definition table
				m_VariableDefTable = new DataTable();
				CreateVariableDefinitionTable();
				PopulateVariableDefinitionTable();
				calcVarEquation.VariableList=m_VariableDefTable;
				calcVarEquation.PopulateSortedListBox();
				demandCalcEquation.VariableList=m_VariableDefTable;
				demandCalcEquation.PopulateSortedListBox();
			}
			return bNewVariables;
		}

		/// <summary>
		/// Joins the mode IDs that are not deleted with commas. For example, modes M1 and M2 give
		/// "M1,M2," and the trailing comma is removed to give "M1,M2". With no modes the result is
		/// "".
		/// </summary>
		public virtual string GetModeVariables()
		{
			// 	Return list of comma separated variables or empty string 
			// 	Returns mode_variable information in DS_Demand_Data.tblModes
			String strModes = "";
			foreach (BelneLia.ATUDataManager.DemandData.tblModesRow tmpRow in atudmDataManager.Demand_Data.tblModes)
			{
				if (tmpRow.RowState != System.Data.DataRowState.Deleted)
					strModes = strModes + tmpRow.mode_ID + ",";
			}

			if (strModes.Length > 0)
			{
				strModes = strModes.Substring(0, strModes.Length - 1);
			}

			return strModes;
		}
	
		/// <summary>
		/// Lists the values of one mode as ID=ValueString pairs. For example, rows A/1 and B/2 give
		/// "A=1,B=2". An unknown mode gives "".
		/// </summary>
		public virtual string GetModeVariableValues(string modeVariable)
		{
			// Returns list of comma separated variable=value sets 
			// Returns variable mode information in DS_Demand_Data.tblModes 
			String retStr = "";

			BelneLia.ATUDataManager.DemandData.tblModeValuesRow[] modeValRowCollection = (BelneLia.ATUDataManager.DemandData.tblModeValuesRow[])atudmDataManager.Demand_Data.tblModeValues.Select("mode_ID = '" + modeVariable.Replace("'", "''") + "'");
			foreach(BelneLia.ATUDataManager.DemandData.tblModeValuesRow modeValRow in modeValRowCollection)
			{
				if (modeValRow.RowState != System.Data.DataRowState.Deleted)
					retStr = retStr + modeValRow.ID + "=" + modeValRow.ValueString + ",";
			}

			if (retStr.Length > 0)
			{
				retStr = retStr.Substring(0, retStr.Length - 1);
			}

			return retStr;
		}

		/// <summary>
		/// Returns the IDs of the inputs that are not deleted, separated by commas, or "" when
		/// there are none.
		/// </summary>
		public virtual string GetProcessVariables()
		{
			// 	Return list of comma separated variables or empty string
			// 	Returns production rate variable information from DS_Demand_Data.DemandForecastingInput
			String strReturn = "";

			foreach (BelneLia.ATUDataManager.DemandData.DemandForecastingInputRow tmpRow in atudmDataManager.Demand_Data.DemandForecastingInput)
			{
				if (tmpRow.RowState != System.Data.DataRowState.Deleted)
					strReturn = strReturn + tmpRow.ID + ",";
			}
			// Remove the trailing separator
			if (strReturn.Length > 0)
			{
				strReturn = strReturn.Substring(0, strReturn.Length - 1);
			}
			return strReturn;
		}

		/// <summary>
		/// Returns the DemandVarID of every demand calc row that is not deleted, separated by
		/// commas, or "" when there are none.
		/// </summary>
		public virtual string GetDemandVariables()
		{
			// Returns a list of comma separarted variables or empty string
			// Returns the demand variable IDs from DS_Demand_Data.DemandCalcsEquations

			String strReturn = "";

			foreach (BelneLia.ATUDataManager.DemandData.DemandCalcsEquationsRow tmpRow in atudmDataManager.Demand_Data.DemandCalcsEquations)
			{
				if (tmpRow.RowState != System.Data.DataRowState.Deleted)
					strReturn = strReturn + tmpRow.DemandVarID + ",";
			}

			// Remove the trailing separator
			if (strReturn.Length > 0)
			{
				strReturn = strReturn.Substring(0, strReturn.Length - 1);
			}
		
			return strReturn;
		}

		/// <summary>
		/// Reflects every pending change in the demand data set, including changes not made through
		/// this control.
		/// </summary>
		public virtual bool ChangesToBeSaved()
		{
			return(atudmDataManager.Demand_Data.HasChanges());
		}

		/// <summary>
		/// Saving clears both change flags, even when UpdateData has only shown a concurrency
		/// message.
		/// </summary>
		public virtual void SaveChanges()
		{
			// Call update data
			UpdateData();
			anyChangeMade=false;
			anyUserVarChangeMade = false;
		}

		/// <summary>
		/// Reads the DemandData value, first from the current user's hive and then from the local
		/// machine when the first read gives nothing or an empty string. It returns "" when neither
		/// hive has the value.
		/// </summary>
		private string GetDemandDataLocation()
		{
			string registryKeyPath = ATUTILTYKEY + "38.0" + ATDBKEY ;
			object result = null;
			RegistryHelper.ReadRegistry(Microsoft.Win32.Registry.CurrentUser, registryKeyPath,"DemandData",ref result);
			string strValue = string.Empty;
			if (result != null)
				strValue = result.ToString();
			if (strValue.Length == 0)
			{
				result = null;
				RegistryHelper.ReadRegistry(Microsoft.Win32.Registry.LocalMachine, registryKeyPath,"DemandData",ref result);
				if (result != null)
					strValue = result.ToString();
			}
			return strValue;
		}

		/// <summary>
		/// Builds a stand-alone data set with one equation table: an Int32 recID column, EqnID as
		/// the primary key, and EqnDescription and EqnString columns that default to "". Adding two
		/// rows with the same EqnID throws a ConstraintException.
		/// </summary>
		private void CreateEquationDefinitionDataSet(out DataSet thisDataSet)
		{
			// Create the dataset
			thisDataSet = new DataSet();
			
			// Create the DataTable for the tblEquationDefinition.
			thisDataSet.Tables.Add(m_EqnDefTableName);
			
			// Create Row Index column
			DataColumn indexColumn = new DataColumn();
			indexColumn.DataType = System.Type.GetType("System.Int32");
			indexColumn.ColumnName = "recID";       
			thisDataSet.Tables[m_EqnDefTableName].Columns.Add(indexColumn);
			
			// Create Equation ID column
			DataColumn eqnColumn = new DataColumn();
			eqnColumn.DataType = System.Type.GetType("System.String");
			eqnColumn.ColumnName = "EqnID";
			eqnColumn.DefaultValue = "";       
			thisDataSet.Tables[m_EqnDefTableName].Columns.Add(eqnColumn);

			// Make the ID column the primary key column.
			DataColumn[] PrimaryKeyColumns = new DataColumn[1];
			PrimaryKeyColumns[0] = thisDataSet.Tables[m_EqnDefTableName].Columns["EqnID"];
			thisDataSet.Tables[m_EqnDefTableName].PrimaryKey = PrimaryKeyColumns;
			
			// Create Equation Description column
			DataColumn EqnDescColumn = new DataColumn();
			EqnDescColumn.DataType = System.Type.GetType("System.String");
			EqnDescColumn.ColumnName = "EqnDescription";
			EqnDescColumn.DefaultValue = "";       
			thisDataSet.Tables[m_EqnDefTableName].Columns.Add(EqnDescColumn);
			
			// Create the columns for the DataTable.
			DataColumn EqnColumn = new DataColumn();
			EqnColumn.DataType = System.Type.GetType("System.String");
			EqnColumn.ColumnName = "EqnString";
			EqnColumn.DefaultValue = "";
			thisDataSet.Tables[m_EqnDefTableName].Columns.Add(EqnColumn);
		}

		/// <summary>
		/// Normalises the loaded rows and works out which equation the viewer shows. IDs are
		/// trimmed so that later exact string comparisons match. The recID columns auto-increment
		/// so new rows get keys. The grid is filled from the trimmed rows.
		/// </summary>
		private void LoadData()
		{

			calcVarGrid.DataBindings.Clear();

			foreach(BelneLia.ATUDataManager.DemandData.tblEquationDefinitionRow tmpRow in atudmDataManager.Demand_Data.tblEquationDefinition)
			{
				// Deleted equation rows are not skipped here. The later loops skip them when they
				// read values.
				tmpRow.EqnID = tmpRow.EqnID.Trim();
			}
			// With AutoIncrement on, rows added by btnAdd_Click or demandCalcEquation_LostFocus
			// get a recID without setting one.
			atudmDataManager.Demand_Data.tblEquationDefinition.Columns["recID"].AutoIncrement = true;
			
			foreach (BelneLia.ATUDataManager.DemandData.DemandCalcsEquationsRow tmpRow in atudmDataManager.Demand_Data.DemandCalcsEquations)
			{
				if (tmpRow.RowState != System.Data.DataRowState.Deleted)
				{
					tmpRow.DemandVarEquationID =  tmpRow.DemandVarEquationID.Trim();
					tmpRow.DemandVarID = tmpRow.DemandVarID.Trim();
				}
			}

			populateCalcVarGrid();

			// An empty equation ID is worked out from the demand calc ID. For example, with
			// m_DemandCalcID "D5" and a row whose DemandVarID is "D5" and whose
			// DemandVarEquationID is "E5", the result is "E5". With no such row, it falls back to
			// "D5".
			if(m_DemandCalcEquationID.Length == 0)
			{
				foreach(BelneLia.ATUDataManager.DemandData.DemandCalcsEquationsRow tmpRow in atudmDataManager.Demand_Data.DemandCalcsEquations)
				{
					string checkRowDemandVarID = tmpRow.DemandVarID;
					if(checkRowDemandVarID.CompareTo(m_DemandCalcID) == 0)
					{
						m_DemandCalcEquationID = tmpRow.DemandVarEquationID;
						break;
					}
				}
				// Hanlde case where we no Equation ID is found
				if(m_DemandCalcEquationID.Length == 0)
				{
					m_DemandCalcEquationID = m_DemandCalcID;

				}
			}
			m_DemandCalcEquationID = m_DemandCalcEquationID.Trim();

			// Trims the first demand calc row again. The loop above has already trimmed every row
			// that is not deleted.
			if (atudmDataManager.Demand_Data.DemandCalcsEquations.Rows.Count > 0)
			{
				BelneLia.ATUDataManager.DemandData.DemandCalcsEquationsRow tmpRow = (BelneLia.ATUDataManager.DemandData.DemandCalcsEquationsRow)atudmDataManager.Demand_Data.DemandCalcsEquations.Rows[0];
				if (tmpRow != null && tmpRow.RowState != System.Data.DataRowState.Deleted)
					tmpRow.DemandVarEquationID = tmpRow.DemandVarEquationID.Trim();	
			}

			// User variables get auto-increment keys as well. Their IDs and values are trimmed so
			// they match what the variable table stores.
			atudmDataManager.Demand_Data.tblUserVariables.Columns["recID"].AutoIncrement = true;
			foreach(BelneLia.ATUDataManager.DemandData.tblUserVariablesRow userVarRow in atudmDataManager.Demand_Data.tblUserVariables)
			{
				userVarRow.VarID = userVarRow.VarID.Trim();
				userVarRow.VarValue = userVarRow.VarValue.Trim();
			}
		}

		/// <summary>
		/// Searches the named equation table of the given data set for the first row whose EqnID
		/// equals the ID exactly. It returns that row's EqnString, or an empty string when nothing
		/// matches.
		/// </summary>
		private string GetDemandCalcEquation(string demandCalcID, System.Data.DataSet theDataSet)
		{
			string equation = string.Empty;

			foreach (System.Data.DataRow dr in theDataSet.Tables["tblEquationDefinition"].Rows)
			{	
				string ID = dr["EqnID"].ToString();
				if(ID.CompareTo(demandCalcID) == 0)
				{
					equation = dr["EqnString"].ToString();
					break;
				}
			}
			
			return equation;
		}

		/// <summary>
		/// Moves the editor to the equation in the current grid row and resets its change baseline.
		/// It clears old evaluation errors and enables Evaluate only when there is text.
		/// btnDelete_Click and btnEditEquation_Click call it directly with null arguments.
		/// </summary>
		public void calcVarGrid_CurrentCellChanged(object sender, EventArgs e)
		{
			eqnEvalErrorProvider.Clear();

			DataRow currentRow = GetDatasetRowFromCurrentGridCell();
			if(currentRow != null)
			{
				string currentEqnString = currentRow["EqnString"].ToString();
				initialCalcVarEquation = currentEqnString;
				calcVarEquation.mtbText = currentEqnString;
				calcVarEqnID.Text = currentRow["EqnID"].ToString() + " = ? (Please press evaluate to evaluate this equation.)";

				// Look up the equipment property with this equation's ID and, if there is exactly one,
				// remember its internal unit for displaying evaluation results

				BelneLia.ATUDataManager.ProfileData.tblEquipmentPropertiesRow[] varRowCollection = (BelneLia.ATUDataManager.ProfileData.tblEquipmentPropertiesRow[])BelneLia.ATUDataManager.DataManager.GetDataManager().Profile_Data.tblEquipmentProperties.Select("ID='" + currentRow["EqnID"].ToString().Replace("'", "''") + "'");
				// The unit changes only when exactly one equipment property has this ID. With zero
				// matches or several, m_sUnit keeps its last value.
				if (varRowCollection.Length == 1)
				{
					BelneLia.ATUDataManager.ProfileData.tblEquipmentPropertiesRow varRow = varRowCollection[0];
					m_sUnit = BelneLia.ATUDataManager.DataManager.GetDataManager().GetInternalUnit(varRow.UnitsId);
				}
			}
			else
			{
				calcVarEquation.mtbText = "";
			}

			// Only enable this botton if the Equation has values
			if(calcVarEquation.mtbText.Length > 0)
			{
				btnEvaluateCalcVar.Enabled = true;
			}
			else
			{
				btnEvaluateCalcVar.Enabled = false;
			}

		}

		/// <summary>
		/// Saves through the data manager. A concurrency failure is shown as the exception message
		/// plus the first column of the row that failed. Any other exception goes to the caller.
		/// </summary>
		private void UpdateData()
		{
			//  Function to save data back to DATA backing store
			string ErrString;
			try
			{
				// Save the dataset back to the data backing store
				atudmDataManager.SaveDemandData();
			}
			catch(DBConcurrencyException DBerror)
			{
				// For example, with message "Concurrency violation" and first column 7, the text
				// reads "Concurrency violation due to :7".
				ErrString = DBerror.Message + " due to :";
				ErrString = ErrString + Convert.ToString(DBerror.Row[0]);
				MessageBox.Show(ErrString);
			}

		}

		#region ATUREGISTER FUNCTION DEFINITION - INTERNAL USE ONLY
		/// <summary>
		/// Called during COM registration with the class key path. It adds the Control, MiscStatus,
		/// Version and TypeLib subkeys, and a CodeBase value under InprocServer32.
		/// </summary>
		[System.Runtime.InteropServices.ComRegisterFunction]
		public static void RegisterClass(string key)
		{
			// Strip off HKEY_CLASSES_ROOT\ from the passed key as I don't need it
			System.Text.StringBuilder sb = new System.Text.StringBuilder(key);
			// The path comes with the root hive name in front. Removing it gives a path that
			// OpenSubKey on ClassesRoot can open.
			sb.Replace(@"HKEY_CLASSES_ROOT\", "");
			Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(sb.ToString(),true);
            
			// Add the Control key
			Microsoft.Win32.RegistryKey ctrl = k.CreateSubKey("Control");
			ctrl.Close();
            
			// Add the MiscStatus key
			Microsoft.Win32.RegistryKey status = k.CreateSubKey("MiscStatus");
			// Writes the fixed string as the default value of MiscStatus.
			status.SetValue("","131457");
			status.Close();
			
			// Set the CodeBase value
			Microsoft.Win32.RegistryKey typelib = k.OpenSubKey("InprocServer32",true);
			// CodeBase is set to the assembly's own location, so the host can load it from where
			// it was registered.
			typelib.SetValue("CodeBase",System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
			typelib.Close();

			// Add the version key
			Microsoft.Win32.RegistryKey version = k.CreateSubKey("Version");
			Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
			string strVersion = string.Format("{0}.{1}", v.Major, v.Minor);
			// An assembly version of 0.0 is written as "27.0". Any other version is written as
			// Major.Minor, for example 3.1.
			if(strVersion == "0.0")
				strVersion = "27.0";
			version.SetValue("",strVersion);
			version.Close();

			//Add the TypeLib key
			Microsoft.Win32.RegistryKey tlib = k.CreateSubKey("TypeLib");
			// Writes the fixed type library identifier as the TypeLib key's default value.
			tlib.SetValue("","{0FB4043B-8A2D-4119-93F3-DDD2B91A600B}");
			tlib.Close();
			
			k.Close();
		}

		/// <summary>
		/// Undoes RegisterClass. Passing false to DeleteSubKey and DeleteValue means a missing key
		/// or value is passed over instead of throwing.
		/// </summary>
		[System.Runtime.InteropServices.ComUnregisterFunction]
		public static void UnregisterClass(string key)
		{
			// Strip off HKEY_CLASSES_ROOT\ from the passed key as I don't need it
			System.Text.StringBuilder sb = new System.Text.StringBuilder(key);
			sb.Replace(@"HKEY_CLASSES_ROOT\", "");
			Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(sb.ToString(),true);
            
			// Remove the CONTROL key
			k.DeleteSubKey("Control",false);
            
			// Remove the MISCSTATUS key
			k.DeleteSubKey("MiscStatus",false);

			// Remove the TYPELIB key
			Microsoft.Win32.RegistryKey typelib = k.OpenSubKey("InprocServer32",true);

			// CodeBase is a value under InprocServer32, the others are keys of the class.
			typelib.DeleteValue("CodeBase",false);
			typelib.Close();
			k.DeleteSubKey("TypeLib",false);
			k.DeleteSubKey("Version",false);

			k.Close();
		}
		#endregion

		/// <summary>
		/// Builds the shared variable table. Its columns are varID as the primary key, varType
		/// holding VariableType values, varDesc and varValue as strings, and varVisible as a string
		/// that defaults to "1". Because varID is the key, adding two variables with the same ID
		/// throws a ConstraintException.
		/// </summary>
		private void CreateVariableDefinitionTable()
		{
			m_VariableDefTable = new DataTable("VarDef");

			// Variable ID column
			DataColumn idColumn = new DataColumn();
			idColumn.DataType = System.Type.GetType("System.String");
			idColumn.ColumnName = "varID";
			idColumn.DefaultValue = "";
			m_VariableDefTable.Columns.Add(idColumn);

			// Variable type column
			DataColumn typeColumn = new DataColumn();
			// The column is typed System.Enum, so it can hold the VariableType values stored in
			// it.
			typeColumn.DataType = System.Type.GetType("System.Enum");
			typeColumn.ColumnName = "varType";
			m_VariableDefTable.Columns.Add(typeColumn);

			// Variable description column
			DataColumn descColumn = new DataColumn();
			descColumn.DataType = System.Type.GetType("System.String");
			descColumn.ColumnName = "varDesc";
			descColumn.DefaultValue = "";
			m_VariableDefTable.Columns.Add(descColumn);

			// Variable value column
			DataColumn valueColumn = new DataColumn();
			valueColumn.DataType = System.Type.GetType("System.String");
			valueColumn.ColumnName = "varValue";
			valueColumn.DefaultValue = "";
			m_VariableDefTable.Columns.Add(valueColumn);

			// Variable visibility column
			DataColumn visibleColumn = new DataColumn();
			visibleColumn.DataType = System.Type.GetType("System.String");
			visibleColumn.ColumnName = "varVisible";
			visibleColumn.DefaultValue = "1";
			m_VariableDefTable.Columns.Add(visibleColumn);

			// Make the ID column the primary key column.
			DataColumn[] primaryKeyColumns = new DataColumn[1];
			primaryKeyColumns[0] = idColumn;
			m_VariableDefTable.PrimaryKey = primaryKeyColumns;
		}

		/// <summary>
		/// Adds, updates or deletes one variable row according to option, and reports through
		/// valChanged whether something was added or a value changed. With no row for the ID, any
		/// option other than 'd' adds one. With a row present, 'd'/'D' deletes it, 'u'/'U' updates
		/// it, and any other option only compares types.
		/// </summary>
		private void UpdateVariableDefTable(char option, string ID, string legend, string varValue, VariableType type, out bool valChanged)
		{
			// The filter names VarID. DataTable column lookup ignores case when only one column
			// matches, so the filter reads varID.
			DataRow[] foundRows = m_VariableDefTable.Select("VarID = '" + ID.Replace("'", "''") + "'");
			DataRow existingRow = null;
			if (foundRows.Length != 0)
				existingRow = foundRows[0];

			valChanged = false;
			// btnAdd_Click relies on the row being added here, and on valChanged coming back true,
			// to go ahead.
			if (existingRow == null)
			{
				// Add a new variable unless we are deleting
				if (option != 'd')
				{
					DataRow newRow = m_VariableDefTable.NewRow();
					newRow["varID"] = ID;
					newRow["varDesc"] = legend;
					newRow["varValue"] = varValue;
					newRow["varType"] = type;
					m_VariableDefTable.Rows.Add(newRow);
					valChanged = true;
				}
			}
			else if (option == 'd' || option == 'D')
			{
				existingRow.Delete();
			}
			else if (option == 'u' || option == 'U')
			{
				// Empty strings mean "keep the current value". For example, btnSet_Click passes ""
				// as the legend so the description stays as it is.
				if (legend.Length > 0)
					existingRow["varDesc"] = legend;

				// The value is trimmed before it is compared and stored. For example, an old value
				// "a+b" and a new value " a+b " count as unchanged, and "a+b" is written back.
				if (varValue.Length > 0)
				{
					string oldValue = existingRow["varValue"].ToString().Trim();
					varValue = varValue.Trim();
					if (varValue.Equals(oldValue))
						valChanged = false;
					else
						valChanged = true;
					existingRow["varValue"] = varValue;
				}

				// VAR_NONE keeps the current type.
				if (!type.Equals(VariableType.VAR_NONE))
					existingRow["varType"] = type;
			}
			else
			{
				// The ID is only usable if it belongs to a variable of another type
				if (Convert.ToInt32(existingRow["varType"]) != Convert.ToInt32(type))
					valChanged = true;
				else
					valChanged = false;
			}
		}

		/// <summary>
		/// Copies every VAR_USER row of the variable table into the first table of
		/// m_UserVariableData, adding or overwriting by VarID. It then deletes user rows whose ID
		/// is no longer in the variable table.
		/// </summary>
		private void UpdateUserVariableDataSet()
		{
			string varID, varDesc, varValue;
			DataRow userVarRow;

			// Copy the user variables into the user variable data set
			foreach (DataRow varRow in m_VariableDefTable.Rows)
			{
				// The cast works because varType holds the boxed VariableType that was stored when
				// the row was added.
				VariableType varType = (VariableType)varRow["varType"];
				if (varType.Equals(VariableType.VAR_USER))
				{
					varID = varRow["varID"].ToString();
					varDesc = varRow["varDesc"].ToString();
					varValue = varRow["varValue"].ToString();
					// Rows.Find needs a primary key on the first table of m_UserVariableData.
					userVarRow = m_UserVariableData.Tables[0].Rows.Find(varID);
					if (userVarRow == null)
					{
						userVarRow = m_UserVariableData.Tables[0].NewRow();
						userVarRow["VarID"] = varID;
						userVarRow["VarDesc"] = varDesc;
						userVarRow["VarValue"] = varValue;
						m_UserVariableData.Tables[0].Rows.Add(userVarRow);
					}
					else
					{
						userVarRow["VarID"] = varID;
						userVarRow["VarDesc"] = varDesc;
						userVarRow["VarValue"] = varValue;
					}
				}
			}

			// Remove user variables that are no longer defined
			foreach (DataRow existingUserVarRow in m_UserVariableData.Tables[0].Rows)
			{
				// The lookup is made against the whole variable table. A user ID that is still
				// present under another type therefore survives here.
				varID = existingUserVarRow["varID"].ToString();
				userVarRow = m_VariableDefTable.Rows.Find(varID);
				if (userVarRow == null)
				{
					existingUserVarRow.Delete();
				}
			}
		}

		/// <summary>
		/// Fills m_VariableDefTable in a fixed order: production rate inputs, then equations other
		/// than the viewer's own, then modes, then user variables. The order matters, because the
		/// varID key rejects the first duplicate ID it meets.
		/// </summary>
		private void PopulateVariableDefinitionTable()
		{
			DataRow newRow;
			string xinValID;
			bool hasPeriodValues = false;
			string dfid;
			string lastDfid = "";
			bool valueFound;

			// Determine whether the production rate variables have period values
			foreach (BelneLia.ATUDataManager.DemandData.XinValRow xinRow in atudmDataManager.Demand_Data.XinVal.Rows)
			{
				if (xinRow.RowState != System.Data.DataRowState.Deleted)
				{
					dfid = xinRow.DFID;
					// Consecutive rows with the same DFID are looked up only once. For example,
					// CF1.1, CF1.2 and CF2.1 in that order need two Selects.
					if (!dfid.Equals(lastDfid))
					{
						lastDfid = dfid;
						xinValID = dfid + ".1";
						BelneLia.ATUDataManager.DemandData.XinValRow[] firstPeriodRows = (BelneLia.ATUDataManager.DemandData.XinValRow[])atudmDataManager.Demand_Data.XinVal.Select("ID='" + xinValID.Replace("'", "''") + "'");
						if (firstPeriodRows.Length > 0 && firstPeriodRows[0] != null)
						{
							hasPeriodValues = true;
						}
					}
				}
			}

			// Production rate variables
			foreach (BelneLia.ATUDataManager.DemandData.DemandForecastingInputRow inputRow in atudmDataManager.Demand_Data.DemandForecastingInput.Rows)
			{
				if (inputRow.RowState != System.Data.DataRowState.Deleted)
				{
					newRow = m_VariableDefTable.NewRow();
					valueFound = false;
					if (hasPeriodValues)
					{
						// When period values exist, an input takes its value from period 1. For
						// example, CF1 with CF1.1 at X = 2.5 gets varValue "2.5".
						xinValID = inputRow.ID + ".1";
						BelneLia.ATUDataManager.DemandData.XinValRow[] firstPeriodRows = (BelneLia.ATUDataManager.DemandData.XinValRow[])atudmDataManager.Demand_Data.XinVal.Select("ID='" + xinValID.Replace("'", "''") + "'");
						if (firstPeriodRows.Length > 0 && firstPeriodRows[0] != null)
						{
							BelneLia.ATUDataManager.DemandData.XinValRow firstPeriodRow = firstPeriodRows[0];
							newRow["varID"] = firstPeriodRow.DFID;
							newRow["varDesc"] = inputRow.Legend;
							// The invariant culture keeps a dot as the decimal separator, so the
							// evaluator reads 2.5 the same way whatever the machine's locale.
							newRow["varValue"] = firstPeriodRow.X.ToString(System.Globalization.CultureInfo.InvariantCulture);
							newRow["varType"] = VariableType.VAR_PRODUCTIONRATE;
							newRow["varVisible"] = Convert.ToInt32(m_showProdRateVars);
							valueFound = true;
						}
					}
					// Inputs with no first-period row, and all inputs when no period values exist,
					// fall back to DefaultXVal.
					if (!valueFound)
					{
						newRow["varID"] = inputRow.ID;
						newRow["varDesc"] = inputRow.Legend;
						newRow["varValue"] = inputRow.DefaultXVal;
						newRow["varType"] = VariableType.VAR_PRODUCTIONRATE;
						newRow["varVisible"] = Convert.ToInt32(m_showProdRateVars);
					}
					m_VariableDefTable.Rows.Add(newRow);
				}
			}

			// Equation variables, except the demand calc equation itself
			foreach (BelneLia.ATUDataManager.DemandData.tblEquationDefinitionRow eqnRow in atudmDataManager.Demand_Data.tblEquationDefinition.Rows)
			{
				if (eqnRow.RowState != System.Data.DataRowState.Deleted)
				{
					string eqnID = eqnRow.EqnID;
					// Leaving out the viewer's own equation keeps it from showing up as a variable
					// inside the equations.
					if (eqnID.CompareTo(m_DemandCalcEquationID) != 0)
					{
						newRow = m_VariableDefTable.NewRow();
						newRow["varID"] = eqnRow.EqnID;
						newRow["varDesc"] = eqnRow.EqnDescription;
						newRow["varValue"] = eqnRow.EqnString;
						newRow["varType"] = VariableType.VAR_EQUATION;
						// Convert.ToInt32 turns the flag into 1 or 0, which the string column
						// stores as "1" or "0".
						newRow["varVisible"] = Convert.ToInt32(m_showEqnIDVars);
						m_VariableDefTable.Rows.Add(newRow);
					}
				}
			}

			// Mode variables
			foreach (BelneLia.ATUDataManager.DemandData.tblModesRow modeRow in atudmDataManager.Demand_Data.tblModes.Rows)
			{
				if (modeRow.RowState != System.Data.DataRowState.Deleted)
				{
					newRow = m_VariableDefTable.NewRow();
					newRow["varID"] = modeRow.mode_ID;
					newRow["varDesc"] = modeRow.Legend;
					newRow["varValue"] = modeRow.DefaultValue;
					newRow["varType"] = VariableType.VAR_MODE;
					newRow["varVisible"] = Convert.ToInt32(m_showModeVars);
					m_VariableDefTable.Rows.Add(newRow);
				}
			}

			// User variables
			AddUserVariablesToVariableDef();
		}

		/// <summary>
		/// Replaces the VAR_USER rows of the variable table with the user variables from the data
		/// manager that are not deleted. Their visibility follows m_showUserVars.
		/// </summary>
		private void AddUserVariablesToVariableDef()
		{
			DataRow newRow;

			// Remove the existing user variables
			foreach (DataRow varRow in m_VariableDefTable.Rows)
			{
				// Rows are matched by comparing the boxed type with VAR_USER, so only user
				// variables are taken out.
				if (varRow["varType"].Equals(VariableType.VAR_USER))
				{
					varRow.Delete();
				}
			}

			foreach (DataRow userVarRow in atudmDataManager.Demand_Data.tblUserVariables.Rows)
			{
				if (userVarRow.RowState != System.Data.DataRowState.Deleted)
				{
					newRow = m_VariableDefTable.NewRow();
					newRow["varID"] = userVarRow["VarID"].ToString();
					newRow["varDesc"] = userVarRow["VarDesc"].ToString();
					newRow["varValue"] = userVarRow["VarValue"].ToString();
					newRow["varType"] = VariableType.VAR_USER;
					if (m_showUserVars)
						newRow["varVisible"] = "1";
					else
						newRow["varVisible"] = "0";
					m_VariableDefTable.Rows.Add(newRow);
				}
			}
		}

		/// <summary>
		/// Applies the four show flags to every row, with "1" for shown and "0" for hidden. Rows of
		/// any other type keep their current visibility.
		/// </summary>
		private void SetVariableVisibility()
		{
			foreach (DataRow varRow in m_VariableDefTable.Rows)
			{
				if (varRow["varType"].Equals(VariableType.VAR_EQUATION))
				{
					if (m_showEqnIDVars)
						varRow["varVisible"] = "1";
					else
						varRow["varVisible"] = "0";
				}
				else if (varRow["varType"].Equals(VariableType.VAR_MODE))
				{
					if (m_showModeVars)
						varRow["varVisible"] = "1";
					else
						varRow["varVisible"] = "0";
				}
				else if (varRow["varType"].Equals(VariableType.VAR_PRODUCTIONRATE))
				{
					if (m_showProdRateVars)
						varRow["varVisible"] = "1";
					else
						varRow["varVisible"] = "0";
				}
				else if (varRow["varType"].Equals(VariableType.VAR_USER))
				{
					if (m_showUserVars)
						varRow["varVisible"] = "1";
					else
						varRow["varVisible"] = "0";
				}
			}
		}

		/// <summary>
		/// Returns the grid row whose equation ID cell equals ID, or -1 when none does. The loop
		/// bound is the row count of tblEquationDefinition, which also counts deleted rows.
		/// </summary>
		private int GetDataGridRowFromID(string ID)
		{
			int rowCount = atudmDataManager.Demand_Data.tblEquationDefinition.Rows.Count;
			for (int i = 0; i < rowCount; i++)
			{
				// The DataGrid indexer reads the displayed cell at row i, column eqnIdFieldIndex.
				object cellValue = calcVarGrid[i, eqnIdFieldIndex];
				string cellID = cellValue.ToString();
				if (cellID.CompareTo(ID) == 0)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Relies on CurrentCell of the grid. When the grid has no rows, the row index is not below
		/// the view count, and null comes back.
		/// </summary>
		private DataRow GetDatasetRowFromCurrentGridCell()
		{
			return GetDatasetRowFromRowIndex(calcVarGrid.CurrentCell.RowNumber);
		}

		/// <summary>
		/// Maps a grid row to its tblEquationDefinition row through the equation ID shown in that
		/// row. It returns null when the index is past the end of the view or when no equation has
		/// that ID.
		/// </summary>
		private DataRow GetDatasetRowFromRowIndex(int nRowNumber)
		{
			// populateCalcVarGrid always sets a DataView as the DataSource, so this cast depends
			// on that method having run first.
			DataView gridView = (DataView)calcVarGrid.DataSource;
			int rowCount = gridView.Count;
			DataRow foundRow;
			if (nRowNumber < rowCount)
			{
				object cellValue = calcVarGrid[nRowNumber, eqnIdFieldIndex];
				string eqnID = cellValue.ToString();
				try
				{
					DataRow[] eqnRows = atudmDataManager.Demand_Data.tblEquationDefinition.Select("eqnID = '" + eqnID.Replace("'", "''") + "'");
					// When Select finds no match, reading [0] of the empty array throws, and the
					// catch turns that into a null result.
					foundRow = eqnRows[0];
				}
				catch (System.Exception)
				{
					foundRow = null;
				}
			}
			else
			{
				return null;
			}
			return foundRow;
		}

		/// <summary>
		/// Returns the position of the first row of m_EquationData whose EqnID matches, counting
		/// from 0, or -1 when there is no match.
		/// </summary>
		private int GetDataSetRowNumber(string eqnID)
		{
			int n = -1;
			int i = -1;
			foreach (DataRow row in m_EquationData.Tables[m_EqnDefTableName].Rows)
			{
				i++;
				string rowEqnID = row["EqnID"].ToString();
				if (rowEqnID.CompareTo(eqnID) == 0)
				{
					n = i;
					break;
				}
			}
			return n;
		}

		/// <summary>
		/// Moves the grid to the row that shows eqnID. An ID not found in the grid leaves the
		/// current row as it was.
		/// </summary>
		private void SetEquationGridRow(string eqnID)
		{
			int rowNumber = GetDataGridRowFromID(eqnID);
			if (rowNumber >= 0)
			{
				calcVarGrid.CurrentRowIndex = rowNumber;
			}
		}

		/// <summary>
		/// Shows the add dialog and, on OK, checks the new ID against equations, inputs, modes,
		/// user variables and the variable table. It adds a demand calc row when asked to, adds the
		/// equation with an empty string, and refreshes the combo box, the lists and the grid. The
		/// first failed check shows a message and stops.
		/// </summary>
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			AddEquationForm addEqn = new AddEquationForm();
			addEqn.Editing = false;
			addEqn.ShowDialog();
			if (addEqn.DialogResult == DialogResult.OK)
			{
				string eqnID = addEqn.m_eqnID;
				string eqnDesc = addEqn.m_eqnDesc;
				bool isDemandVariable = addEqn.DemandVariable;

				// The ID must not be used by another equation or variable
				if (atudmDataManager.Demand_Data.tblEquationDefinition.Rows.Count > 0)
				{
					// Each Select doubles the quote characters in the ID, so an ID that contains
					// one still makes a valid filter expression.
					DataRow[] existingEqnRows = atudmDataManager.Demand_Data.tblEquationDefinition.Select("eqnID = '" + eqnID.Replace("'", "''") + "'");
					// A match means the ID is taken by another equation, so nothing is added.
					if (existingEqnRows.Length != 0)
					{
						MessageBox.Show("This equation ID already exists.  Please select a unique identifier for new equations.", "Duplicate Equation ID", MessageBoxButtons.OK, MessageBoxIcon.Hand);
						return;
					}
				}

				// Inputs, modes and user variables are checked one after another, each with its
				// own message.
				BelneLia.ATUDataManager.DemandData.DemandForecastingInputRow[] inputRows = (BelneLia.ATUDataManager.DemandData.DemandForecastingInputRow[])atudmDataManager.Demand_Data.DemandForecastingInput.Select("ID = '" + eqnID.Replace("'", "''") + "'");
				if (inputRows.Length >= 1)
				{
					MessageBox.Show(this, "A production rate variable with this name already exists.", "Unable to create variable", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}

				BelneLia.ATUDataManager.DemandData.tblModesRow[] modeRows = (BelneLia.ATUDataManager.DemandData.tblModesRow[])atudmDataManager.Demand_Data.tblModes.Select("mode_ID = '" + eqnID.Replace("'", "''") + "'");
				if (modeRows.Length >= 1)
				{
					MessageBox.Show(this, "A mode variable with this name already exists.", "Unable to create variable", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}

				BelneLia.ATUDataManager.DemandData.tblUserVariablesRow[] userVarRows = (BelneLia.ATUDataManager.DemandData.tblUserVariablesRow[])atudmDataManager.Demand_Data.tblUserVariables.Select("VarID = '" + eqnID.Replace("'", "''") + "'");
				if (userVarRows.Length >= 1)
				{
					MessageBox.Show(this, "A user variable with this name already exists.", "Unable to create variable", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}

				bool varAdded;
				// Option 'a' adds the equation to the variable table. A false result here stops
				// the add before any data row is created.
				UpdateVariableDefTable('a', eqnID, eqnDesc, "", VariableType.VAR_EQUATION, out varAdded);
				if (!varAdded)
				{
					MessageBox.Show("This ID already exists for another equation or variable and so could not be added.", "Invalid Equation ID", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}

				// A demand equation also gets a DemandCalcsEquations row, in which both IDs equal
				// the equation ID.
				if (isDemandVariable)
				{
					// Outside ECM, a demand equation has to match an EquipmentPropID in
					// tblDemandVarMap. The variable row was already added at this point and is
					// taken out again if this check fails.
					if (!ProductAttributes.bProductIsECM)
					{
						BelneLia.ATUDataManager.ProfileData.tblDemandVarMapRow[] demandMapRows = (BelneLia.ATUDataManager.ProfileData.tblDemandVarMapRow[])atudmDataManager.Profile_Data.tblDemandVarMap.Select("EquipmentPropID = '" + eqnID.Replace("'", "''") + "'");
						if (demandMapRows.Length == 0)
						{
							MessageBox.Show(this, "No utility demand could be found with the id " + eqnID + ".", "Unable to add equation");
							UpdateVariableDefTable('d', eqnID, "", "", VariableType.VAR_EQUATION, out varAdded);
							return;
						}
					}
					BelneLia.ATUDataManager.DemandData.DemandCalcsEquationsRow demandCalcRow = (BelneLia.ATUDataManager.DemandData.DemandCalcsEquationsRow)atudmDataManager.Demand_Data.DemandCalcsEquations.NewRow();
					demandCalcRow.DemandVarEquationID = eqnID;
					demandCalcRow.DemandVarID = eqnID;
					atudmDataManager.Demand_Data.DemandCalcsEquations.AddDemandCalcsEquationsRow(demandCalcRow);
				}

				// The equation starts with an empty string, so Evaluate stays disabled until text
				// is entered.
				BelneLia.ATUDataManager.DemandData.tblEquationDefinitionRow eqnRow = (BelneLia.ATUDataManager.DemandData.tblEquationDefinitionRow)atudmDataManager.Demand_Data.tblEquationDefinition.NewRow();
				eqnRow.EqnID = eqnID;
				eqnRow.EqnDescription = eqnDesc;
				eqnRow.EqnString = string.Empty;
				atudmDataManager.Demand_Data.tblEquationDefinition.AddtblEquationDefinitionRow(eqnRow);

				// Selecting the new item raises comboBoxDemVars_SelectedIndexChanged, which moves
				// the viewer to the new, empty equation.
				if (comboBoxDemVars.Visible)
				{
					comboBoxDemVars.Items.Add(eqnID);
					comboBoxDemVars.SelectedIndex = comboBoxDemVars.Items.IndexOf(eqnID);
				}

				anyChangeMade = true;
				// The lists and the grid are rebuilt from the changed tables, and the grid then
				// moves to the new row.
				calcVarEquation.VariableList = m_VariableDefTable;
				calcVarEquation.PopulateSortedListBox();
				demandCalcEquation.VariableList = m_VariableDefTable;
				demandCalcEquation.PopulateSortedListBox();
				populateCalcVarGrid();
				SetEquationGridRow(eqnID);
				calcVarEquation.Enabled = true;
			}
		}

		/// <summary>
		/// Enables Set and Evaluate while the editor has text, and marks a change when the text
		/// differs from the baseline. It also keeps the viewer in step with the editor.
		/// </summary>
		private void calcVarEquation_TextChanged(object sender, System.EventArgs e)
		{
			if (calcVarEquation.TextBox.Text.Length > 0)
			{
				btnSet.Enabled = true;
				btnEvaluateCalcVar.Enabled = true;
			}
			else
			{
				btnSet.Enabled = false;
				btnEvaluateCalcVar.Enabled = false;
			}

			// The flag is only ever set here. Typing the original text back in does not clear it.
			if (!calcVarEquation.mtbText.Equals(initialCalcVarEquation))
			{
				anyChangeMade = true;
			}

			// Mirror the text in the viewer when it shows the same equation
			DataRow currentRow = GetDatasetRowFromCurrentGridCell();
			// The viewer repeats the editor text only while the grid row and the combo box name
			// the same equation ID. Otherwise it keeps showing its own equation's stored text.
			if (currentRow != null && (string)currentRow["EqnID"] == (string)comboBoxDemVars.SelectedItem)
			{
				demandCalcEquation.TextBox.Text = calcVarEquation.TextBox.Text;
			}
			else
			{
				// When no equation has m_DemandCalcEquationID, the viewer is cleared.
				DataRow[] viewerRows = atudmDataManager.Demand_Data.tblEquationDefinition.Select("eqnID = '" + m_DemandCalcEquationID.Replace("'", "''") + "'");
				demandCalcEquation.TextBox.Text = viewerRows.Length == 0 ? "" : viewerRows[0]["EqnString"].ToString();
			}
		}

		/// <summary>
		/// Only marks a change. The text goes into the data when demandCalcEquation_LostFocus runs.
		/// </summary>
		private void demandCalcEquation_TextChanged(object sender, System.EventArgs e)
		{
			if (!demandCalcEquation.mtbText.Equals(initialDemandCalcEquation))
			{
				anyChangeMade = true;
			}
		}

		/// <summary>
		/// Updates the value of a variable found by its primary key. An unknown ID changes nothing.
		/// </summary>
		private void SetVariable(string varID, string varValue)
		{
			DataRow varRow = m_VariableDefTable.Rows.Find(varID);
			if (varRow != null)
			{
				varRow["varValue"] = varValue;
			}
		}

		/// <summary>
		/// Leaving the editor stores its text in the current equation row and in the variable
		/// table, even when Set was not pressed, so evaluation then uses the new text.
		/// </summary>
		private void calcVarEquation_LostFocus(object sender, System.EventArgs e)
		{
			DataRow currentRow = GetDatasetRowFromCurrentGridCell();
			if (currentRow != null)
			{
				currentRow["EqnString"] = calcVarEquation.mtbText;
				string eqnID = currentRow["EqnID"].ToString();
				SetVariable(eqnID, calcVarEquation.mtbText);
			}
		}

		/// <summary>
		/// Stores the viewer text in the row of m_DemandCalcEquationID, and creates that row when
		/// it is missing. Nothing happens while every demand calc row is deleted.
		/// </summary>
		private void demandCalcEquation_LostFocus(object sender, System.EventArgs e)
		{
			// Select with DataViewRowState.Deleted returns only the deleted rows. For example, 3
			// rows with 3 deleted give 0 live rows, and the method returns.
			DataRow[] deletedRows = atudmDataManager.Demand_Data.DemandCalcsEquations.Select("", "", DataViewRowState.Deleted);
			if (atudmDataManager.Demand_Data.DemandCalcsEquations.Rows.Count - deletedRows.Length <= 0)
			{
				return;
			}

			DataRow[] eqnRows = atudmDataManager.Demand_Data.tblEquationDefinition.Select("eqnID = '" + m_DemandCalcEquationID.Replace("'", "''") + "'");
			// With no equation row for this ID, one is made for the viewer's text.
			DataRow eqnRow = eqnRows.Length == 0 ? null : eqnRows[0];
			if (eqnRow != null)
			{
				eqnRow["EqnString"] = demandCalcEquation.mtbText;
			}
			else
			{
				// The new row gets a description made from its ID. For example, ID "E5" gets "E5
				// equation".
				m_currentDemandCalcEquation = atudmDataManager.Demand_Data;
				eqnRow = m_currentDemandCalcEquation.Tables[m_EqnDefTableName].NewRow();
				eqnRow["EqnID"] = m_DemandCalcEquationID;
				eqnRow["EqnDescription"] = m_DemandCalcEquationID + " equation";
				eqnRow["EqnString"] = demandCalcEquation.mtbText;
				m_currentDemandCalcEquation.Tables[m_EqnDefTableName].Rows.Add(eqnRow);
			}
		}

		/// <summary>
		/// Writes the editor text into the current equation row and into the variable table.
		/// Clearing the text first asks for confirmation, and "No" puts the stored text back.
		/// </summary>
		private void btnSet_Click(object sender, System.EventArgs e)
		{
			DataRow currentRow = GetDatasetRowFromCurrentGridCell();
			if (currentRow != null)
			{
				string eqnString = calcVarEquation.mtbText;
				// An empty editor means the equation would be erased, so the user is asked first.
				if (eqnString.Length == 0)
				{
					DialogResult result = MessageBox.Show("Are you sure you want to clear this equation?", "Confirm Erase", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					if (result == DialogResult.No)
					{
						calcVarEquation.mtbText = currentRow["EqnString"].ToString();
						return;
					}
				}

				// The data row gets the text even when it is empty. The variable table only gets
				// it when it is not empty, because UpdateVariableDefTable skips empty values.
				currentRow["EqnString"] = eqnString;
				string eqnID = currentRow["EqnID"].ToString();
				bool valChanged;
				// Option 'u' with an empty legend leaves the description unchanged and keeps the
				// stored type.
				UpdateVariableDefTable('u', eqnID, "", eqnString, VariableType.VAR_EQUATION, out valChanged);
				calcVarEquation.VariableList = m_VariableDefTable;
				calcVarEquation.PopulateSortedListBox();
				demandCalcEquation.VariableList = m_VariableDefTable;
				demandCalcEquation.PopulateSortedListBox();

				if (eqnString.Length == 0)
				{
					btnEvaluateCalcVar.Enabled = false;
				}
				else
				{
					btnEvaluateCalcVar.Enabled = true;
				}
			}
		}

		/// <summary>
		/// After a "Yes" answer, removes the demand calc row that uses the current equation and the
		/// equation row itself, takes the ID out of the combo box and the variable table, and
		/// rebuilds the lists and the grid. "No" and "Cancel" change nothing. Every answer ends by
		/// refreshing the editor.
		/// </summary>
		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			DataRow currentRow = GetDatasetRowFromCurrentGridCell();
			if (currentRow != null)
			{
				string eqnID = currentRow["EqnID"].ToString();
				// The help override is set only while the confirmation box is open, and is then
				// reset to -1.
				HtmlHelp.overrideHelp(680218);
				DialogResult result = MessageBox.Show("Are you sure you want to delete this equation?", "Confirm Delete", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				HtmlHelp.overrideHelp(-1);
				if (result == DialogResult.Yes)
				{
					// Remove the demand calc that uses this equation
					DataRow[] demandCalcRows = atudmDataManager.Demand_Data.DemandCalcsEquations.Select("DemandVarEquationID = '" + currentRow["eqnID"].ToString().Replace("'", "''") + "'");
					if (demandCalcRows.Length != 0)
					{
						DataRow demandCalcRow = demandCalcRows[0];
						demandCalcRow.Delete();
					}

					// Remove the equation definition
					DataRow[] eqnRows = atudmDataManager.Demand_Data.tblEquationDefinition.Select("EqnID = '" + currentRow["eqnID"].ToString().Replace("'", "''") + "'");
					if (eqnRows.Length != 0)
					{
						DataRow eqnRow = eqnRows[0];
						// While the combo box is in use, the removed ID is taken out. The viewer
						// moves to the first remaining item, or its label is cleared when none is
						// left.
						if (comboBoxDemVars.Visible)
						{
							int itemIndex = comboBoxDemVars.Items.IndexOf(eqnRow["EqnID"].ToString());
							comboBoxDemVars.Items.RemoveAt(itemIndex);
							if (comboBoxDemVars.Items.Count > 0)
							{
								comboBoxDemVars.SelectedIndex = 0;
							}
							else
							{
								comboBoxDemVars.Text = "";
								demandCalcVar.Text = "";
							}
						}
						eqnRow.Delete();
					}

					currentRow.Delete();
					anyChangeMade = true;

					bool valChanged;
					// Option 'd' deletes the variable row, so the removed equation no longer
					// appears in the lists or the evaluator.
					UpdateVariableDefTable('d', eqnID, "", "", VariableType.VAR_EQUATION, out valChanged);
					calcVarEquation.VariableList = m_VariableDefTable;
					calcVarEquation.PopulateSortedListBox();
					demandCalcEquation.VariableList = m_VariableDefTable;
					demandCalcEquation.PopulateSortedListBox();
					populateCalcVarGrid();
				}
				// With null arguments, the handler reloads the editor from whatever grid row is
				// now current, or clears it when there is none.
				calcVarGrid_CurrentCellChanged(null, null);
			}
		}

		/// <summary>
		/// Builds the table handed to the variables dialog. It holds ID, description, value and
		/// type for each visible variable that is not an equation, so equations are never listed
		/// there.
		/// </summary>
		private void setDisplayVariableTable()
		{
			m_variableDisplayTable = new DataTable("VarDef");
			DataRow newRow;

			DataColumn idColumn = new DataColumn();
			idColumn.DataType = System.Type.GetType("System.String");
			idColumn.ColumnName = "varID";
			idColumn.DefaultValue = "";
			m_variableDisplayTable.Columns.Add(idColumn);

			// Make the ID column the primary key column.
			DataColumn[] primaryKeyColumns = new DataColumn[1];
			primaryKeyColumns[0] = m_variableDisplayTable.Columns["varID"];
			m_variableDisplayTable.PrimaryKey = primaryKeyColumns;

			DataColumn descColumn = new DataColumn();
			descColumn.DataType = System.Type.GetType("System.String");
			descColumn.ColumnName = "varDesc";
			descColumn.DefaultValue = "";
			m_variableDisplayTable.Columns.Add(descColumn);

			DataColumn valueColumn = new DataColumn();
			valueColumn.DataType = System.Type.GetType("System.String");
			valueColumn.ColumnName = "varValue";
			valueColumn.DefaultValue = "";
			m_variableDisplayTable.Columns.Add(valueColumn);

			DataColumn typeColumn = new DataColumn();
			// The type column is typed to VariableType itself, unlike the System.Enum column of
			// the variable table.
			typeColumn.DataType = typeof(VariableType);
			typeColumn.ColumnName = "varType";
			m_variableDisplayTable.Columns.Add(typeColumn);

			// Copy the visible non-equation variables
			foreach (DataRow varRow in m_VariableDefTable.Rows)
			{
				// varVisible is compared as the string "1", matching what SetVariableVisibility
				// and AddUserVariablesToVariableDef store.
				if (!varRow["varType"].Equals(VariableType.VAR_EQUATION) && varRow["varVisible"].ToString() == "1")
				{
					newRow = m_variableDisplayTable.NewRow();
					newRow["varID"] = varRow["varID"].ToString();
					newRow["varDesc"] = varRow["varDesc"].ToString();
					newRow["varValue"] = varRow["varValue"].ToString();
					newRow["varType"] = varRow["varType"];
					m_variableDisplayTable.Rows.Add(newRow);
				}
			}
		}

		/// <summary>
		/// Opens the variables dialog on the visible variables that are not equations. On OK it
		/// records whether user variables changed, rebuilds the variable table from the data
		/// manager, and gives both text boxes only the visible rows.
		/// </summary>
		private void btnShowVariables_Click(object sender, System.EventArgs e)
		{
			setDisplayVariableTable();
			DisplayVariables variablesDialog = new DisplayVariables(m_variableDisplayTable, m_showModeVars, m_showProdRateVars, m_showUserVars);
			variablesDialog.Unit = m_sUnit;
			variablesDialog.ShowDialog();
			if (variablesDialog.DialogResult == DialogResult.OK)
			{
				// The dialog's result replaces the flag instead of adding to it.
				anyUserVarChangeMade = variablesDialog.UserVariableChanged;

				// Rebuild the variable definition table
				m_VariableDefTable = new DataTable();
				CreateVariableDefinitionTable();
				PopulateVariableDefinitionTable();

				// Build the list of visible variables
				DataTable visibleVariables = new DataTable();
				DataColumn idColumn = new DataColumn();
				idColumn.DataType = System.Type.GetType("System.String");
				idColumn.ColumnName = "varID";
				idColumn.DefaultValue = "";
				visibleVariables.Columns.Add(idColumn);
				DataColumn typeColumn = new DataColumn();
				typeColumn.DataType = System.Type.GetType("System.Enum");
				typeColumn.ColumnName = "varType";
				visibleVariables.Columns.Add(typeColumn);
				DataColumn descColumn = new DataColumn();
				descColumn.DataType = System.Type.GetType("System.String");
				descColumn.ColumnName = "varDesc";
				descColumn.DefaultValue = "";
				visibleVariables.Columns.Add(descColumn);
				DataColumn valueColumn = new DataColumn();
				valueColumn.DataType = System.Type.GetType("System.String");
				valueColumn.ColumnName = "varValue";
				valueColumn.DefaultValue = "";
				visibleVariables.Columns.Add(valueColumn);
				DataColumn visibleColumn = new DataColumn();
				visibleColumn.DataType = System.Type.GetType("System.String");
				visibleColumn.ColumnName = "varVisible";
				visibleColumn.DefaultValue = "1";
				visibleVariables.Columns.Add(visibleColumn);
				DataColumn[] primaryKeyColumns = new DataColumn[1];
				primaryKeyColumns[0] = idColumn;
				visibleVariables.PrimaryKey = primaryKeyColumns;

				foreach (DataRow varRow in m_VariableDefTable.Rows)
				{
					// Convert.ToInt32 parses the stored string. For example, "1" gives 1 and is
					// kept, and "0" is left out.
					if (Convert.ToInt32(varRow["VarVisible"]) != 0)
					{
						DataRow newRow = visibleVariables.NewRow();
						newRow["varID"] = varRow["varID"];
						newRow["varType"] = varRow["varType"];
						newRow["varDesc"] = varRow["varDesc"];
						newRow["varValue"] = varRow["varValue"];
						newRow["varVisible"] = varRow["varVisible"];
						visibleVariables.Rows.Add(newRow);
					}
				}

				calcVarEquation.VariableList = visibleVariables;
				calcVarEquation.PopulateSortedListBox();
				demandCalcEquation.VariableList = visibleVariables;
				demandCalcEquation.PopulateSortedListBox();
			}
		}

		/// <summary>
		/// Evaluates the editor text against every variable in m_VariableDefTable, including hidden
		/// ones. It writes the result, with m_sUnit when one is set, into the label next to the
		/// button. An evaluation error appears as an error icon on the editor.
		/// </summary>
		private void btnEvaluateCalcVar_Click(object sender, System.EventArgs e)
		{
			EvaluationControlN evaluator = new EvaluationControlN();
			// The evaluator reads names from varID and values from varValue. InitializeVariables
			// has to run after those are set and before Evaluate.
			evaluator.Variables = m_VariableDefTable;
			evaluator.VariableNameField = "varID";
			evaluator.VariableValueField = "varValue";
			evaluator.InitializeVariables();
			eqnEvalErrorProvider.Clear();

			string equation = calcVarEquation.mtbText;
			DataRow currentRow = GetDatasetRowFromCurrentGridCell();
			string eqnID = "";
			if (currentRow != null)
			{
				eqnID = currentRow["EqnID"].ToString();
			}

			try
			{
				// Convert.ToString uses the current culture. For example, a result of 12.5 with
				// unit "kW" shows as "E1 = 12.5 kW".
				double result = evaluator.Evaluate(equation);
				if (m_sUnit == "")
				{
					calcVarEqnID.Text = eqnID + " = " + Convert.ToString(result);
				}
				else
				{
					calcVarEqnID.Text = eqnID + " = " + Convert.ToString(result) + " " + m_sUnit;
				}
			}
			catch (EvaluationControlException ex)
			{
				// Only EvaluationControlException is caught. Any other exception goes to the
				// caller.
				string errorInfo = ex.info;
				eqnEvalErrorProvider.SetIconPadding(calcVarEquation, -7);
				eqnEvalErrorProvider.SetIconAlignment(calcVarEquation, ErrorIconAlignment.TopLeft);
				eqnEvalErrorProvider.SetError(calcVarEquation, errorInfo);
			}
		}

		/// <summary>
		/// Evaluates the viewer text in the same way as the editor text, labelling the result with
		/// the ID selected in the combo box. An error puts the label back to its prompt and places
		/// the icon on the viewer.
		/// </summary>
		private void btnEvaluateDemandCalc_Click(object sender, System.EventArgs e)
		{
			EvaluationControlN evaluator = new EvaluationControlN();
			evaluator.Variables = m_VariableDefTable;
			evaluator.VariableNameField = "varID";
			evaluator.VariableValueField = "varValue";
			evaluator.InitializeVariables();
			eqnEvalErrorProvider.Clear();

			string equation = demandCalcEquation.mtbText;
			string eqnID = "";
			// With nothing selected, the result is shown without an ID, for example " = 4".
			if (comboBoxDemVars.SelectedItem != null)
			{
				eqnID = comboBoxDemVars.SelectedItem.ToString();
			}

			try
			{
				double result = evaluator.Evaluate(equation);
				if (m_sUnit == "")
				{
					demandCalcVar.Text = eqnID + " = " + Convert.ToString(result);
				}
				else
				{
					demandCalcVar.Text = eqnID + " = " + Convert.ToString(result) + " " + m_sUnit;
				}
			}
			catch (EvaluationControlException ex)
			{
				// The label goes back to its prompt so that no earlier result stays on show next
				// to a failing equation.
				demandCalcVar.Text = eqnID + " = ? (Please press evaluate to evaluate this equation.)";
				string errorInfo = ex.info;
				eqnEvalErrorProvider.SetIconPadding(demandCalcEquation, -7);
				eqnEvalErrorProvider.SetIconAlignment(demandCalcEquation, ErrorIconAlignment.TopLeft);
				eqnEvalErrorProvider.SetError(demandCalcEquation, errorInfo);
			}
		}

		/// <summary>
		/// Edits the four show flags in a dialog. On OK it applies them to the existing variable
		/// table and gives both text boxes only the visible rows. Unlike btnShowVariables_Click, it
		/// does not rebuild the table from the data.
		/// </summary>
		private void btnVariableFilter_Click(object sender, System.EventArgs e)
		{
			VariableFilter filterDialog = new VariableFilter();
			filterDialog.ShowEquationVariables = m_showEqnIDVars;
			filterDialog.ShowModeVariables = m_showModeVars;
			filterDialog.ShowProdRateVariables = m_showProdRateVars;
			filterDialog.ShowUserVariables = m_showUserVars;
			filterDialog.ShowDialog();
			if (filterDialog.DialogResult == DialogResult.OK)
			{
				m_showEqnIDVars = filterDialog.ShowEquationVariables;
				m_showModeVars = filterDialog.ShowModeVariables;
				m_showProdRateVars = filterDialog.ShowProdRateVariables;
				m_showUserVars = filterDialog.ShowUserVariables;
				// Only visibility changes here. IDs, values and types stay as they are.
				SetVariableVisibility();

				// Build the list of visible variables
				DataTable visibleVariables = new DataTable();
				DataColumn idColumn = new DataColumn();
				idColumn.DataType = System.Type.GetType("System.String");
				idColumn.ColumnName = "varID";
				idColumn.DefaultValue = "";
				visibleVariables.Columns.Add(idColumn);
				DataColumn typeColumn = new DataColumn();
				typeColumn.DataType = System.Type.GetType("System.Enum");
				typeColumn.ColumnName = "varType";
				visibleVariables.Columns.Add(typeColumn);
				DataColumn descColumn = new DataColumn();
				descColumn.DataType = System.Type.GetType("System.String");
				descColumn.ColumnName = "varDesc";
				descColumn.DefaultValue = "";
				visibleVariables.Columns.Add(descColumn);
				DataColumn valueColumn = new DataColumn();
				valueColumn.DataType = System.Type.GetType("System.String");
				valueColumn.ColumnName = "varValue";
				valueColumn.DefaultValue = "";
				visibleVariables.Columns.Add(valueColumn);
				DataColumn visibleColumn = new DataColumn();
				visibleColumn.DataType = System.Type.GetType("System.String");
				visibleColumn.ColumnName = "varVisible";
				visibleColumn.DefaultValue = "1";
				visibleVariables.Columns.Add(visibleColumn);
				DataColumn[] primaryKeyColumns = new DataColumn[1];
				primaryKeyColumns[0] = idColumn;
				visibleVariables.PrimaryKey = primaryKeyColumns;

				// The visible subset is copied in the same way as in btnShowVariables_Click, keyed
				// by varID.
				foreach (DataRow varRow in m_VariableDefTable.Rows)
				{
					if (Convert.ToInt32(varRow["VarVisible"]) != 0)
					{
						DataRow newRow = visibleVariables.NewRow();
						newRow["varID"] = varRow["varID"];
						newRow["varType"] = varRow["varType"];
						newRow["varDesc"] = varRow["varDesc"];
						newRow["varValue"] = varRow["varValue"];
						newRow["varVisible"] = varRow["varVisible"];
						visibleVariables.Rows.Add(newRow);
					}
				}

				calcVarEquation.VariableList = visibleVariables;
				calcVarEquation.PopulateSortedListBox();
				demandCalcEquation.VariableList = visibleVariables;
				demandCalcEquation.PopulateSortedListBox();
			}
		}

		/// <summary>
		/// Builds a new DemandData and ProfileData and fills them with nine demand tables and the
		/// demand variable map. It returns the demand data set, and the profile data stays in
		/// m_oProfileData.
		/// </summary>
		private BelneLia.ATUDataManager.DemandData PopulateDataSet()
		{
			BelneLia.ATUDataManager.DemandData demandData = new BelneLia.ATUDataManager.DemandData();
			m_oProfileData = new BelneLia.ATUDataManager.ProfileData();
			if (m_dbCon == null)
			{
				m_dbCon = new SqlConnection(ConnectionString("38.0", "DemandProvider", "DemandData"));
			}
			// The profile database has its own registry values, so it gets its own connection.
			SqlConnection profileCon = new SqlConnection(ConnectionString("38.0", "ProfilesProvider", "ProfileData"));

			oDemCalcsEqnAdpt = new SqlDataAdapter("SELECT * FROM DemandCalcsEquations", m_dbCon);
			otblEqnDefAdpt = new SqlDataAdapter("SELECT *  FROM tblEquationDefinition", m_dbCon);
			otblUserVarAdpt = new SqlDataAdapter("SELECT * FROM tblUserVariables", m_dbCon);
			otblModesAdpt = new SqlDataAdapter("SELECT * FROM tblModes", m_dbCon);
			otblModeValsAdpt = new SqlDataAdapter("SELECT * FROM tblModeValues", m_dbCon);
			oPeriodModesAdpt = new SqlDataAdapter("SELECT * FROM PeriodModes", m_dbCon);
			oDemForeInputAdpt = new SqlDataAdapter("SELECT * FROM DemandForecastingInput", m_dbCon);
			oXinValAdpt = new SqlDataAdapter("SELECT * FROM XinVal", m_dbCon);
			oPeriodAdpt = new SqlDataAdapter("SELECT * FROM Period", m_dbCon);
			// Only four columns of the map are read, into the ProfileData table tblDemandVarMap.
			oDemVarAdpt = new SqlDataAdapter("SELECT ID, DemandProfileId, EquipmentPropId, SortOrder FROM tblDemandVarMap", profileCon);

			try
			{
				// Fill opens and closes each connection itself when it is closed. The first table
				// that fails stops the sequence.
				oDemCalcsEqnAdpt.Fill(demandData, "DemandCalcsEquations");
				otblEqnDefAdpt.Fill(demandData, "tblEquationDefinition");
				otblUserVarAdpt.Fill(demandData, "tblUserVariables");
				otblModesAdpt.Fill(demandData, "tblModes");
				otblModeValsAdpt.Fill(demandData, "tblModeValues");
				oPeriodModesAdpt.Fill(demandData, "PeriodModes");
				oDemForeInputAdpt.Fill(demandData, "DemandForecastingInput");
				oXinValAdpt.Fill(demandData, "XinVal");
				oPeriodAdpt.Fill(demandData, "Period");
				oDemVarAdpt.Fill(m_oProfileData, "tblDemandVarMap");
			}
			catch (System.Exception)
			{
				// A bare throw rethrows the same exception with its original stack trace.
				throw;
			}
			return demandData;
		}

		/// <summary>
		/// Reads a server value and a data-file value under the versioned registry path, first for
		/// the current user and then for the local machine. It throws when either value is still
		/// missing.
		/// </summary>
		private string ConnectionString(string sProductVersion, string ProviderValue, string DataValue)
		{
			string dataSource = "";
			string provider = "";
			string registryKeyPath = ATUTILTYKEY + "38.0" + ATDBKEY;

			// Read from the current user first, then fall back to the local machine
			using (Microsoft.Win32.RegistryKey userKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(registryKeyPath, false))
			{
				if (userKey != null)
				{
					dataSource = (string)userKey.GetValue(DataValue);
					provider = (string)userKey.GetValue(ProviderValue);
				}

				// The local machine is read when the user key is missing or either value is empty.
				// A missing machine key leaves whatever the user key gave.
				if (userKey == null || dataSource == null || dataSource.Length == 0 || provider == null || provider.Length == 0)
				{
					using (Microsoft.Win32.RegistryKey machineKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryKeyPath))
					{
						if (machineKey != null)
						{
							dataSource = (string)machineKey.GetValue(DataValue);
							provider = (string)machineKey.GetValue(ProviderValue);
						}
					}
				}
			}

			// A missing server or data value cannot make a usable connection string, so an
			// exception naming the data value is thrown.
			if (dataSource == null || dataSource.Length == 0 || provider == null || provider.Length == 0)
			{
				throw new System.Exception("Missing registry key - unable to connect to " + DataValue + ".");
			}
			// The provider value names the server, and the data file's name without folder or
			// extension is the catalog: "P" and "C:\data\S.mdf" give "Data Source=P;Initial Catalog=S;...".
			return "Data Source=" + provider + ";Initial Catalog=" + System.IO.Path.GetFileNameWithoutExtension(dataSource) + ";Integrated Security=SSPI";
		}

		/// <summary>
		/// Rebuilds the grid from the equations that are not deleted, as a read-only DataView with
		/// three columns: trimmed ID, trimmed description, and whether the equation is a demand
		/// equation. When no equation is left, the editor is disabled.
		/// </summary>
		private void populateCalcVarGrid()
		{
			DataTable gridTable = new DataTable();
			gridTable.Columns.Clear();
			gridTable.Columns.Add(new DataColumn("Equation ID", typeof(string)));
			gridTable.Columns[0].ReadOnly = true;
			gridTable.Columns.Add(new DataColumn("Description", typeof(string)));
			gridTable.Columns[1].ReadOnly = true;
			// The Demand column is worked out by IsDemandEquation for each row when the grid is
			// built.
			gridTable.Columns.Add(new DataColumn("Demand", typeof(bool)));
			gridTable.Columns[2].ReadOnly = true;

			bool hasEquations = false;
			DataRow newRow;
			foreach (BelneLia.ATUDataManager.DemandData.tblEquationDefinitionRow eqnRow in atudmDataManager.Demand_Data.tblEquationDefinition.Rows)
			{
				if (eqnRow.RowState != System.Data.DataRowState.Deleted)
				{
					hasEquations = true;
					newRow = gridTable.NewRow();
					newRow[0] = eqnRow.EqnID.Trim();
					newRow[1] = eqnRow.EqnDescription.Trim();
					newRow[2] = IsDemandEquation((string)newRow[0]);
					gridTable.Rows.Add(newRow);
				}
			}

			// The view forbids adding and deleting rows, so grid edits cannot change the row set
			// that the grid helpers index into.
			DataView gridView = new DataView(gridTable);
			gridView.AllowNew = false;
			gridView.AllowDelete = false;
			calcVarGrid.DataSource = gridView;

			if (!hasEquations)
			{
				calcVarEquation.Enabled = false;
			}
		}

		/// <summary>
		/// True when any demand calc row uses this equation ID as its DemandVarEquationID.
		/// </summary>
		private bool IsDemandEquation(string sDemandEquationID)
		{
			DataRow[] demandCalcRows = atudmDataManager.Demand_Data.DemandCalcsEquations.Select("DemandVarEquationID = '" + sDemandEquationID.Replace("'", "''") + "'");
			if (demandCalcRows.Length != 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// After confirmation, rolls the demand data back to its last accepted state and reloads
		/// the control, clearing both change flags. "No" changes nothing.
		/// </summary>
		private void menuItemRevert_Click(object sender, System.EventArgs e)
		{
			if (MessageBox.Show(this, "Are you sure you want to discard any changes since the last save?", "Demand Forecasting Equation Editor", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				atudmDataManager.Demand_Data.RejectChanges();
				PopulateControl();
				anyChangeMade = false;
				anyUserVarChangeMade = false;
			}
		}

		/// <summary>
		/// Shows the selected equation in the viewer and makes it the demand calc equation. It also
		/// updates the description and the unit from the matching equipment property.
		/// </summary>
		private void comboBoxDemVars_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			eqnEvalErrorProvider.Clear();
			BelneLia.ATUDataManager.DemandData.tblEquationDefinitionRow[] eqnRows = null;
			if (comboBoxDemVars.SelectedItem != null)
			{
				// The description is set to the selected ID even when no equation row matches it.
				m_DemandCalcDescription = comboBoxDemVars.SelectedItem.ToString();
				eqnRows = (BelneLia.ATUDataManager.DemandData.tblEquationDefinitionRow[])atudmDataManager.Demand_Data.tblEquationDefinition.Select("eqnID = '" + m_DemandCalcDescription.Replace("'", "''") + "'");
			}

			// Without a matching row, the viewer text, the label and the equation ID stay as they
			// were.
			if (eqnRows != null && eqnRows.Length != 0)
			{
				m_DemandCalcEquationID = m_DemandCalcDescription;
				BelneLia.ATUDataManager.DemandData.tblEquationDefinitionRow eqnRow = eqnRows[0];
				demandCalcEquation.TextBox.Text = eqnRow.EqnString;
				demandCalcVar.Text = m_DemandCalcEquationID + " = ? (Please press evaluate to evaluate this equation.)";

				// Remember the internal unit of the matching equipment property
				BelneLia.ATUDataManager.ProfileData.tblEquipmentPropertiesRow[] varRowCollection = (BelneLia.ATUDataManager.ProfileData.tblEquipmentPropertiesRow[])BelneLia.ATUDataManager.DataManager.GetDataManager().Profile_Data.tblEquipmentProperties.Select("ID='" + m_DemandCalcEquationID.Replace("'", "''") + "'");
				// The unit changes only when exactly one equipment property matches.
				if (varRowCollection.Length == 1)
				{
					BelneLia.ATUDataManager.ProfileData.tblEquipmentPropertiesRow varRow = varRowCollection[0];
					m_sUnit = BelneLia.ATUDataManager.DataManager.GetDataManager().GetInternalUnit(varRow.UnitsId);
				}
			}
		}

		/// <summary>
		/// Opens the add dialog in edit mode on the current equation. It applies a change of ID, of
		/// description and of the demand setting, each with its own checks, and refreshes
		/// everything when something changed. The method throws when the ID does not match exactly
		/// one equation row.
		/// </summary>
		private void btnEditEquation_Click(object sender, System.EventArgs e)
		{
			DataRow currentRow = GetDatasetRowFromCurrentGridCell();
			if (currentRow == null)
			{
				return;
			}

			BelneLia.ATUDataManager.DemandData.tblEquationDefinitionRow[] eqnRows = (BelneLia.ATUDataManager.DemandData.tblEquationDefinitionRow[])atudmDataManager.Demand_Data.tblEquationDefinition.Select("eqnID = '" + currentRow["EqnID"].ToString().Replace("'", "''") + "'");
			// Zero or several rows with this ID stop the edit with an exception.
			if (eqnRows.Length != 1)
			{
				throw new System.Exception("No Equation, or multiple equations where found for equation ID - " + currentRow["EqnID"].ToString());
			}
			// With exactly one match, eqnRow and currentRow both come from Select on the same ID,
			// so they are the same row.
			BelneLia.ATUDataManager.DemandData.tblEquationDefinitionRow eqnRow = eqnRows[0];

			AddEquationForm editForm = new AddEquationForm();
			editForm.Editing = true;
			editForm.ID = currentRow["EqnID"].ToString();
			editForm.Description = currentRow["EqnDescription"].ToString();

			// These are the demand calc rows found under the ID from before the edit. Later steps
			// use their count to tell what the demand setting was.
			BelneLia.ATUDataManager.DemandData.DemandCalcsEquationsRow[] demandCalcRows = (BelneLia.ATUDataManager.DemandData.DemandCalcsEquationsRow[])atudmDataManager.Demand_Data.DemandCalcsEquations.Select("DemandVarID = '" + editForm.ID.Replace("'", "''") + "'");
			if (demandCalcRows.Length == 0)
				editForm.DemandVariable = false;
			else
				editForm.DemandVariable = true;

			string oldEqnID = "";
			if (currentRow["EqnID"] != null)
			{
				oldEqnID = currentRow["EqnID"].ToString();
			}

			editForm.ShowDialog();
			if (editForm.DialogResult == DialogResult.OK)
			{
				bool changed = false;

				// Change of ID
				if (editForm.ID != currentRow["EqnID"].ToString())
				{
					// A new ID is refused when any equation, user variable, input or mode already
					// uses it, with one message for all four cases.
					BelneLia.ATUDataManager.DemandData.tblEquationDefinitionRow[] sameEqnRows = (BelneLia.ATUDataManager.DemandData.tblEquationDefinitionRow[])atudmDataManager.Demand_Data.tblEquationDefinition.Select("eqnID = '" + editForm.ID.Replace("'", "''") + "'");
					BelneLia.ATUDataManager.DemandData.tblUserVariablesRow[] sameUserVarRows = (BelneLia.ATUDataManager.DemandData.tblUserVariablesRow[])atudmDataManager.Demand_Data.tblUserVariables.Select("varID = '" + editForm.ID.Replace("'", "''") + "'");
					BelneLia.ATUDataManager.DemandData.DemandForecastingInputRow[] sameInputRows = (BelneLia.ATUDataManager.DemandData.DemandForecastingInputRow[])atudmDataManager.Demand_Data.DemandForecastingInput.Select("ID = '" + editForm.ID.Replace("'", "''") + "'");
					BelneLia.ATUDataManager.DemandData.tblModesRow[] sameModeRows = (BelneLia.ATUDataManager.DemandData.tblModesRow[])atudmDataManager.Demand_Data.tblModes.Select("mode_ID = '" + editForm.ID.Replace("'", "''") + "'");

					if (sameEqnRows.Length != 0 || sameUserVarRows.Length != 0 || sameInputRows.Length != 0 || sameModeRows.Length != 0)
					{
						MessageBox.Show(this, "Unable to change ID for equation to " + editForm.ID + ", because an equation or variable already exists with this ID");
					}
					else if (demandCalcRows.Length != 0)
					{
						// Outside bProductIsECM, a demand equation can only be renamed to an ID
						// found as an EquipmentPropID in tblDemandVarMap. Otherwise the rename is
						// refused with a message.
						if (!ProductAttributes.bProductIsECM)
						{
							BelneLia.ATUDataManager.ProfileData.tblDemandVarMapRow[] demandMapRows = (BelneLia.ATUDataManager.ProfileData.tblDemandVarMapRow[])atudmDataManager.Profile_Data.tblDemandVarMap.Select("EquipmentPropID = '" + editForm.ID.Replace("'", "''") + "'");
							if (demandMapRows.Length == 0)
							{
								MessageBox.Show(this, "No utility demand could be found with the id " + editForm.ID + ".", "Unable to set equation as utility demand");
							}
							else
							{
								currentRow["EqnID"] = editForm.ID;
								eqnRow.EqnID = editForm.ID;
								BelneLia.ATUDataManager.DemandData.DemandCalcsEquationsRow demandCalcRow = demandCalcRows[0];
								demandCalcRow.DemandVarID = editForm.ID;
								demandCalcRow.DemandVarEquationID = editForm.ID;
								changed = true;
							}
						}
						else
						{
							currentRow["EqnID"] = editForm.ID;
							eqnRow.EqnID = editForm.ID;
							BelneLia.ATUDataManager.DemandData.DemandCalcsEquationsRow demandCalcRow = demandCalcRows[0];
							demandCalcRow.DemandVarID = editForm.ID;
							demandCalcRow.DemandVarEquationID = editForm.ID;
							changed = true;
						}
					}
					else
					{
						// An equation that is not a demand equation is renamed with no further
						// checks.
						currentRow["EqnID"] = editForm.ID;
						eqnRow.EqnID = editForm.ID;
						changed = true;
					}
				}
				// The rest of the edit works on the ID that the equation has after the change step.
				editForm.ID = eqnRow.EqnID;

				// Change of description
				if (editForm.Description != currentRow["EqnDescription"].ToString())
				{
					// The description is compared with the stored one, so reopening the dialog and
					// pressing OK without edits changes nothing.
					currentRow["EqnDescription"] = editForm.Description;
					eqnRow.EqnDescription = editForm.Description;
					changed = true;
				}

				// Change of demand variable setting
				if (Convert.ToBoolean(demandCalcRows.Length) != editForm.DemandVariable)
				{
					if (editForm.DemandVariable)
					{
						// Turning a demand equation on is checked against tblDemandVarMap in the
						// same way as the rename. A failed check shows a message, but changed is
						// still set below.
						if (!ProductAttributes.bProductIsECM)
						{
							BelneLia.ATUDataManager.ProfileData.tblDemandVarMapRow[] demandMapRows = (BelneLia.ATUDataManager.ProfileData.tblDemandVarMapRow[])atudmDataManager.Profile_Data.tblDemandVarMap.Select("EquipmentPropID = '" + editForm.ID.Replace("'", "''") + "'");
							if (demandMapRows.Length == 0)
							{
								MessageBox.Show(this, "No utility demand could be found with the id " + editForm.ID + ".", "Unable to set equation as utility demand");
							}
							else
							{
								BelneLia.ATUDataManager.DemandData.DemandCalcsEquationsRow newDemandCalcRow = (BelneLia.ATUDataManager.DemandData.DemandCalcsEquationsRow)atudmDataManager.Demand_Data.DemandCalcsEquations.NewRow();
								newDemandCalcRow.DemandVarID = editForm.ID;
								newDemandCalcRow.DemandVarEquationID = editForm.ID;
								atudmDataManager.Demand_Data.DemandCalcsEquations.AddDemandCalcsEquationsRow(newDemandCalcRow);
							}
						}
						else
						{
							BelneLia.ATUDataManager.DemandData.DemandCalcsEquationsRow newDemandCalcRow = (BelneLia.ATUDataManager.DemandData.DemandCalcsEquationsRow)atudmDataManager.Demand_Data.DemandCalcsEquations.NewRow();
							newDemandCalcRow.DemandVarID = editForm.ID;
							newDemandCalcRow.DemandVarEquationID = editForm.ID;
							atudmDataManager.Demand_Data.DemandCalcsEquations.AddDemandCalcsEquationsRow(newDemandCalcRow);
						}
					}
					else
					{
						// An ID change that succeeded has renamed the demand calc row with the equation.
						BelneLia.ATUDataManager.DemandData.DemandCalcsEquationsRow[] oldDemandCalcRows = (BelneLia.ATUDataManager.DemandData.DemandCalcsEquationsRow[])atudmDataManager.Demand_Data.DemandCalcsEquations.Select("DemandVarID = '" + editForm.ID.Replace("'", "''") + "'");
						// An ID change that succeeded renamed the demand calc row, so looking it
						// up by the current ID finds it.
						BelneLia.ATUDataManager.DemandData.DemandCalcsEquationsRow oldDemandCalcRow = oldDemandCalcRows[0];
						oldDemandCalcRow.Delete();
					}
					// This is set whenever the setting differed, even when the map check above
					// refused the change.
					changed = true;
				}

				if (changed)
				{
					bool valChanged;
					// The variable row is looked up under the current ID. When the rename
					// succeeded and no row exists yet under that ID, option 'u' adds one with the
					// new description.
					UpdateVariableDefTable('u', editForm.ID, editForm.Description, "", VariableType.VAR_EQUATION, out valChanged);
					if (oldEqnID != editForm.ID)
					{
						// After a rename, the variable under the old ID is deleted. A refused
						// rename leaves editForm.ID equal to oldEqnID, and nothing is deleted.
						UpdateVariableDefTable('d', oldEqnID, "", "", VariableType.VAR_EQUATION, out valChanged);
					}
					calcVarEquation.VariableList = m_VariableDefTable;
					calcVarEquation.PopulateSortedListBox();
					demandCalcEquation.VariableList = m_VariableDefTable;
					demandCalcEquation.PopulateSortedListBox();
					populateCalcVarGrid();
					SetEquationGridRow(editForm.ID);
					// Reloads the editor from the grid row just selected, which shows the renamed
					// equation.
					calcVarGrid_CurrentCellChanged(null, null);

					// Refill the viewer list and select the first equation
					bool firstSelected = false;
					// The items are added in table order with no sorting here. The viewer moves to
					// the first equation that is not deleted, which raises
					// comboBoxDemVars_SelectedIndexChanged.
					comboBoxDemVars.Items.Clear();
					foreach (BelneLia.ATUDataManager.DemandData.tblEquationDefinitionRow tmpRow in atudmDataManager.Demand_Data.tblEquationDefinition.Rows)
					{
						if (tmpRow.RowState != System.Data.DataRowState.Deleted)
						{
							comboBoxDemVars.Items.Add(tmpRow["EqnID"]);
							if (!firstSelected)
							{
								comboBoxDemVars.SelectedItem = tmpRow["EqnID"];
								firstSelected = true;
							}
						}
					}
				}
			}
		}
	}


}
