/*
 * Raises a parameterless button-click event for its subscribed handlers, and does nothing when
 * there are none.
 */
namespace BelneLia.ATUDFEEquationEditor
{
    public class DfeEquationEditorEvent : IDfeEquationEditorEventExecuter
    {
        public event ButtonClick OnClickButton;
 
        public virtual void SendButtonClickEvent()
        {
            // With no subscribers the event is null, and invoking it would throw.
            if (OnClickButton != null)
            {
                OnClickButton();
            }
        
        }
    }
}
