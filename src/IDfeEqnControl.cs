/*
 * Declares the calls a host makes on the equation editor control; the example host calls
 * Initialize, then PopulateControl, then AddEventSink, before running its window.
 */
namespace BelneLia.ATUDFEEquationEditor
{
    /// <summary>
    /// What a host calls on the equation editor control.
    /// </summary>
    public interface IDfeEqnControl
    {
        string DemandCalcDescription { get; set; }

        /// <summary>
        /// The sink is a ButtonClick, a delegate with no arguments and no result, which the example
        /// host points at its window's Close.
        /// </summary>
        void AddEventSink(ButtonClick OnClickButton);

        void Initialize(string demandCalcID, string demandCalcDesc, string demandCalcEqnID);

        void PopulateControl();

        void Product_Version(string sVersion);

        void Unit(string sUnit);

        bool SetInputVariables(string VariableNames);

        string GetModeVariables();

        string GetModeVariableValues(string modeVariable);

        string GetProcessVariables();

        string GetDemandVariables();

        bool ChangesToBeSaved();

        void SaveChanges();
    }
}
