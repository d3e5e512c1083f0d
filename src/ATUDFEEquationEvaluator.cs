/*
 * Loads a demand database into a typed DataSet, flattens its equations, user variables, modes and
 * forecasting inputs into one variable table, and hands that table to an evaluation control that
 * computes a demand variable's equation. Initialize must run before Evaluate, SetVariableValues or
 * the status methods, because it creates both m_evalControl and m_VariableDefTable; CanEvaluate
 * runs it on first use. Evaluate maps a demand variable ID to an equation ID through
 * DemandCalcsEquations, then to equation text through tblEquationDefinition. SetVariableValues
 * overwrites values in the shared variable table from "name=value;" text. setupAdapters adds
 * insert, delete and update commands to the adapters that PopulateDataSet creates.
 */
using System;
using BelneLia.ATUDataManager;
using BelneLia.EquationLibrary;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
namespace BelneLia.ATUDFEEquationEditor
{
	/// <summary>
	/// Summary description for EquationEvaluator.
	/// </summary>
	public class ATUDFEEquationEvaluator: IDfeEqnEvaluator
	{
        /// <summary>
        /// Exposes the dataset loaded by Initialize. Setting it swaps only m_oDemandData, so
        /// Evaluate and CanEvaluate look up equations in the new set while the variable table and
        /// evaluation control keep what the earlier Initialize built from the old one.
        /// </summary>
        public ATUDataManager.DemandData Demand_Data
        {
            get
            {
                return m_oDemandData;
            }
            set
            {
                m_oDemandData = value;
            }
        }

        /// <summary>
        /// File path of the demand database; ConnectionString(string) uses it as both the attached
        /// file and the catalog name. It must be set before the first Initialize, because
        /// PopulateDataSet builds the connection only while m_dbCon is null, so later changes to
        /// the path are not picked up.
        /// </summary>
        public string DemandDataPath = string.Empty;

		public ATUDFEEquationEvaluator()
		{
			myHelper = new DfeEquationHelperFunctions();
		}

		/// <summary>
		/// Passes straight to the evaluation control, which exists only after Initialize; before
		/// that m_evalControl is null.
		/// </summary>
		public virtual void SetInputStatus(string InputID,int Status)
		{
			m_evalControl.SetInputStatus(InputID,Status);
		}

		/// <summary>
		/// Returns the status the evaluation control holds for this ID; also needs Initialize to
		/// have run.
		/// </summary>
		public virtual int GetOutputStatus(string InputID)
		{
			return m_evalControl.GetOutputStatus(InputID);
		}

		/// <summary>
		/// Copies the status left by the control's last evaluation onto DemandVarID, except
		/// OUTPUT_ERROR_UNKNOWN; in that case the variable keeps whatever status it already had.
		/// </summary>
		public virtual void SetOutputStatus(string DemandVarID)
		{
			if (m_evalControl.OutputStatus != (int)(OutputStatus.OUTPUT_ERROR_UNKNOWN)) 
			{
			    m_evalControl.SetOutputStatus(DemandVarID,m_evalControl.OutputStatus);
			}
		}

		/// <summary>
		/// The order is required: the dataset must be loaded before populateVariableTable reads its
		/// tables, and the variable table must exist before it is given to the control and
		/// InitializeVariables runs. The connection comes from DemandDataPath. Calling this again
		/// reloads the data and replaces both the table and the control.
		/// </summary>
		public void Initialize(string demandDatabase, string dbProvider)
		{
			m_oDemandData = PopulateDataSet();
			populateVariableTable();
			
			m_evalControl = new EvaluationControlN();
			// The two field names tell the control which columns hold a variable's name and value;
			// they must match the column names created in populateVariableTable.
			m_evalControl.Variables = m_VariableDefTable;
			m_evalControl.VariableNameField = "VariableID";
			m_evalControl.VariableValueField = "Value";
			m_evalControl.InitializeVariables();
			// Lets CanEvaluate skip initializing when it has already been done.
			m_isInitialized = true;
		}
		/// <summary>
		/// Throws EvaluationException naming the ID when the demand variable is unknown, has no
		/// equation ID, or its equation ID has no definition, since each of these yields empty
		/// equation text.
		/// </summary>
		public double Evaluate(string demandVarID)
		{
			double dRetVal;
			string sToEval = GetDemandCalcEquation(demandVarID);
			if (sToEval.Length == 0)
			{
				string sMessage = "Could not find the equation " + demandVarID;
				throw new EvaluationException(sMessage);
			}
			try
			{
				dRetVal = m_evalControl.Evaluate(sToEval);
				// The status is recorded only after a successful evaluation; when the control
				// throws, the variable's previous status is left untouched.
				SetOutputStatus(demandVarID);
			}
			catch(EvaluationControlException e)
			{
				// Only the control's info text travels on; the caller gets an EvaluationException
				// built from that text, with no inner exception attached.
				string info = e.info;
				throw new EvaluationException(info);
			}
			return dRetVal;
		}

