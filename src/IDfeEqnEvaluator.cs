namespace BelneLia.ATUDFEEquationEditor
{
    /// <summary>
    /// What a host calls on the equation evaluator.
    /// </summary>
    public interface IDfeEqnEvaluator
    {
        void Initialize(string demandDatabase, string dbProvider);

        bool CanEvaluate();

        void SetVariableValues(string varValString);

        double Evaluate(string demandVarID);

        void SetInputStatus(string InputID, int Status);

        int GetOutputStatus(string InputID);

        void SetOutputStatus(string DemandVarID);
    }
}
