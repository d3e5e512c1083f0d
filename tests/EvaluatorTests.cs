/*
 * Drives the evaluator through its interface over a fresh database per test: values read from the
 * seeded rows, overrides given as text, the status carried to the output, and the errors raised
 * for faulty equations or a missing definition.
 */
using BelneLia.ATUDFEEquationEditor;
using BelneLia.EquationLibrary;
using Xunit;

namespace Tests
{
    /// <summary>The evaluator, as a host drives it, over a database of its own.</summary>
    public class EvaluatorTests
    {
        static IDfeEqnEvaluator Evaluator(string moreRows = "")
        {
            // This must come first, since it makes the file and clears the data layer, so the
            // evaluator built next sees only this test's rows.
            Database.Fresh(moreRows);
            IDfeEqnEvaluator evaluator = new ATUDFEEquationEvaluator { DemandDataPath = Database.Path };
            evaluator.Initialize("", "");
            return evaluator;
        }

        [Fact]
        public void EvaluatesADemandVariableFromTheDatabaseAndTheValuesGiven()
        {
            IDfeEqnEvaluator evaluator = Evaluator();
            Assert.True(evaluator.CanEvaluate());
            // From the seeded rows, CF1 is 12 in Period1, Base is 12 * 2 = 24, Loss is 5 and M1 is
            // M1.On, so the result is 24 + 5 = 29. With CF1 = 3 and Loss = 2 it is 3 * 2 + 2 = 8,
            // and with M1.Off the IF gives 0. The spaces and the Unknown entry are expected to be
            // ignored.
            Assert.Equal(29, evaluator.Evaluate("Steam"));
            evaluator.SetVariableValues(" CF1 = 3 ;Unknown=4;Loss=2");
            Assert.Equal(8, evaluator.Evaluate("Steam"));
            evaluator.SetVariableValues("M1=M1.Off");
            Assert.Equal(0, evaluator.Evaluate("Steam"));
        }

        [Fact]
        public void OutputStatusIsTheHighestStatusOfTheInputsRead()
        {
            IDfeEqnEvaluator evaluator = Evaluator();
            Assert.Equal((int)OutputStatus.OUTPUT_ERROR_UNKNOWN, evaluator.GetOutputStatus("Steam"));
            evaluator.Evaluate("Steam");
            Assert.Equal(0, evaluator.GetOutputStatus("Steam"));
            evaluator.SetInputStatus("CF1", 2);
            evaluator.SetInputStatus("Loss", 1);
            evaluator.Evaluate("Steam");
            Assert.Equal(2, evaluator.GetOutputStatus("Steam"));
            evaluator.SetVariableValues("M1=M1.Off");
            evaluator.Evaluate("Steam");
            // With M1.Off the taken branch reads neither CF1 nor Loss, so their statuses no longer
            // count.
            Assert.Equal(0, evaluator.GetOutputStatus("Steam"));
        }

        [Theory]
        [InlineData("Loss=[Nope]", "Unknown variable [Nope]")]
        [InlineData("Loss=[Steam]", "Circular reference to [Loss]")]
        [InlineData("Loss=abc", "The text \"abc\" is used as a number")]
        [InlineData("Loss=(1", "is used as a number")]
        [InlineData("M1=1", "A number is compared with a text")]
        public void AFaultyEquationThrowsWhatIsWrong(string values, string message)
        {
            IDfeEqnEvaluator evaluator = Evaluator();
            evaluator.SetVariableValues(values);
            Assert.Contains(message, Assert.Throws<EvaluationException>(() => evaluator.Evaluate("Steam")).Message);
        }

        [Fact]
        public void AnUnknownDemandVariableOrAMissingEquationIsRefused()
        {
            // Power is mapped to an equation named Power, which tblEquationDefinition lacks.
            IDfeEqnEvaluator evaluator = Evaluator("INSERT INTO DemandCalcsEquations VALUES ('Power', 'Power');");
            Assert.Equal("Could not find the equation Power", Assert.Throws<EvaluationException>(() => evaluator.Evaluate("Power")).Message);
            Assert.False(evaluator.CanEvaluate());
        }
    }
}
