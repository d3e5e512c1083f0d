using System;

namespace BelneLia.ATUDFEEquationEditor
{
    /// <summary>
    /// Thrown to the host when a demand variable can't be evaluated.
    /// </summary>
    public class EvaluationException : Exception
    {
        public EvaluationException(string message) : base(message)
        {
        }
    }
}