		/// <summary>
		/// Parses "label=value" pairs separated by ';'. Trace for "A = 1; B=2": '=' at 2 gives
		/// label "A ", ';' at 5 gives length 5-2-1=2 and value " 1"; nStart moves to 6. The next
		/// '=' at 8 gives label " B", no ';' gives length 10-8-1=1 and value "2". Both are trimmed
		/// to "A"/"1" and "B"/"2". The missing ';' sets nSCPos to -1, which ends the loop, as does
		/// a trailing ';' that moves nStart to the end of the string or text with no further '='.
		/// </summary>
		public void SetVariableValues(string varValString)
		{
			int nStart = 0;
			int nEqual = 0;
			int nSCPos = 0;
			// Empty input changes nothing.
			if (varValString.Length == 0)
				return;
			while ((nStart < varValString.Length) && ((nEqual > -1) && (nSCPos > -1)))
			{
				nEqual = varValString.IndexOf("=",nStart);
				if (nEqual != -1) 
				{
					string sLabel = varValString.Substring(nStart, (nEqual-nStart));
					nSCPos = varValString.IndexOf(";",nEqual);
					int nLength;
					if (nSCPos == -1)
					{
						nLength = varValString.Length - nEqual -1;
					} 
					else 
					{
						nLength = nSCPos - nEqual -1;
					}
					string sValue = varValString.Substring(nEqual+1,nLength);
					sLabel = sLabel.Trim();
					sValue = sValue.Trim();
                    DataRow row;
					// Single quotes are doubled so a label containing an apostrophe stays inside
					// the filter's string literal. A label that matches no variable is ignored,
					// and when an ID occurs more than once only one row is updated.
					DataRow[] rows = m_VariableDefTable.Select("VariableID = '" + sLabel.Replace("'", "''") + "'");
					row = rows.Length > 0 ? rows[0] : null;
					if (row != null)
					{
						// The value is stored as text; Value is the only column not made read-only
						// in populateVariableTable.
						row["Value"] = sValue;
					}
					// When no ';' follows, nSCPos is -1, so nStart becomes 0, but the loop
					// condition on nSCPos stops it before another pass.
					nStart = nSCPos + 1;
				}
			}
		}

