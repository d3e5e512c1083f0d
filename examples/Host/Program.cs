// The host's part, and no more: a window holding the equation editor, driven through
// IDfeEqnControl, or with "evaluate <demandVarID> [A=1;B=2]" the evaluator, driven through
// IDfeEqnEvaluator. Both use the database file that the DEMAND_DATA setting names.
using System;
using System.Globalization;
using System.Windows.Forms;
using BelneLia.ATUDFEEquationEditor;

static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        if (args.Length > 1 && args[0] == "evaluate")
        {
            IDfeEqnEvaluator evaluator = new ATUDFEEquationEvaluator { DemandDataPath = Environment.GetEnvironmentVariable("DEMAND_DATA") };
            evaluator.Initialize("", "");
            evaluator.SetVariableValues(args.Length > 2 ? args[2] : "");
            try
            {
                Console.WriteLine(evaluator.Evaluate(args[1]).ToString(CultureInfo.InvariantCulture));
                return 0;
            }
            catch (EvaluationException e)
            {
                Console.WriteLine(e.Message);
                return 1;
            }
        }

        Form window = new Form { Text = "Demand Forecasting Equations", ClientSize = new System.Drawing.Size(837, 449) };
        ATUDFEEquationEditor editor = new ATUDFEEquationEditor { Dock = DockStyle.Fill };
        window.Controls.Add(editor);
        IDfeEqnControl control = editor;
        control.Initialize(args.Length > 0 ? args[0] : "", args.Length > 1 ? args[1] : "", args.Length > 2 ? args[2] : "");
        control.PopulateControl();
        control.AddEventSink(window.Close);
        Application.Run(window);
        return 0;
    }
}
