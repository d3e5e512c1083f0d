namespace BelneLia.ATUDFEEquationEditor
{
    /// <summary>
    /// The kinds of variable an equation can use.
    /// </summary>
    public enum VariableType
    {
        VAR_NONE,
        VAR_EQUATION,
        VAR_PRODUCTIONRATE,
        VAR_MODE,
        VAR_USER
    }
}