		/// <summary>
		/// Returns true only when each DemandCalcsEquations row's trimmed equation ID matches
		/// exactly one definition; none or duplicates give false. An empty DemandCalcsEquations
		/// table gives true. A first call initializes, so a database failure surfaces here as an
		/// exception, not as false.
		/// </summary>
		public bool CanEvaluate()
		{
			if (m_isInitialized == false)
				Initialize("","");
            
			foreach(DemandData.DemandCalcsEquationsRow row in m_oDemandData.DemandCalcsEquations.Rows)
			{
				string demandVarID = row.DemandVarID;
				string deqnID = row.DemandVarEquationID.Trim();
				DemandData.tblEquationDefinitionRow[] rows = (DemandData.tblEquationDefinitionRow [])(m_oDemandData.tblEquationDefinition.Select("eqnID = '" + deqnID.Replace("'", "''") + "'"));
				if (rows.Length != 1)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Linear scan that returns the first match, or an empty string when no row matches. Stored
		/// IDs are trimmed before the comparison but the argument is not, so the argument must
		/// already be free of padding. CompareTo is culture-sensitive, and a result of zero counts
		/// as equal.
		/// </summary>
		private string GetDemandCalcEquationID(string demandVarID)
		{
			string strDemandEqn = string.Empty;
			foreach(DemandData.DemandCalcsEquationsRow row in m_oDemandData.DemandCalcsEquations.Rows)
			{
				string sdemandVarID = row.DemandVarID.Trim();
				if (sdemandVarID.CompareTo(demandVarID) == 0)
				{
					strDemandEqn = row.DemandVarEquationID.Trim();
					break;
				}
			}
			return strDemandEqn;
		}

		/// <summary>
		/// The equation ID coming from the first step is trimmed, while the stored EqnID is
		/// compared as it is, so the two must match exactly. When there is no ID or no matching
		/// definition, the method returns an empty string, which Evaluate turns into an exception.
		/// </summary>
		private string GetDemandCalcEquation(string demandVarID)
		{
			string theEqnString = string.Empty;
			string eqnID = GetDemandCalcEquationID(demandVarID);
			if (eqnID.Length > 0)
			{
				foreach(DemandData.tblEquationDefinitionRow row in m_oDemandData.tblEquationDefinition.Rows)
				{
					string seqnID = row.EqnID;
					if (seqnID.CompareTo(eqnID) == 0)
					{
						theEqnString = row.EqnString;
						break;
					}
				}
			}
			return theEqnString;
		}

		/// <summary>
		/// Adds insert, delete and update commands to each adapter except the Period one, with
		/// parameters added in the order of the placeholders in the command text and bound to
		/// columns through SourceColumn. The adapters are created in PopulateDataSet, so this must
		/// run after it; all commands share m_dbCon.
		/// </summary>
		private void setupAdapters()
		{
			// Configure insert command.
			this.oDemCalcsEqnAdpt.	InsertCommand = new SqlCommand("INSERT INTO DemandCalcsEquations (DemandVarID, " +
				"DemandVarEquationID) VALUES(?,?)", this.m_dbCon);
			SqlParameter parm;
			parm = this.oDemCalcsEqnAdpt.InsertCommand.Parameters.Add(
				"@DemandVarID",SqlDbType.VarChar);
			parm.SourceColumn = "DemandVarID";
			
			parm = this.oDemCalcsEqnAdpt.InsertCommand.Parameters.Add(
				"@DemandVarEquationID",SqlDbType.VarChar);
			parm.SourceColumn = "DemandVarEquationID";
			
			// Configure delete command.
			this.oDemCalcsEqnAdpt.DeleteCommand = new SqlCommand("DELETE * FROM DemandCalcsEquations " +
				"WHERE DemandVarID = ?", this.m_dbCon);
			parm = this.oDemCalcsEqnAdpt.DeleteCommand.
				Parameters.Add("@DemandVarID",SqlDbType.VarChar); 
			// Reading the key from the Original row version makes the delete target the row as it
			// was loaded, even if the key was edited in memory before deletion.
			parm.SourceVersion = DataRowVersion.Original;
			parm.SourceColumn = "DemandVarID"; 

			// Configure update command.
			this.oDemCalcsEqnAdpt.UpdateCommand = new SqlCommand("UPDATE DemandCalcsEquations SET " +
				"DemandVarID = ?, " +
				"DemandVarEquationID = ?" +
				" WHERE DemandVarID = ?", this.m_dbCon);		
			parm = this.oDemCalcsEqnAdpt.UpdateCommand.Parameters.Add(
				"@DemandVarID",SqlDbType.VarChar); 
			parm.SourceColumn = "DemandVarID";
			
			parm = this.oDemCalcsEqnAdpt.UpdateCommand.Parameters.Add(
				"@DemandVarEquationID",SqlDbType.VarChar);
			parm.SourceColumn = "DemandVarEquationID";
	
			parm = this.oDemCalcsEqnAdpt.UpdateCommand.Parameters.Add(
				"@DemandVarIDOrig",SqlDbType.VarChar);
			// New values come from each row's current version and the WHERE key from its original
			// version, so a row whose DemandVarID was changed is still located in the database.
			parm.SourceVersion = DataRowVersion.Original;
			parm.SourceColumn = "DemandVarID";

			//tblEquationDefinition
			// Configure insert command.
			this.otblEqnDefAdpt. InsertCommand = new SqlCommand("INSERT INTO tblEquationDefinition (EqnID, " +
				"EqnDescription, eqnString) VALUES(?,?,?)", this.m_dbCon);
			parm = this.otblEqnDefAdpt.InsertCommand.Parameters.Add(
				"@EqnID",SqlDbType.VarChar); 
			parm.SourceColumn = "EqnID";
			
			parm = this.otblEqnDefAdpt.InsertCommand.Parameters.Add(
				"@EqnDescription",SqlDbType.VarChar);
			parm.SourceColumn = "EqnDescription";
			
			parm = this.otblEqnDefAdpt.InsertCommand.Parameters.Add(
				"@eqnString",SqlDbType.VarChar);
			parm.SourceColumn = "eqnString";
			
			// Configure delete command.
			this.otblEqnDefAdpt.DeleteCommand = new SqlCommand("DELETE * FROM tblEquationDefinition " +
				"WHERE eqnID = ?", this.m_dbCon);
			parm = this.otblEqnDefAdpt.DeleteCommand.
				Parameters.Add("@eqnID",SqlDbType.VarChar);
			parm.SourceVersion = DataRowVersion.Original;
			// Same Original-version rule: the delete matches the equation's ID as it was read.
			parm.SourceColumn = "eqnID";

			// Configure update command.
			this.otblEqnDefAdpt.UpdateCommand = new SqlCommand("UPDATE tblEquationDefinition SET " +
				"EqnID = ?, " +
				"EqnDescription = ?, " +
				"eqnString = ?  WHERE EqnID = ?", this.m_dbCon);

			
			parm = this.otblEqnDefAdpt.UpdateCommand.Parameters.Add(
				"@EqnID",SqlDbType.VarChar); 
			parm.SourceColumn = "EqnID";
			
			parm = this.otblEqnDefAdpt.UpdateCommand.Parameters.Add(
				"@EqnDescription",SqlDbType.VarChar);
			parm.SourceColumn = "EqnDescription";
			
			parm = this.otblEqnDefAdpt.UpdateCommand.Parameters.Add(
				"@eqnString",SqlDbType.VarChar);
			parm.SourceColumn = "eqnString";

			parm = this.otblEqnDefAdpt.UpdateCommand.Parameters.Add(
				"@EqnIDOrig",SqlDbType.VarChar);
			parm.SourceVersion = DataRowVersion.Original;
			// The trailing parameter carries the equation's ID as it was loaded, so renaming an
			// equation updates its existing record.
			parm.SourceColumn = "EqnID";
			
			// tblUserVariables
			
			// Configure insert command.
			this.otblUserVarAdpt.InsertCommand = new SqlCommand("INSERT INTO tblUserVariables(VarID, " +
				"VarDesc, VarValue) VALUES(?,?,?)", this.m_dbCon);
			parm = this.otblUserVarAdpt.InsertCommand.Parameters.Add(
				"@VarID",SqlDbType.VarChar); 
			parm.SourceColumn = "VarID";
			
			parm = this.otblUserVarAdpt.InsertCommand.Parameters.Add(
				"@VarDesc",SqlDbType.VarChar);
			parm.SourceColumn = "VarDesc";
			
			parm = this.otblUserVarAdpt.InsertCommand.Parameters.Add(
				"@VarValue",SqlDbType.Float);
			parm.SourceColumn = "VarValue";
			
			// Configure delete command.
			this.otblUserVarAdpt.DeleteCommand = new SqlCommand("DELETE * FROM tblUserVariables " +
				"WHERE VarID = ?", this.m_dbCon);
			parm = this.otblUserVarAdpt.DeleteCommand.
				Parameters.Add("@VarID",SqlDbType.VarChar);
			parm.SourceVersion = DataRowVersion.Original;
			parm.SourceColumn = "VarID";

			// Configure update command.
			this.otblUserVarAdpt.UpdateCommand = new SqlCommand("UPDATE tblUserVariables SET " +
				"VarID = ?, " +
				"VarDesc = ?, " +
				"VarValue = ?  " +
				"WHERE VarID = ?", this.m_dbCon);
			
			parm = this.otblUserVarAdpt.UpdateCommand.Parameters.Add(
				"@VarID",SqlDbType.VarChar); 
			parm.SourceColumn = "VarID";
			
			parm = this.otblUserVarAdpt.UpdateCommand.Parameters.Add(
				"@VarDesc",SqlDbType.VarChar);
			parm.SourceColumn = "VarDesc";
			
			parm = this.otblUserVarAdpt.UpdateCommand.Parameters.Add(
				"@VarValue",SqlDbType.VarChar);
			parm.SourceColumn = "VarValue";

			parm = this.otblUserVarAdpt.UpdateCommand.Parameters.Add(
				"@VarIDOrig",SqlDbType.VarChar);
			parm.SourceVersion = DataRowVersion.Original;
			// Original key again, so edited variable IDs still find their stored row.
			parm.SourceColumn = "VarID";


			// DemandForecastInput
			
			// Configure insert command.
			this.oDemForeInputAdpt.InsertCommand = new SqlCommand("INSERT INTO DemandForecastingInput(ID, " +
				"Legend, TagID, DefaultXVal) VALUES(?,?,?,?)", this.m_dbCon);
			parm = this.oDemForeInputAdpt.InsertCommand.Parameters.Add(
				"@ID",SqlDbType.VarChar); 
			parm.SourceColumn = "ID";
			
			parm = this.oDemForeInputAdpt.InsertCommand.Parameters.Add(
				"@Legend",SqlDbType.VarChar);
			parm.SourceColumn = "Legend";
			
			parm = this.oDemForeInputAdpt.InsertCommand.Parameters.Add(
				"@TagID",SqlDbType.VarChar);
			parm.SourceColumn = "TagID";

			parm = this.oDemForeInputAdpt.InsertCommand.Parameters.Add(
				"@DefaultXVal",SqlDbType.Float);
			parm.SourceColumn = "DefaultXVal";

			// Configure delete command.
			this.oDemForeInputAdpt.DeleteCommand = new SqlCommand("DELETE * FROM DemandForecastingInput " +
				"WHERE ID = ?", this.m_dbCon);
			parm = this.oDemForeInputAdpt.DeleteCommand.
				Parameters.Add("@ID",SqlDbType.VarChar);
			parm.SourceVersion = DataRowVersion.Original;
			parm.SourceColumn = "ID";

			// Configure update command.
			this.oDemForeInputAdpt.UpdateCommand = new SqlCommand("UPDATE DemandForecastingInput SET " +
				"ID = ?, " +
				"Legend = ?, " +
				"TagID = ?, " +
				"DefaultXVal = ?  " +
				"WHERE ID = ?", this.m_dbCon);
			
			parm = this.oDemForeInputAdpt.UpdateCommand.Parameters.Add(
				"@ID",SqlDbType.VarChar); 
			parm.SourceColumn = "ID";
			
			parm = this.oDemForeInputAdpt.UpdateCommand.Parameters.Add(
				"@Legend",SqlDbType.VarChar);
			parm.SourceColumn = "Legend";
			
			parm = this.oDemForeInputAdpt.UpdateCommand.Parameters.Add(
				"@TagID",SqlDbType.VarChar);
			parm.SourceColumn = "TagID";

			
			parm = this.oDemForeInputAdpt.UpdateCommand.Parameters.Add(
				"@DefaultXVal",SqlDbType.Float);
			parm.SourceColumn = "DefaultXVal";

			parm = this.oDemForeInputAdpt.UpdateCommand.Parameters.Add(
				"@IDOrig",SqlDbType.VarChar);
			parm.SourceVersion = DataRowVersion.Original;
			// The WHERE key uses the ID as loaded, letting the update change ID itself.
			parm.SourceColumn = "ID";


			// XInVal
			
			// Configure insert command.
			this.oXInValAdpt.InsertCommand = new SqlCommand("INSERT INTO XInVal(ID, " +
				"DFID, DemandProfileID, PeriodID, X) VALUES(?,?,?,?,?)", this.m_dbCon);
			parm = this.oXInValAdpt.InsertCommand.Parameters.Add(
				"@ID",SqlDbType.VarChar); 
			parm.SourceColumn = "ID";

			parm = this.oXInValAdpt.InsertCommand.Parameters.Add(
				"@DFID",SqlDbType.VarChar); 
			parm.SourceColumn = "DFID";
			
			parm = this.oXInValAdpt.InsertCommand.Parameters.Add(
				"@DemandProfileID",SqlDbType.VarChar);
			parm.SourceColumn = "DemandProfileID";
			
			parm = this.oXInValAdpt.InsertCommand.Parameters.Add(
				"@PeriodID",SqlDbType.VarChar);
			parm.SourceColumn = "PeriodID";

			parm = this.oXInValAdpt.InsertCommand.Parameters.Add(
				"@X",SqlDbType.Float);
			parm.SourceColumn = "X";

			// Configure delete command.
			this.oXInValAdpt.DeleteCommand = new SqlCommand("DELETE * FROM XInVal " +
				"WHERE ID = ?", this.m_dbCon);
			parm = this.oXInValAdpt.DeleteCommand.
				Parameters.Add("@ID",SqlDbType.VarChar);
			parm.SourceVersion = DataRowVersion.Original;
			parm.SourceColumn = "ID";

			// Configure update command.
			this.oXInValAdpt.UpdateCommand = new SqlCommand("UPDATE XInVal SET " +
				"ID = ?, " +
				"DFID = ?, " +
				"DemandProfileID = ?, " +
				"PeriodID = ?, " +
				"X = ?  " +
				"WHERE ID = ?", this.m_dbCon);
			
			parm = this.oXInValAdpt.UpdateCommand.Parameters.Add(
				"@ID",SqlDbType.VarChar); 
			parm.SourceColumn = "ID";
			
			parm = this.oXInValAdpt.UpdateCommand.Parameters.Add(
				"@DFID",SqlDbType.VarChar);
			parm.SourceColumn = "DFID";
			
			parm = this.oXInValAdpt.UpdateCommand.Parameters.Add(
				"@DemandProfileID",SqlDbType.VarChar);
			parm.SourceColumn = "DemandProfileID";

			parm = this.oXInValAdpt.UpdateCommand.Parameters.Add(
				"@PeriodID",SqlDbType.VarChar);
			parm.SourceColumn = "PeriodID";

			parm = this.oXInValAdpt.UpdateCommand.Parameters.Add(
				"@X",SqlDbType.Float);
			parm.SourceColumn = "X";

			parm = this.oXInValAdpt.UpdateCommand.Parameters.Add(
				"@IDOrig",SqlDbType.VarChar);
			parm.SourceVersion = DataRowVersion.Original;
			// As for the other tables, the last parameter holds the original ID so the row is
			// found even after its ID is edited.
			parm.SourceColumn = "ID";

			//tblModes
			
			// Configure insert command.
			this.otblModesAdpt. InsertCommand = new SqlCommand("INSERT INTO tblModes(mode_ID, " +
				"Legend, Description, DefaultValue) VALUES(?,?,?,?)", this.m_dbCon);
			parm = this.otblModesAdpt.InsertCommand.Parameters.Add(
				"@mode_ID",SqlDbType.VarChar); 
			parm.SourceColumn = "mode_ID";
			
			parm = this.otblModesAdpt.InsertCommand.Parameters.Add(
				"@Legend",SqlDbType.VarChar);
			parm.SourceColumn = "Legend";
			
			parm = this.otblModesAdpt.InsertCommand.Parameters.Add(
				"@Description",SqlDbType.VarChar);
			parm.SourceColumn = "Description";

			parm = this.otblModesAdpt.InsertCommand.Parameters.Add(
				"@DefaultValue",SqlDbType.VarChar);
			parm.SourceColumn = "DefaultValue";
			
			// Configure delete command.
			this.otblModesAdpt.DeleteCommand = new SqlCommand("DELETE * FROM tblModes " +
				"WHERE mode_ID = ?", this.m_dbCon);
			parm = this.otblModesAdpt.DeleteCommand.
				Parameters.Add("@mode_ID",SqlDbType.VarChar);
			parm.SourceVersion = DataRowVersion.Original;
			parm.SourceColumn = "mode_ID";

			// Configure update command.
			this.otblModesAdpt.UpdateCommand = new SqlCommand("UPDATE tblModes SET " +
				"mode_ID = ?, " +
				"Legend = ?, " +
				"Description = ?, " +
				"DefaultValue = ?  WHERE mode_ID = ?", this.m_dbCon);
			
			parm = this.otblModesAdpt.UpdateCommand.Parameters.Add(
				"@mode_ID",SqlDbType.VarChar); 
			parm.SourceColumn = "mode_ID";
			
			parm = this.otblModesAdpt.UpdateCommand.Parameters.Add(
				"@Legend",SqlDbType.VarChar);
			parm.SourceColumn = "Legend";
			
			parm = this.otblModesAdpt.UpdateCommand.Parameters.Add(
				"@Description",SqlDbType.VarChar);
			parm.SourceColumn = "Description";

			parm = this.otblModesAdpt.UpdateCommand.Parameters.Add(
				"@DefaultVal",SqlDbType.VarChar);
			parm.SourceColumn = "DefaultVal";

			parm = this.otblModesAdpt.UpdateCommand.Parameters.Add(
				"@mode_IDOrig",SqlDbType.VarChar);
			parm.SourceVersion = DataRowVersion.Original;
			// Update locates the mode by its mode_ID as it was loaded.
			parm.SourceColumn = "mode_ID";

			//tblModeValues
			
			// Configure insert command.
			this.otblModeValsAdpt.InsertCommand = new SqlCommand("INSERT INTO tblModeValues (ID, " +
				"mode_ID, ValueString, OrdinalValue) VALUES(?,?,?,?)", this.m_dbCon);
			parm = this.otblModeValsAdpt.InsertCommand.Parameters.Add(
				"@ID",SqlDbType.VarChar); 
			parm.SourceColumn = "ID";
			
			parm = this.otblModeValsAdpt.InsertCommand.Parameters.Add(
				"@mode_ID",SqlDbType.VarChar);
			parm.SourceColumn = "mode_ID";
			
			parm = this.otblModeValsAdpt.InsertCommand.Parameters.Add(
				"@ValueString",SqlDbType.Float);
			parm.SourceColumn = "ValueString";

			parm = this.otblModeValsAdpt.InsertCommand.Parameters.Add(
				"@OrdinalValue",SqlDbType.Float);
			parm.SourceColumn = "OrdinalValue";
			
			// Configure delete command.
			this.otblModeValsAdpt.DeleteCommand = new SqlCommand("DELETE * FROM tblModeValues " +
				"WHERE ID = ?", this.m_dbCon);
			parm = this.otblModeValsAdpt.DeleteCommand.
				Parameters.Add("@ID",SqlDbType.VarChar);
			parm.SourceVersion = DataRowVersion.Original;
			parm.SourceColumn = "ID";

			// Configure update command.
			this.otblModeValsAdpt.UpdateCommand = new SqlCommand("UPDATE tblModeValues SET " +
				"ID = ?, " +
				"mode_ID = ?, " +
				"ValueString = ?, " +
				"OrdinalValue = ?  " +
				"WHERE ID = ?", this.m_dbCon);
			
			parm = this.otblModeValsAdpt.UpdateCommand.Parameters.Add(
				"@ID",SqlDbType.VarChar); 
			parm.SourceColumn = "ID";
			
			parm = this.otblModeValsAdpt.UpdateCommand.Parameters.Add(
				"@mode_ID",SqlDbType.VarChar);
			parm.SourceColumn = "mode_ID";
			
			parm = this.otblModeValsAdpt.UpdateCommand.Parameters.Add(
				"@ValueString",SqlDbType.VarChar);
			parm.SourceColumn = "ValueString";

			
			parm = this.otblModeValsAdpt.UpdateCommand.Parameters.Add(
				"@OrdinalValue",SqlDbType.VarChar);
			parm.SourceColumn = "OrdinalValue";

			parm = this.otblModeValsAdpt.UpdateCommand.Parameters.Add(
				"@IDOrig",SqlDbType.VarChar);
			parm.SourceVersion = DataRowVersion.Original;
			// Original ID lets the update rename a mode value's ID.
			parm.SourceColumn = "ID";


			// PeriodModes
			
			// Configure insert command.
			this.oPeriodModesAdpt.InsertCommand = new SqlCommand("INSERT INTO PeriodModes (PeriodMode_ID, " +
				"Period_ID, mode_ID, ModeValueID) VALUES(?,?,?,?)", this.m_dbCon);
			parm = this.oPeriodModesAdpt.InsertCommand.Parameters.Add(
				"@PeriodMode_ID",SqlDbType.VarChar); 
			parm.SourceColumn = "PeriodMode_ID";
			
			parm = this.oPeriodModesAdpt.InsertCommand.Parameters.Add(
				"@Period_ID",SqlDbType.VarChar);
			parm.SourceColumn = "Period_ID";
			
			parm = this.oPeriodModesAdpt.InsertCommand.Parameters.Add(
				"@mode_ID",SqlDbType.VarChar);
			parm.SourceColumn = "mode_ID";
			
			parm = this.oPeriodModesAdpt.InsertCommand.Parameters.Add(
				"@ModeValueID",SqlDbType.VarChar);
			parm.SourceColumn = "ModeValueID";

			// Configure delete command.
			this.oPeriodModesAdpt.DeleteCommand = new SqlCommand("DELETE * FROM PeriodModes " +
				"WHERE PeriodMode_ID = ?", this.m_dbCon);
			parm = this.oPeriodModesAdpt.DeleteCommand.
				Parameters.Add("@ID",SqlDbType.VarChar);
			parm.SourceVersion = DataRowVersion.Original;
			parm.SourceColumn = "PeriodMode_ID";

			// Configure update command.
			this.oPeriodModesAdpt.UpdateCommand = new SqlCommand("UPDATE PeriodModes SET " +
				"PeriodMode_ID = ?, " +
				"Period_ID = ?, " +
				"mode_ID = ?, " +
				"ModeValueID = ?  " +
				"WHERE PeriodMode_ID = ?", this.m_dbCon);
			
			parm = this.oPeriodModesAdpt.UpdateCommand.Parameters.Add(
				"@PeriodMode_ID",SqlDbType.VarChar); 
			parm.SourceColumn = "PeriodMode_ID";
			
			parm = this.oPeriodModesAdpt.UpdateCommand.Parameters.Add(
				"@Period_ID",SqlDbType.VarChar);
			parm.SourceColumn = "Period_ID";
			
			parm = this.oPeriodModesAdpt.UpdateCommand.Parameters.Add(
				"@mode_ID",SqlDbType.VarChar);
			parm.SourceColumn = "mode_ID";

			
			parm = this.oPeriodModesAdpt.UpdateCommand.Parameters.Add(
				"@ModeValueID",SqlDbType.VarChar);
			parm.SourceColumn = "ModeValueID";

			parm = this.oPeriodModesAdpt.UpdateCommand.Parameters.Add(
				"@PeriodMode_IDOrig",SqlDbType.VarChar);
			parm.SourceVersion = DataRowVersion.Original;
			// The original PeriodMode_ID selects the row, so edits to the key are written over the
			// stored row.
			parm.SourceColumn = "PeriodMode_ID";
		}

		/// <summary>
		/// Created on the first PopulateDataSet and shared by every adapter and command; later
		/// Initialize calls reuse it rather than building a new one.
		/// </summary>
		SqlConnection m_dbCon = null;


		/// <summary>
		/// Builds a new DemandData on each call and fills nine tables, one SELECT * adapter per
		/// table, storing the adapters in fields and replacing any earlier ones.
		/// </summary>
		DemandData PopulateDataSet()
		{
			DemandData demandData = new DemandData();
			//Connect
			if (m_dbCon == null)
                m_dbCon = new SqlConnection(this.ConnectionString(this.DemandDataPath));

			oDemCalcsEqnAdpt = new SqlDataAdapter("SELECT * FROM DemandCalcsEquations", this.m_dbCon);
			otblEqnDefAdpt = new SqlDataAdapter("SELECT * FROM tblEquationDefinition", this.m_dbCon);
			otblUserVarAdpt = new SqlDataAdapter("SELECT * FROM tblUserVariables", this.m_dbCon);
			otblModesAdpt = new SqlDataAdapter("SELECT * FROM tblModes", this.m_dbCon);
			otblModeValsAdpt = new SqlDataAdapter("SELECT * FROM tblModeValues", this.m_dbCon);
			oPeriodModesAdpt = new SqlDataAdapter("SELECT * FROM PeriodModes", this.m_dbCon);
			oDemForeInputAdpt = new SqlDataAdapter("SELECT * FROM DemandForecastingInput", this.m_dbCon);
			oXInValAdpt = new SqlDataAdapter("SELECT * FROM XInVal", this.m_dbCon);
            oPeriodAdpt = new SqlDataAdapter("SELECT * FROM Period", this.m_dbCon);

			// DataAdapter.Fill opens a closed connection and closes it again afterwards, so no
			// explicit Open or Close is needed here.
			try
			{
				oDemCalcsEqnAdpt.Fill(demandData,"DemandCalcsEquations");
				otblEqnDefAdpt.Fill(demandData,"tblEquationDefinition");
				otblUserVarAdpt.Fill(demandData,"tblUserVariables");
				otblModesAdpt.Fill(demandData,"tblModes");
				otblModeValsAdpt.Fill(demandData,"tblModeValues");
				oPeriodModesAdpt.Fill(demandData,"PeriodModes");
				oDemForeInputAdpt.Fill(demandData,"DemandForecastingInput");
				oXInValAdpt.Fill(demandData,"XInVal");
                oPeriodAdpt.Fill(demandData, "Period");

			}
			catch (Exception oEx)
			{
                // A failed fill ends the load and reaches the caller; tables already filled are
                // discarded with the local DataSet.
                throw oEx;
			}

			return demandData;
		}

        /// <summary>
        /// Targets a LocalDB instance whose fixed name has the executing assembly's major version
        /// appended, so version 5.2 gives a name ending in "5". The file at path is attached and
        /// the same path serves as the catalog name. Integrated security is used, and
        /// MultipleActiveResultSets allows several open readers on the one connection.
        /// </summary>
        private string ConnectionString(string path)
        {
            Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            var dataSource = @"(localdb)\AUPInstance" + v.Major.ToString();

            var sb = new SqlConnectionStringBuilder()
            {
                DataSource = dataSource,
                AttachDBFilename = path,
                InitialCatalog = path,
                IntegratedSecurity = true,
                MultipleActiveResultSets = true
            };

            return sb.ConnectionString;


        }

        /// <summary>
        /// Reads the data and provider values from the user's registry key, falling back to the
        /// local-machine key when the user key is missing or either value is empty. Throws if
        /// either value is still missing. The provider value becomes the data source, and the data
        /// value's file name without extension becomes the catalog, so "Demand.mdf" gives "Demand".
        /// </summary>
        private string ConnectionString(string sProductVersion, string ProviderValue, string DataValue)
		{
            // Fill string from registry
            string sConnection_string_DataValue = "";
            string sConnection_string_ProviderValue = "";
            string regKey = ATUTILTYKEY + "38.0" + ATDBKEY;
            {
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regKey))
                {
                    if (key == null)
                    {
                        // Try local machine if current user fails
                        using (Microsoft.Win32.RegistryKey key2 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regKey))
                        {
                            if (key2 != null)
                            {
                                // GetValue returns null for a missing value name, which the later
                                // check treats the same as empty.
                                sConnection_string_DataValue = (string)key2.GetValue(DataValue);
                                sConnection_string_ProviderValue = (string)key2.GetValue(ProviderValue);
                            }
                        }
                    }
                    else
                    {
                       // Current user registry key was found
                        sConnection_string_DataValue = (string)key.GetValue(DataValue);
                        sConnection_string_ProviderValue = (string)key.GetValue(ProviderValue);
                        // The local machine is tried only when either user value is absent or
                        // empty; in that case both values are re-read together, so they always
                        // come from the same key.
                        if (sConnection_string_DataValue == null || sConnection_string_DataValue.Length == 0
                            || sConnection_string_ProviderValue == null || sConnection_string_ProviderValue.Length == 0)
                        {
                            // Current User registry key but no values so try local machine
                            using (Microsoft.Win32.RegistryKey key2 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regKey))
                            {
                                if (key2 != null)
                                {
                                    sConnection_string_DataValue = (string)key2.GetValue(DataValue);
                                    sConnection_string_ProviderValue = (string)key2.GetValue(ProviderValue);
                                }
                            }

                        }
                    }
                }
            }
            // The same check covers all three outcomes: no key at all, a key missing a value, and
            // values that are still empty after the fallback.
            if (sConnection_string_DataValue == null || sConnection_string_DataValue.Length == 0
                || sConnection_string_ProviderValue == null || sConnection_string_ProviderValue.Length == 0)
            {
                // The message names the requested value, not the registry path.
                throw new System.Exception("Missing registry key - unable to connect to " + DataValue + ".");
            }

            SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder();
            sqlConnectionStringBuilder["Data Source"] = sConnection_string_ProviderValue;
            sqlConnectionStringBuilder["Initial Catalog"] = System.IO.Path.GetFileNameWithoutExtension(sConnection_string_DataValue);
            sqlConnectionStringBuilder["Integrated Security"] = "SSPI";
            return sqlConnectionStringBuilder.ToString();
        }

		/// <summary>
		/// Rebuilds the variable table that the evaluation control reads, adding rows from four
		/// sources in order: equations, user variables, modes and forecasting inputs, skipping rows
		/// marked Deleted. Read-only columns can still be set on each detached new row, but once
		/// the row is added only Value can be changed. IDs are not checked for uniqueness across
		/// sources, so an equation and a mode sharing an ID give two rows.
		/// </summary>
		void populateVariableTable()
		{
			m_VariableDefTable = new DataTable();
			m_VariableDefTable.Columns.Add("VariableID",typeof(System.String));
			m_VariableDefTable.Columns[0].ReadOnly = true;
			m_VariableDefTable.Columns.Add("Description",typeof(System.String));
			m_VariableDefTable.Columns[1].ReadOnly = true;
			m_VariableDefTable.Columns.Add("Value",typeof(System.String));
			m_VariableDefTable.Columns.Add("VariableType",typeof(VariableType));
			m_VariableDefTable.Columns[3].ReadOnly = true;

			
			foreach(DemandData.tblEquationDefinitionRow row in m_oDemandData.tblEquationDefinition)
			{
				if (row.RowState != DataRowState.Deleted)
				{
					DataRow ndr = m_VariableDefTable.NewRow();
					ndr[0] = row.EqnID;
					ndr[1] = row.EqnDescription;
					// For an equation, the value column holds the equation text itself; the row is
					// typed VAR_EQUATION.
					ndr[2] = row.EqnString;
					ndr[3] = VariableType.VAR_EQUATION;
					m_VariableDefTable.Rows.Add(ndr);
				}
			}
			
			foreach(DemandData.tblUserVariablesRow urow in m_oDemandData.tblUserVariables)
			{
				if (urow.RowState != DataRowState.Deleted)
				{
					DataRow ndr = m_VariableDefTable.NewRow();
					ndr[0] = urow.VarID;
					ndr[1] = urow.VarDesc;
					ndr[2] = urow.VarValue;
					ndr[3] = VariableType.VAR_USER;
					m_VariableDefTable.Rows.Add(ndr);
				}
			}
			
			foreach(DemandData.tblModesRow modeRow in m_oDemandData.tblModes)
			{
				if (modeRow.RowState != DataRowState.Deleted)
				{
					DataRow ndr = m_VariableDefTable.NewRow();
					ndr[0] = modeRow.mode_ID;
					ndr[1] = modeRow.Legend;
                    // Get the first period to determine the default mode setting
					DemandData.PeriodModesRow [] periodRows = 
						(DemandData.PeriodModesRow[])(m_oDemandData.PeriodModes.Select("mode_ID = '" + modeRow.mode_ID.Replace("'", "''") + "' AND Period_ID = 'Period1'"));
					
					// With no 'Period1' setting, the mode's DefaultValue is used; when several
					// rows match, the first returned is used.
					if (periodRows.Length == 0)
					{
						ndr[2] = modeRow.DefaultValue;
					}
					else
					{
						DemandData.PeriodModesRow periodRow = periodRows[0];
						ndr[2] = periodRow.ModeValueID;
					}
					
					ndr[3] = VariableType.VAR_MODE;
					m_VariableDefTable.Rows.Add(ndr);
				}
			}

					
			foreach(DemandData.DemandForecastingInputRow dFInRow in m_oDemandData.DemandForecastingInput)
			{
				if (dFInRow.RowState != DataRowState.Deleted)
				{
					DataRow ndr = m_VariableDefTable.NewRow();
					ndr[0] = dFInRow.ID;
					ndr[1] = dFInRow.Legend;
					// A forecasting input takes its X from the XinVal row for this input and
					// 'Period1', or DefaultXVal when there is none.
					DemandData.XinValRow [] xInValRows = 
						(DemandData.XinValRow[])(m_oDemandData.XinVal.Select("DFID = '" + dFInRow.ID.Replace("'", "''") + "' AND PeriodID = 'Period1'"));
					
					if (xInValRows.Length == 0)
					{
						ndr[2] = dFInRow.DefaultXVal;
					}
					else
					{
						DemandData.XinValRow xInValRow = xInValRows[0];
						ndr[2] = xInValRow.X;
					}
					ndr[3] = VariableType.VAR_PRODUCTIONRATE;
					m_VariableDefTable.Rows.Add(ndr);
				}
			
			}
		}

		/// <summary>
		/// The same table object is assigned to m_evalControl.Variables, so values written by
		/// SetVariableValues land in the table the control was given.
		/// </summary>
		private DataTable m_VariableDefTable;
		private DfeEquationHelperFunctions myHelper;
		private EvaluationControlN m_evalControl;
		private bool m_isInitialized;
		private DemandData m_oDemandData;
		SqlDataAdapter oDemCalcsEqnAdpt;
		SqlDataAdapter otblEqnDefAdpt;
		SqlDataAdapter otblUserVarAdpt ;
		SqlDataAdapter otblModesAdpt ;
		SqlDataAdapter otblModeValsAdpt ;
		SqlDataAdapter oPeriodModesAdpt ;
		SqlDataAdapter oDemForeInputAdpt ;
        SqlDataAdapter oXInValAdpt;
        SqlDataAdapter oPeriodAdpt;

        /// <summary>
        /// Combined with a version segment in the registry overload of ConnectionString to form the
        /// key path that holds the data and provider values.
        /// </summary>
        private const string ATUTILTYKEY = @"Software\Belnelia\Aspen Utilities\";
        private const string ATDBKEY = @"\Databases";

    }
}
