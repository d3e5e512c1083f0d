namespace BelneLia.ATUDFEEquationEditor
{
    /// <summary>
    /// Raised by DfeEquationEditorEvent when OK or Cancel is clicked in the editor.
    /// </summary>
    public delegate void ButtonClick();
}
