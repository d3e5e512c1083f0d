-- The demand database that the editor and the evaluator read and write, and the profile tables
-- that the editor reads. The ID-like column of each table is its key.
CREATE TABLE DemandCalcsEquations (DemandVarID TEXT PRIMARY KEY, DemandVarEquationID TEXT);
CREATE TABLE tblEquationDefinition (recID INTEGER, EqnID TEXT PRIMARY KEY, EqnDescription TEXT, EqnString TEXT);
CREATE TABLE tblUserVariables (recID INTEGER, VarID TEXT PRIMARY KEY, VarDesc TEXT, VarValue TEXT);
CREATE TABLE tblModes (mode_ID TEXT PRIMARY KEY, Legend TEXT, Description TEXT, DefaultValue TEXT);
CREATE TABLE tblModeValues (ID TEXT PRIMARY KEY, mode_ID TEXT, ValueString TEXT, OrdinalValue INTEGER);
CREATE TABLE PeriodModes (PeriodMode_ID TEXT PRIMARY KEY, Period_ID TEXT, mode_ID TEXT, ModeValueID TEXT);
CREATE TABLE DemandForecastingInput (ID TEXT PRIMARY KEY, Legend TEXT, TagID TEXT, DefaultXVal REAL);
CREATE TABLE XinVal (ID TEXT PRIMARY KEY, DFID TEXT, DemandProfileID TEXT, PeriodID TEXT, X REAL);
CREATE TABLE Period (PeriodID TEXT PRIMARY KEY, PeriodNo INTEGER);
CREATE TABLE tblDemandVarMap (ID INTEGER PRIMARY KEY, DemandProfileId TEXT, EquipmentPropId TEXT, SortOrder INTEGER);
CREATE TABLE tblEquipmentProperties (ID TEXT PRIMARY KEY, UnitsId INTEGER);
-- The internal unit of each units ID.
CREATE TABLE tblUnits (UnitsId INTEGER PRIMARY KEY, InternalUnit TEXT);
