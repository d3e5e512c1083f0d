// Stand-in for the maker's data layer (BelneLia.ATUDataManager): the typed DataSet of the demand
// database, with the tables, rows and members that the component uses.
using System.Data;

namespace BelneLia.ATUDataManager
{
    public class DemandData : DataSet
    {
        public DemandData() : base("DemandData")
        {
            Tables.Add(DemandCalcsEquations = new DemandCalcsEquationsDataTable());
            Tables.Add(tblEquationDefinition = new tblEquationDefinitionDataTable());
            Tables.Add(tblUserVariables = new tblUserVariablesDataTable());
            Tables.Add(tblModes = new tblModesDataTable());
            Tables.Add(tblModeValues = new tblModeValuesDataTable());
            Tables.Add(PeriodModes = new PeriodModesDataTable());
            Tables.Add(DemandForecastingInput = new DemandForecastingInputDataTable());
            Tables.Add(XinVal = new XinValDataTable());
            Tables.Add(Period = new PeriodDataTable());
        }

        public DemandCalcsEquationsDataTable DemandCalcsEquations { get; private set; }
        public tblEquationDefinitionDataTable tblEquationDefinition { get; private set; }
        public tblUserVariablesDataTable tblUserVariables { get; private set; }
        public tblModesDataTable tblModes { get; private set; }
        public tblModeValuesDataTable tblModeValues { get; private set; }
        public PeriodModesDataTable PeriodModes { get; private set; }
        public DemandForecastingInputDataTable DemandForecastingInput { get; private set; }
        public XinValDataTable XinVal { get; private set; }
        public PeriodDataTable Period { get; private set; }

        public class DemandCalcsEquationsDataTable : TypedTable<DemandCalcsEquationsRow>
        {
            public DemandCalcsEquationsDataTable() : base("DemandCalcsEquations")
            {
                Key("DemandVarID");
                Column("DemandVarEquationID");
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DemandCalcsEquationsRow(builder);
            }

            public void AddDemandCalcsEquationsRow(DemandCalcsEquationsRow row)
            {
                Rows.Add(row);
            }
        }

        public class DemandCalcsEquationsRow : DataRow
        {
            internal DemandCalcsEquationsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string DemandVarID { get { return (string)this["DemandVarID"]; } set { this["DemandVarID"] = value; } }
            public string DemandVarEquationID { get { return (string)this["DemandVarEquationID"]; } set { this["DemandVarEquationID"] = value; } }
        }

        public class tblEquationDefinitionDataTable : TypedTable<tblEquationDefinitionRow>
        {
            public tblEquationDefinitionDataTable() : base("tblEquationDefinition")
            {
                Column("recID", typeof(int));
                Key("EqnID");
                Column("EqnDescription");
                Column("EqnString");
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new tblEquationDefinitionRow(builder);
            }

            public void AddtblEquationDefinitionRow(tblEquationDefinitionRow row)
            {
                Rows.Add(row);
            }
        }

        public class tblEquationDefinitionRow : DataRow
        {
            internal tblEquationDefinitionRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string EqnID { get { return (string)this["EqnID"]; } set { this["EqnID"] = value; } }
            public string EqnDescription { get { return (string)this["EqnDescription"]; } set { this["EqnDescription"] = value; } }
            public string EqnString { get { return (string)this["EqnString"]; } set { this["EqnString"] = value; } }
        }

        public class tblUserVariablesDataTable : TypedTable<tblUserVariablesRow>
        {
            public tblUserVariablesDataTable() : base("tblUserVariables")
            {
                Column("recID", typeof(int));
                Key("VarID");
                Column("VarDesc");
                Column("VarValue");
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new tblUserVariablesRow(builder);
            }

            public void AddtblUserVariablesRow(tblUserVariablesRow row)
            {
                Rows.Add(row);
            }
        }

        public class tblUserVariablesRow : DataRow
        {
            internal tblUserVariablesRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string VarID { get { return (string)this["VarID"]; } set { this["VarID"] = value; } }
            public string VarDesc { get { return (string)this["VarDesc"]; } set { this["VarDesc"] = value; } }
            public string VarValue { get { return (string)this["VarValue"]; } set { this["VarValue"] = value; } }
        }

        public class tblModesDataTable : TypedTable<tblModesRow>
        {
            public tblModesDataTable() : base("tblModes")
            {
                Key("mode_ID");
                Column("Legend");
                Column("Description");
                Column("DefaultValue");
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new tblModesRow(builder);
            }

            public void AddtblModesRow(tblModesRow row)
            {
                Rows.Add(row);
            }
        }

