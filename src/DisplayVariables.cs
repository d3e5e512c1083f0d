/*
 * Shows the variables held in the data manager's Demand_Data dataset in an editable grid and
 * writes edits back to that dataset. There are three kinds: user variables, mode variables and
 * production-rate variables. populateVariableTable flattens them into one four-column DataTable
 * (varID, varDesc, varValue, varType), binds it to the grid and filters it by type from the three
 * show flags. Value edits go back through CellListSelect for modes and AfterCellUpdate for the
 * other two kinds, the Delete key removes a variable with its dependent rows, and the Add button
 * creates new ones. Each edit, and each add, sets the flag that UserVariableChanged reports to the
 * caller.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using BelneLia.ATUDataManager;
using BelneLia.ATULogger;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;

namespace BelneLia.ATUDFEEquationEditor
{
	/// <summary>
	/// Summary description for Variables.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible (false)]
	public class DisplayVariables : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button btnCancel;		
		private System.Windows.Forms.Button btnAdd;
		private string m_tableName;
		/// <summary>
		/// NumbersOnly compares typed characters with this, so it follows the current culture's
		/// decimal separator.
		/// </summary>
		private char decimalSeperator;
		private System.Windows.Forms.DataGridCell EditCell;
		/// <summary>
		/// Set through the Unit property and passed on to the AddUserVariable dialog when a
		/// variable is added.
		/// </summary>
		private string m_sUnit;
		private System.Windows.Forms.Button btnEdit;
		/// <summary>
		/// Set by adding a variable and by any grid cell edit; the caller reads it through
		/// UserVariableChanged.
		/// </summary>
		private bool m_userVarChanged = false;
		/// <summary>
		/// The flat table bound to the grid; it starts as the constructor's table and is rebuilt by
		/// populateVariableTable.
		/// </summary>
		private DataTable m_variableData = null;
		private UltraGrid ultraGridVariable;
		private DataManager atdmDataManager;
		/// <summary>
		/// These three flags decide which variable types the grid filter shows; all three set, or
		/// none set, shows every row.
		/// </summary>
		private bool m_ShowUserVar;
		private bool m_ShowMode = true;
		private bool m_ShowProduction = true;

		public DisplayVariables(DataTable dt,
			bool showMode,
			bool showProduction,
			bool showUserVar)
		{
			// Every handler below reads and writes this manager's Demand_Data dataset, so edits
			// here change that dataset directly.
			atdmDataManager = DataManager.GetDataManager();
			InitializeComponent();                 
			// Convert.ToChar(string) throws a FormatException unless the culture's separator
			// string is exactly one character.
			decimalSeperator = System.Convert.ToChar(System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator);
			
			// If this table is non-null and has no pending changes, populateVariableTable rebinds
			// it as it is rather than rebuilding it from Demand_Data.
			m_variableData = dt;
			m_ShowMode = showMode;
			m_ShowProduction = showProduction;
			m_ShowUserVar = showUserVar;
			// Help requests, such as pressing F1, open a fixed help topic.
			this.HelpRequested += new HelpEventHandler(DisplayVariables_HelpRequested);
		}


		private void DisplayVariables_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			HtmlHelp.ShowHelp(680219);
		}
		

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DisplayVariables));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnEdit = new System.Windows.Forms.Button();
            this.ultraGridVariable = new Infragistics.Win.UltraWinGrid.UltraGrid();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridVariable)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnCancel.Location = new System.Drawing.Point(376, 248);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 24);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Close";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAdd.Location = new System.Drawing.Point(290, 248);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(80, 24);
            this.btnAdd.TabIndex = 7;
            this.btnAdd.Text = "Add...";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnEdit
            // 
            this.btnEdit.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnEdit.Location = new System.Drawing.Point(18, 248);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new System.Drawing.Size(80, 24);
            this.btnEdit.TabIndex = 11;
            this.btnEdit.Text = "Edit...";
            this.btnEdit.Visible = false;
            // 
            // ultraGridVariable
            // 
            this.ultraGridVariable.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            appearance1.BackColor = System.Drawing.SystemColors.Window;
            appearance1.BorderColor = System.Drawing.SystemColors.InactiveCaption;
            this.ultraGridVariable.DisplayLayout.Appearance = appearance1;
            this.ultraGridVariable.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.ultraGridVariable.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance2.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance2.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance2.BorderColor = System.Drawing.SystemColors.Window;
            this.ultraGridVariable.DisplayLayout.GroupByBox.Appearance = appearance2;
            appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ultraGridVariable.DisplayLayout.GroupByBox.BandLabelAppearance = appearance3;
            this.ultraGridVariable.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            appearance4.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance4.BackColor2 = System.Drawing.SystemColors.Control;
            appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ultraGridVariable.DisplayLayout.GroupByBox.PromptAppearance = appearance4;
            this.ultraGridVariable.DisplayLayout.MaxColScrollRegions = 1;
            this.ultraGridVariable.DisplayLayout.MaxRowScrollRegions = 1;
            appearance5.BackColor = System.Drawing.SystemColors.Window;
            appearance5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ultraGridVariable.DisplayLayout.Override.ActiveCellAppearance = appearance5;
            appearance6.BackColor = System.Drawing.SystemColors.Highlight;
            appearance6.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.ultraGridVariable.DisplayLayout.Override.ActiveRowAppearance = appearance6;
            this.ultraGridVariable.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGridVariable.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.ultraGridVariable.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance7.BackColor = System.Drawing.SystemColors.Window;
            this.ultraGridVariable.DisplayLayout.Override.CardAreaAppearance = appearance7;
            appearance8.BorderColor = System.Drawing.Color.Silver;
            appearance8.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.ultraGridVariable.DisplayLayout.Override.CellAppearance = appearance8;
            this.ultraGridVariable.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
            this.ultraGridVariable.DisplayLayout.Override.CellPadding = 0;
            appearance9.BackColor = System.Drawing.SystemColors.Control;
            appearance9.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance9.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance9.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance9.BorderColor = System.Drawing.SystemColors.Window;
            this.ultraGridVariable.DisplayLayout.Override.GroupByRowAppearance = appearance9;
            appearance10.TextHAlignAsString = "Left";
            this.ultraGridVariable.DisplayLayout.Override.HeaderAppearance = appearance10;
            this.ultraGridVariable.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortSingle;
            this.ultraGridVariable.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            appearance11.BackColor = System.Drawing.SystemColors.Window;
            appearance11.BorderColor = System.Drawing.Color.Silver;
            this.ultraGridVariable.DisplayLayout.Override.RowAppearance = appearance11;
            this.ultraGridVariable.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.True;
            appearance12.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ultraGridVariable.DisplayLayout.Override.TemplateAddRowAppearance = appearance12;
            this.ultraGridVariable.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.ultraGridVariable.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.ultraGridVariable.Location = new System.Drawing.Point(8, 14);
            this.ultraGridVariable.Name = "ultraGridVariable";
            this.ultraGridVariable.Size = new System.Drawing.Size(464, 224);
            this.ultraGridVariable.TabIndex = 12;
            this.ultraGridVariable.Text = "ultraGrid1";
            this.ultraGridVariable.InitializeRow += new Infragistics.Win.UltraWinGrid.InitializeRowEventHandler(this.ultraGridVariable_InitializeRow);
            this.ultraGridVariable.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ultraGridVariable_InitializeLayout);
            this.ultraGridVariable.CellListSelect += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.ultraGridVariable_CellListSelect);
            this.ultraGridVariable.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ultraGridVariable_KeyDown);
            this.ultraGridVariable.AfterCellUpdate += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.ultraGridVariable_AfterCellUpdate);
            // 
            // DisplayVariables
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(480, 278);
            this.Controls.Add(this.ultraGridVariable);
            this.Controls.Add(this.btnEdit);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnCancel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DisplayVariables";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Variables";
            this.Load += new System.EventHandler(this.DisplayVariables_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridVariable)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		public string TableName
		{
			get 
			{
				return m_tableName;
			}
			set 
			{
				m_tableName = value;
			}
		}
		/// <summary>
		/// If this is true, the user variable has been changed.
		/// </summary>

		public bool UserVariableChanged
		{
			get
			{
				return m_userVarChanged;
			}
		}
		private void DisplayVariables_Load(object sender, System.EventArgs e)
		{
			// populateVariableTable already binds and filters the grid; setting DataSource again
			// here binds the same table.
			populateVariableTable();
			Initialize_Grid();
			ultraGridVariable.DataSource = m_variableData;
		}

		private void Initialize_Grid()
		{
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();			
		}

		/// <summary>
		/// Shows the add dialog until the user cancels or gives a name that passes every check,
		/// then creates the rows for the chosen type and refreshes the grid.
		/// </summary>
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			AddUserVariable f = new AddUserVariable();
			f.Editing = false;
			f.Unit = m_sUnit;
			DialogResult result;
			string ID = "";
			string Desc = "";
			string Value = "";
			VariableType varType;
			while (true)
			{
				result = f.ShowDialog();
				// Cancelling at any pass leaves the dataset unchanged.
				if (f.DialogResult != DialogResult.OK) 
				{
					return;
				}
				ID = f.VariableID;
				// Names containing '[' or ']' are refused, and the dialog is shown again.
				if(ID.IndexOf("]") >=0 ||
					ID.IndexOf("[") >=0)
				{
					result = MessageBox.Show("A variable name may not contain a '[' or ']'."
						, "Invalid Character",MessageBoxButtons.OK, 
						MessageBoxIcon.Error);
					continue;
				}
				else
				{
					Desc = f.VariableDescription;
					Value = f.VariableValue;
					varType = f.VariableType;

					// No two variables should be named the same, regardless of type.  
					// Check for this now.
					DemandData.DemandForecastingInputRow[] rInputs
						= (DemandData.DemandForecastingInputRow[])atdmDataManager.Demand_Data.DemandForecastingInput.Select("ID = '" + ID.Replace("'", "''") + "'");
					// A name must be unique across production rates, modes, user variables and
					// equations. Each Select doubles single quotes so that the name stays inside
					// the filter's string literal. Select's default row state leaves out deleted
					// rows, so a deleted variable's name can be reused.
					if(rInputs.Length >= 1)
					{
						result = MessageBox.Show(this, "A production rate variable with this name already exists."
							, "Unable to create variable...", MessageBoxButtons.OK, MessageBoxIcon.Error);
						continue;
					}
					else
					{
						DemandData.tblModesRow[] rModes 
							= (DemandData.tblModesRow[])atdmDataManager.Demand_Data.tblModes.Select("mode_ID = '" + ID.Replace("'", "''") + "'");
						if(rModes.Length >= 1)
						{
							result = MessageBox.Show(this, "A mode variable with this name already exists."
								, "Unable to create variable...", MessageBoxButtons.OK, MessageBoxIcon.Error);
							continue;
						}
						else
						{
							DemandData.tblUserVariablesRow[] rUserVariables
								= (DemandData.tblUserVariablesRow[])atdmDataManager.Demand_Data.tblUserVariables.Select("VarID = '" + ID.Replace("'", "''") + "'");
							if(rUserVariables.Length >= 1)
							{
								result = MessageBox.Show(this, "A user variable with this name already exists."
									, "Unable to create variable...", MessageBoxButtons.OK, MessageBoxIcon.Error);
								continue;
							}
							else
							{
								// The equation check is reached only after the three variable
								// tables found no clash.
								if(atdmDataManager.Demand_Data.tblEquationDefinition.Rows.Count > 0)
								{
									DataRow[] foundRows = atdmDataManager.Demand_Data.tblEquationDefinition.Select("eqnID = '" + ID.Replace("'", "''") + "'");
									if(foundRows.Length != 0)
									{
										MessageBox.Show("An equation with this name already exists.  Please select a unique identifier for the new variable.", "Unable to create variable...", MessageBoxButtons.OK, MessageBoxIcon.Error);
										continue;
									}
								}
							}
						}
					}
				}
				// Reached only when every check passed; each failed check uses continue to show
				// the dialog again.
				break;
			}
			
			// varType is assigned only on the path that reaches the break, so it is always set
			// here.
			switch(varType)
			{
				case VariableType.VAR_PRODUCTIONRATE:
					DemandData.DemandForecastingInputRow rInput = 
						(DemandData.DemandForecastingInputRow)atdmDataManager.Demand_Data.DemandForecastingInput.NewRow();
					rInput.ID = ID;
					rInput.Legend = Desc;
					rInput.TagID = ID;
					rInput.DefaultXVal = System.Convert.ToDouble(f.DefaultValue);
					atdmDataManager.Demand_Data.DemandForecastingInput.AddDemandForecastingInputRow(rInput);
					
					foreach (DemandData.PeriodRow rPeriod in atdmDataManager.Demand_Data.Period.Rows)
					{
						DemandData.XinValRow r = 
							(DemandData.XinValRow)atdmDataManager.Demand_Data.XinVal.NewRow();
						// One XinVal row is made for each period. For ID "Rate" and period number
						// 3 the row ID is "Rate.3"; period 1 takes the entered value and the other
						// periods take the default.
						r.ID = ID + "." + rPeriod.PeriodNo;
						r.DFID = ID;
						r.DemandProfileID = "D1";
						r.PeriodID = rPeriod.PeriodID;
						if(rPeriod.PeriodNo == 1)
							r.X = System.Convert.ToDouble(Value);
						else
							r.X = System.Convert.ToDouble(f.DefaultValue);
						atdmDataManager.Demand_Data.XinVal.AddXinValRow(r);
					}
					break;
				case VariableType.VAR_MODE:
					DemandData.tblModesRow rMode = 
						(DemandData.tblModesRow)atdmDataManager.Demand_Data.tblModes.NewRow();
					rMode.mode_ID = ID;
					rMode.Legend = Desc;
					rMode.Description = Desc;
					// Mode values are stored as the mode ID, a dot and the value name, for example
					// "Pump.On"; the display later strips everything up to the first dot.
					rMode.DefaultValue = ID + "." + f.DefaultValue;
					atdmDataManager.Demand_Data.tblModes.AddtblModesRow(rMode);
					int i =1;
					// The mode values are numbered from 1 in the order the dialog returns them,
					// each with an ID such as "Pump.Off".
					foreach (string str in f.ModeValues)
					{
						DemandData.tblModeValuesRow r = 
							(DemandData.tblModeValuesRow)atdmDataManager.Demand_Data.tblModeValues.NewRow();
						r.ID = ID + "." + str;
						r.mode_ID = ID;
						r.ValueString = str;
						r.OrdinalValue = i;
						atdmDataManager.Demand_Data.tblModeValues.AddtblModeValuesRow(r);
						i +=1;
					}
					foreach (DemandData.PeriodRow rPeriod in atdmDataManager.Demand_Data.Period.Rows)
					{
						DemandData.PeriodModesRow r = 
							(DemandData.PeriodModesRow)atdmDataManager.Demand_Data.PeriodModes.NewRow();
						// The ID is the period ID, a dot and the mode ID, for example
						// "Period1.Pump"; CellListSelect builds the same key to find this row.
						r.PeriodMode_ID = rPeriod.PeriodID + "." + ID;
						r.Period_ID = rPeriod.PeriodID;
						r.mode_ID = ID;
						if(rPeriod.PeriodNo ==1)
							r.ModeValueID = ID + "." + Value;
						else
							r.ModeValueID = ID + "." + f.DefaultValue;
						atdmDataManager.Demand_Data.PeriodModes.AddPeriodModesRow(r);
					}
					break;
				default:
					// Any type other than production rate or mode is stored as a user variable,
					// and its value is kept as unparsed text.
					DemandData.tblUserVariablesRow rUserVariable = 
						(DemandData.tblUserVariablesRow)atdmDataManager.Demand_Data.tblUserVariables.NewRow();
					rUserVariable.VarID = ID;
					rUserVariable.VarDesc = Desc;
					rUserVariable.VarValue = Value;
					atdmDataManager.Demand_Data.tblUserVariables.AddtblUserVariablesRow(rUserVariable);
					break;
			}
			// The flat table is rebuilt only if it has pending changes or is null.
			m_userVarChanged = true;
			populateVariableTable();
			Initialize_Grid();
		}

		/// <summary>
		/// Check the Variable Data to get the position in the table of the variable passed.
		/// </summary>
		/// <param name="varID"></param>
		/// <returns></returns>
		private int GetDataTableRowNumber(string varID)
		{
			// Scans the flat table in order and returns the zero-based index of the first row
			// whose varID equals varID, or -1 when no row matches.
			int rowNumber = -1;
			int counter = -1;
			foreach (DataRow dr in m_variableData.Rows)
			{
				counter ++;
				string var_ID = dr["varID"].ToString();
				if (var_ID.CompareTo(varID) == 0)
				{
					rowNumber = counter;
					break;
				}
			}
			return rowNumber;
		}

		/// <summary>
		/// Places the current variables into the variable table so that they may be 
		/// edited in this dialog box.
		/// </summary>
		private void populateVariableTable()
		{
			// A null table or one with pending edits is rebuilt from Demand_Data; otherwise the
			// current table is reused and only rebinding and filtering happen.
			if(m_variableData == null || m_variableData.GetChanges() != null)
			{
				m_variableData = new DataTable();
				m_variableData.Columns.Add(new DataColumn("varID", typeof(string)));
				m_variableData.Columns[0].ReadOnly = true; //ID should always be read-only
				m_variableData.Columns.Add(new DataColumn("varDesc"));
				m_variableData.Columns[1].ReadOnly = true; // Desc is read-only, as well
				m_variableData.Columns.Add(new DataColumn("varValue"));
				// Only varValue stays writable, and it holds text for all three kinds.
				m_variableData.Columns.Add(new DataColumn("varType", typeof(VariableType)));
				m_variableData.Columns[3].ReadOnly = true; // Type is read-only

				DataRow r;

				// Rows are added in this order: user variables, then modes, then production rates.
				// Deleted rows are skipped so that pending deletions vanish from the grid.
				foreach (DemandData.tblUserVariablesRow userVariableRow in atdmDataManager.Demand_Data.tblUserVariables.Rows)
				{
					if(userVariableRow.RowState != DataRowState.Deleted)
					{
						r = m_variableData.NewRow();
						r["varID"] = userVariableRow.VarID;
						r["varDesc"] = userVariableRow.VarDesc;
						r["varValue"] = userVariableRow.VarValue;
						r["varType"] = VariableType.VAR_USER;
						m_variableData.Rows.Add(r);
					}
				}

				// Display mode variables
				foreach (DemandData.tblModesRow modeRow in atdmDataManager.Demand_Data.tblModes.Rows)
				{
					if(modeRow.RowState != DataRowState.Deleted)
					{
						r = m_variableData.NewRow();
						r["varID"] = modeRow.mode_ID;
						r["varDesc"] = modeRow.Legend;
						DemandData.PeriodModesRow[] pMode 
							= (DemandData.PeriodModesRow[])atdmDataManager.Demand_Data.PeriodModes.Select("mode_ID = '" + modeRow.mode_ID.Replace("'", "''") + "' AND Period_ID = 'Period1'");
						// The shown value is taken from the PeriodModes row of the period whose ID
						// is literally "Period1", or from DefaultValue if there is no such row.
						// The text after the first dot is kept, so "Pump.On" gives "On"; a value
						// with no dot gives the whole string, because IndexOf returns -1 and the
						// start becomes 0.
						if(pMode.Length == 0)
							r["varValue"] = modeRow.DefaultValue.Substring(modeRow.DefaultValue.IndexOf(".") +1);
						else
						{
							DemandData.PeriodModesRow m = 
								pMode[0];
							r["varValue"] = m.ModeValueID.Substring(m.ModeValueID.IndexOf(".")+1);
						}
						r["varType"] = VariableType.VAR_MODE;
						m_variableData.Rows.Add(r);
					}
				}

				// Display production rates
				foreach (DemandData.DemandForecastingInputRow cRow in atdmDataManager.Demand_Data.DemandForecastingInput.Rows)
				{
					if(cRow.RowState != DataRowState.Deleted)
					{
						r = m_variableData.NewRow();
						r["varID"] = cRow.ID;
						r["varDesc"] = cRow.Legend;
						DemandData.XinValRow[] aCXRow 
							= (DemandData.XinValRow[])atdmDataManager.Demand_Data.XinVal.Select("DFID = '" + cRow.ID.Replace("'", "''") + "' AND PeriodID = 'Period1'");
						// The same rule as for modes: the "Period1" XinVal value if present,
						// otherwise DefaultXVal. The double is stored into the string column.
						if(aCXRow.Length == 0)
							r["varValue"] = cRow.DefaultXVal;
						else
						{
							DemandData.XinValRow cxRow = 
								aCXRow[0];
							r["varValue"] = cxRow.X;
						}
						r["varType"] = VariableType.VAR_PRODUCTIONRATE;
						m_variableData.Rows.Add(r);
					}
				}
			}
			ultraGridVariable.DataSource = m_variableData;
			// Filters are cleared first so that a repeated call does not pile up conditions.
			ultraGridVariable.DisplayLayout.Bands[0].ColumnFilters.ClearAllFilters();
			// Two types are combined with Or, and one type gets a single condition. When all three
			// flags are true, or all are false, no branch matches and every row stays visible.
			if (m_ShowMode && m_ShowProduction&& !m_ShowUserVar)
			{
				ultraGridVariable.DisplayLayout.Bands[0].ColumnFilters["varType"].FilterConditions.Add(FilterComparisionOperator.Equals, System.Convert.ToInt16(VariableType.VAR_MODE));
				ultraGridVariable.DisplayLayout.Bands[0].ColumnFilters["varType"].FilterConditions.Add(FilterComparisionOperator.Equals, System.Convert.ToInt16(VariableType.VAR_PRODUCTIONRATE));
				ultraGridVariable.DisplayLayout.Bands[0].ColumnFilters["varType"].LogicalOperator = FilterLogicalOperator.Or;
			}
			else if (m_ShowMode && m_ShowUserVar && !m_ShowProduction)
			{
				ultraGridVariable.DisplayLayout.Bands[0].ColumnFilters["varType"].FilterConditions.Add(FilterComparisionOperator.Equals, System.Convert.ToInt16(VariableType.VAR_MODE));
				ultraGridVariable.DisplayLayout.Bands[0].ColumnFilters["varType"].FilterConditions.Add(FilterComparisionOperator.Equals, System.Convert.ToInt16(VariableType.VAR_USER));
				ultraGridVariable.DisplayLayout.Bands[0].ColumnFilters["varType"].LogicalOperator = FilterLogicalOperator.Or;
			}
			else if (m_ShowProduction && m_ShowUserVar && !m_ShowMode)
			{
				ultraGridVariable.DisplayLayout.Bands[0].ColumnFilters["varType"].FilterConditions.Add(FilterComparisionOperator.Equals, System.Convert.ToInt16(VariableType.VAR_USER));
				ultraGridVariable.DisplayLayout.Bands[0].ColumnFilters["varType"].FilterConditions.Add(FilterComparisionOperator.Equals, System.Convert.ToInt16(VariableType.VAR_PRODUCTIONRATE));
				ultraGridVariable.DisplayLayout.Bands[0].ColumnFilters["varType"].LogicalOperator = FilterLogicalOperator.Or;
			}
			else if (m_ShowMode && !m_ShowProduction && !m_ShowUserVar)
			{
				ultraGridVariable.DisplayLayout.Bands[0].ColumnFilters["varType"].FilterConditions.Add(FilterComparisionOperator.Equals, System.Convert.ToInt16(VariableType.VAR_MODE));
			}
			else if (m_ShowProduction && !m_ShowMode && !m_ShowUserVar)
			{
				ultraGridVariable.DisplayLayout.Bands[0].ColumnFilters["varType"].FilterConditions.Add(FilterComparisionOperator.Equals, System.Convert.ToInt16(VariableType.VAR_PRODUCTIONRATE));
			}
			else if (m_ShowUserVar && !m_ShowMode && !m_ShowProduction)
			{
				ultraGridVariable.DisplayLayout.Bands[0].ColumnFilters["varType"].FilterConditions.Add(FilterComparisionOperator.Equals, System.Convert.ToInt16(VariableType.VAR_USER));
			}
		}

		private void variablesDataGrid_CurrentCellChanged(object sender, System.EventArgs e)
		{
		}

		private void textBoxValue_KeyPress(object sender,  KeyPressEventArgs e)
		{
		}

		/// <summary>
		/// Checks user input to allow only numbers and ".".
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		private bool NumbersOnly(char c, TextBox t)
		{
			// Allows digits (character codes 48 to 57), backspace (8) and one decimal separator.
			// For example, typing the separator into "3.1" returns false.
			int val = c;
			if ((val < 48 || val > 57) && (val != 8) &&
				val != decimalSeperator)
			{
				return false;
			}
			else if (val == decimalSeperator &&
				t.Text.IndexOf(decimalSeperator.ToString()) != -1)
			{
				return false;
			}
			return true;
		}

		private void textBoxValue_Leave(object sender, System.EventArgs e)
		{
			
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
			}
		}
		/// <summary>
		/// This method is used to hide the columns in Geid
		/// Also to set the header and the editing properties
		/// </summary>
		private void ultraGridVariable_InitializeLayout(object sender, InitializeLayoutEventArgs e)
		{
			// A column's caption still equals its column key at this point, so the switch can
			// match on the key names and then rename the captions.
			foreach(UltraGridColumn col in ultraGridVariable.DisplayLayout.Bands[0].Columns)
			{
				col.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
				switch (col.Header.Caption)
				{
					case ("varID"):
						col.Header.Caption = "Name";
						// Name and Description are locked and greyed; only Value can be edited in
						// the grid.
						col.CellActivation = Activation.NoEdit;
						col.CellAppearance.BackColor = Color.Silver;
						break;
					case ("varDesc"): 
						col.Header.Caption = "Description";
						col.CellActivation = Activation.NoEdit;
						col.CellAppearance.BackColor = Color.Silver;
						break;
					case ("varValue"): 
						col.Header.Caption = "Value";
						col.CellActivation = Activation.AllowEdit;
						break;
					case ("varType"): 
						// The type stays in the table for filtering and for the handlers, but it
						// is hidden from view.
						col.Hidden = true;
						break;
					default:
						break;
				}
			}

		}
		/// <summary>
		/// This method is used to set the cell editors for each row 
		/// </summary>
		private void ultraGridVariable_InitializeRow(object sender, InitializeRowEventArgs e)
		{
			// Every grid row's editor is rebuilt on each firing, not just e.Row's, so each row
			// ends up set whichever row triggered the event.
			foreach (UltraGridRow row in this.ultraGridVariable.Rows)
			{
				// The type test compares the string form of the hidden varType cell with the
				// enum's numeric value.
				if(row.Cells["varType"].Value.ToString() == System.Convert.ToInt32(VariableType.VAR_MODE).ToString())
				{
					ValueList valList = new ValueList();
					foreach (DemandData.tblModeValuesRow varModeRow in 
						(DemandData.tblModeValuesRow[])atdmDataManager.Demand_Data.tblModeValues.Select("mode_ID='" + row.Cells["varID"].Value.ToString().Replace("'", "''") + "'"))
					{
						// Each list item stores the mode value's full ID, for example "Pump.On",
						// as its data value and shows ValueString ("On").
						valList.ValueListItems.Add(varModeRow.ID, varModeRow.ValueString);
					}
					row.Cells["varValue"].ValueList = valList;
				}
				else
				{
					// Rows that are not modes get a double editor with an input mask and
					// right-aligned text.
					Infragistics.Win.UltraWinEditors.UltraNumericEditor numEditor = new Infragistics.Win.UltraWinEditors.UltraNumericEditor();
					numEditor.NumericType = Infragistics.Win.UltraWinEditors.NumericType.Double;
					numEditor.MaskInput = "{double:-9.4}";
					numEditor.PromptChar = ' ';
					row.Cells["varValue"].Appearance.TextHAlign = Infragistics.Win.HAlign.Right;
					row.Cells["varValue"].EditorControl = numEditor;
				}
			}
		}
		/// <summary>
		/// This event is fired when a cell value is changed in a Infragistics Grid control
		/// To save the changes back in the dataset
		/// </summary>
		private void ultraGridVariable_CellListSelect(object sender, CellEventArgs e)
		{
			// Retrieve the modes
			DemandData.PeriodRow[] rPeriods = 
				(DemandData.PeriodRow[])atdmDataManager.Demand_Data.Period.Select("PeriodNo = 1");
			// The period with number 1 and a matching PeriodModes row must both exist; indexing
			// [0] throws if either Select returns nothing.
			DemandData.PeriodRow pRow = rPeriods[0];
			DemandData.PeriodModesRow[] PModes = 
				(DemandData.PeriodModesRow[])atdmDataManager.Demand_Data.PeriodModes.Select("PeriodMode_ID = '" + pRow.PeriodID + "." + e.Cell.Row.Cells["varID"].Value.ToString().Replace("'", "''") + "'");
			DemandData.PeriodModesRow PMode = PModes[0];
			// The cell's display text, such as "On", is joined to the mode ID to give "Pump.On",
			// the same form the add path writes.
			PMode.ModeValueID = string.Format("{0}.{1}", PMode.mode_ID, e.Cell.Text);
			m_userVarChanged = true;
		}
		/// <summary>
		/// This event is fired on save to update the respective column values
		/// in the tables
		/// </summary>

		private void ultraGridVariable_AfterCellUpdate(object sender, CellEventArgs e)
		{
			if(e.Cell.Row.Cells["varType"].Value.ToString() == System.Convert.ToInt32(VariableType.VAR_PRODUCTIONRATE).ToString())
			{
				string varID = e.Cell.Row.Cells["varID"].Value.ToString();
				DemandData.DemandForecastingInputRow[] rRows 
					= (DemandData.DemandForecastingInputRow[])atdmDataManager.Demand_Data.DemandForecastingInput.Select("ID='" + varID.Replace("'", "''") + "'");
				if(rRows.Length != 0 && rRows[0].RowState != DataRowState.Deleted)
				{

					DemandData.XinValRow[] rXRows 
						= (DemandData.XinValRow[])atdmDataManager.Demand_Data.XinVal.Select("DFID = '" + varID.Replace("'", "''") + "' AND PeriodID = 'Period1'");
					if(rXRows.Length == 0)
					{
						rRows[0].DefaultXVal = System.Convert.ToDouble(e.Cell.Value);
					}
					else
					{
						DemandData.XinValRow rXRow 
							= rXRows[0];
						rXRow.X = System.Convert.ToDouble(e.Cell.Value);
					}
				}
			}
			if(e.Cell.Row.Cells["varType"].Value.ToString() == System.Convert.ToInt32(VariableType.VAR_USER).ToString())
			{
				string varID = e.Cell.Row.Cells["varID"].Value.ToString();
				DemandData.tblUserVariablesRow[] rUserVariableRows 
					= (DemandData.tblUserVariablesRow[])atdmDataManager.Demand_Data.tblUserVariables.Select("VarID = '" + varID.Replace("'", "''") + "'");
				// A user variable is updated only when exactly one row has that ID; its value is
				// stored as text.
				if(rUserVariableRows.Length == 1)
				{
					rUserVariableRows[0].VarValue = e.Cell.Row.Cells["varValue"].Value.ToString();
				}
			}
			// Set for any updated cell, including mode cells, whose value is written in
			// CellListSelect.
			m_userVarChanged = true;
		}
		/// <summary>
		/// This method is used to handle the Delete event for the rows in the grid
		/// </summary>
		private void ultraGridVariable_KeyDown(object sender, KeyEventArgs e)
		{
			// The grid's own row deletion is turned off in the designer settings, so the Delete
			// key is handled here.
			if(e.KeyCode == Keys.Delete)
			{
				SelectedRowsCollection selRow = ultraGridVariable.Selected.Rows;
				if(selRow == null)
				{
					return;
				}
				// Each selected row is confirmed on its own; No and Cancel both just skip that row
				// and carry on with the next one.
				foreach ( UltraGridRow row in selRow)
				{
					DialogResult result = MessageBox.Show("Are you sure you want to delete this variable?",
						"Confirm Delete",
						MessageBoxButtons.YesNoCancel,
						MessageBoxIcon.Question);
					if(result == DialogResult.Yes)
					{
						VariableType varType = (VariableType)row.Cells["varType"].Value;
						switch(varType)
						{
							// Child rows are marked deleted before the parent row. The parent
							// lookup indexes [0], so it throws if no parent row matches.
							case VariableType.VAR_PRODUCTIONRATE:
								DemandData.XinValRow[] RXinValrow 
									= (DemandData.XinValRow[])atdmDataManager.Demand_Data.XinVal.Select("DFID = '" + row.Cells["varID"].Value.ToString().Replace("'", "''") + "'");
								foreach(DemandData.XinValRow r in RXinValrow)
								{
									r.Delete();
								}
								DemandData.DemandForecastingInputRow[] RDFIRow 
									= (DemandData.DemandForecastingInputRow[])atdmDataManager.Demand_Data.DemandForecastingInput.Select("ID = '" + row.Cells["varID"].Value.ToString().Replace("'", "''") + "'");
								DemandData.DemandForecastingInputRow dRow = RDFIRow[0];
								dRow.Delete();
								break;
							// A mode removes its per-period rows and its value list rows, then the
							// mode row itself.
							case VariableType.VAR_MODE:
								DemandData.PeriodModesRow[] RPeriodModesRow 
									= (DemandData.PeriodModesRow[])atdmDataManager.Demand_Data.PeriodModes.Select("mode_ID = '" + row.Cells["varID"].Value.ToString().Replace("'", "''") + "'");
								foreach(DemandData.PeriodModesRow r in RPeriodModesRow)
								{
									r.Delete();
								}
								DemandData.tblModeValuesRow[] RModeValueRow 
									= (DemandData.tblModeValuesRow[])atdmDataManager.Demand_Data.tblModeValues.Select("mode_ID = '" + row.Cells["varID"].Value.ToString().Replace("'", "''") + "'");
								foreach(DemandData.tblModeValuesRow r in RModeValueRow)
								{
									r.Delete();
								}
								DemandData.tblModesRow[] RModes = 
									(DemandData.tblModesRow[])atdmDataManager.Demand_Data.tblModes.Select("mode_ID = '" + row.Cells["varID"].Value.ToString().Replace("'", "''") + "'");
								DemandData.tblModesRow mRow = RModes[0];
								mRow.Delete();
								break;
							default:
								DemandData.tblUserVariablesRow[] RUserVariablesRow 
									= (DemandData.tblUserVariablesRow[])atdmDataManager.Demand_Data.tblUserVariables.Select("VarID = '" + row.Cells["varID"].Value.ToString().Replace("'", "''") + "'");
								DemandData.tblUserVariablesRow aRow = RUserVariablesRow[0];
								aRow.Delete();
								break;
						}
					}
				}
				// The refresh depends on the flat table having pending changes; deleted source
				// rows are filtered out when it is rebuilt.
				populateVariableTable();
				Initialize_Grid();
			}
		}
	}
}
