namespace BelneLia.ATUDFEEquationEditor
{
    /// <summary>
    /// The editor's event source, which tells the host about OK and Cancel.
    /// </summary>
    public interface IDfeEquationEditorEventExecuter
    {
        event ButtonClick OnClickButton;

        void SendButtonClickEvent();
    }
}