        public class tblModesRow : DataRow
        {
            internal tblModesRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string mode_ID { get { return (string)this["mode_ID"]; } set { this["mode_ID"] = value; } }
            public string Legend { get { return (string)this["Legend"]; } set { this["Legend"] = value; } }
            public string Description { get { return (string)this["Description"]; } set { this["Description"] = value; } }
            public string DefaultValue { get { return (string)this["DefaultValue"]; } set { this["DefaultValue"] = value; } }
        }

        public class tblModeValuesDataTable : TypedTable<tblModeValuesRow>
        {
            public tblModeValuesDataTable() : base("tblModeValues")
            {
                Key("ID");
                Column("mode_ID");
                Column("ValueString");
                Column("OrdinalValue", typeof(int));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new tblModeValuesRow(builder);
            }

            public void AddtblModeValuesRow(tblModeValuesRow row)
            {
                Rows.Add(row);
            }
        }

        public class tblModeValuesRow : DataRow
        {
            internal tblModeValuesRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string ID { get { return (string)this["ID"]; } set { this["ID"] = value; } }
            public string mode_ID { get { return (string)this["mode_ID"]; } set { this["mode_ID"] = value; } }
            public string ValueString { get { return (string)this["ValueString"]; } set { this["ValueString"] = value; } }
            public int OrdinalValue { get { return (int)this["OrdinalValue"]; } set { this["OrdinalValue"] = value; } }
        }

        public class PeriodModesDataTable : TypedTable<PeriodModesRow>
        {
            public PeriodModesDataTable() : base("PeriodModes")
            {
                Key("PeriodMode_ID");
                Column("Period_ID");
                Column("mode_ID");
                Column("ModeValueID");
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new PeriodModesRow(builder);
            }

            public void AddPeriodModesRow(PeriodModesRow row)
            {
                Rows.Add(row);
            }
        }

        public class PeriodModesRow : DataRow
        {
            internal PeriodModesRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string PeriodMode_ID { get { return (string)this["PeriodMode_ID"]; } set { this["PeriodMode_ID"] = value; } }
            public string Period_ID { get { return (string)this["Period_ID"]; } set { this["Period_ID"] = value; } }
            public string mode_ID { get { return (string)this["mode_ID"]; } set { this["mode_ID"] = value; } }
            public string ModeValueID { get { return (string)this["ModeValueID"]; } set { this["ModeValueID"] = value; } }
        }

        public class DemandForecastingInputDataTable : TypedTable<DemandForecastingInputRow>
        {
            public DemandForecastingInputDataTable() : base("DemandForecastingInput")
            {
                Key("ID");
                Column("Legend");
                Column("TagID");
                Column("DefaultXVal", typeof(double));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DemandForecastingInputRow(builder);
            }

            public void AddDemandForecastingInputRow(DemandForecastingInputRow row)
            {
                Rows.Add(row);
            }
        }

        public class DemandForecastingInputRow : DataRow
        {
            internal DemandForecastingInputRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string ID { get { return (string)this["ID"]; } set { this["ID"] = value; } }
            public string Legend { get { return (string)this["Legend"]; } set { this["Legend"] = value; } }
            public string TagID { get { return (string)this["TagID"]; } set { this["TagID"] = value; } }
            public double DefaultXVal { get { return (double)this["DefaultXVal"]; } set { this["DefaultXVal"] = value; } }
        }

        public class XinValDataTable : TypedTable<XinValRow>
        {
            public XinValDataTable() : base("XinVal")
            {
                Key("ID");
                Column("DFID");
                Column("DemandProfileID");
                Column("PeriodID");
                Column("X", typeof(double));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new XinValRow(builder);
            }

            public void AddXinValRow(XinValRow row)
            {
                Rows.Add(row);
            }
        }

        public class XinValRow : DataRow
        {
            internal XinValRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string ID { get { return (string)this["ID"]; } set { this["ID"] = value; } }
            public string DFID { get { return (string)this["DFID"]; } set { this["DFID"] = value; } }
            public string DemandProfileID { get { return (string)this["DemandProfileID"]; } set { this["DemandProfileID"] = value; } }
            public string PeriodID { get { return (string)this["PeriodID"]; } set { this["PeriodID"] = value; } }
            public double X { get { return (double)this["X"]; } set { this["X"] = value; } }
        }

        public class PeriodDataTable : TypedTable<PeriodRow>
        {
            public PeriodDataTable() : base("Period")
            {
                Key("PeriodID");
                Column("PeriodNo", typeof(int));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new PeriodRow(builder);
            }
        }

        public class PeriodRow : DataRow
        {
            internal PeriodRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string PeriodID { get { return (string)this["PeriodID"]; } set { this["PeriodID"] = value; } }
            public int PeriodNo { get { return (int)this["PeriodNo"]; } set { this["PeriodNo"] = value; } }
        }
    }
}
