-- A host's demand database: the periods, one equipment property with its unit and the demand map
-- entry for it, which this component reads but never makes, and a few equations and variables.
INSERT INTO Period VALUES ('Period1', 1), ('Period2', 2), ('Period3', 3);
INSERT INTO tblUnits VALUES (1, 'kg/h');
INSERT INTO tblEquipmentProperties VALUES ('Steam', 1);
INSERT INTO tblDemandVarMap VALUES (1, 'D1', 'Steam', 1);
INSERT INTO DemandForecastingInput VALUES ('CF1', 'Production rate', 'CF1', 10);
INSERT INTO XinVal VALUES ('CF1.1', 'CF1', 'D1', 'Period1', 12), ('CF1.2', 'CF1', 'D1', 'Period2', 10), ('CF1.3', 'CF1', 'D1', 'Period3', 10);
INSERT INTO tblUserVariables VALUES (1, 'Loss', 'Losses', '5');
INSERT INTO tblModes VALUES ('M1', 'Boiler mode', 'Boiler mode', 'M1.On');
INSERT INTO tblModeValues VALUES ('M1.On', 'M1', 'On', 1), ('M1.Off', 'M1', 'Off', 2);
INSERT INTO PeriodModes VALUES ('Period1.M1', 'Period1', 'M1', 'M1.On'), ('Period2.M1', 'Period2', 'M1', 'M1.On'), ('Period3.M1', 'Period3', 'M1', 'M1.On');
INSERT INTO tblEquationDefinition VALUES (1, 'Base', 'Steam per unit of production', '[CF1] * 2'),
    (2, 'Steam', 'Steam demand', 'IF([M1] = "M1.On", [Base] + [Loss], 0)');
INSERT INTO DemandCalcsEquations VALUES ('Steam', 'Steam');
