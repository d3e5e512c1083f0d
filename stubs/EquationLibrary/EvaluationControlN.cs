// Stand-in for the maker's equation engine (BelneLia.EquationLibrary): a small evaluator of the
// equation text with only the members the component calls. The language: numbers with a '.'
// decimal point, variables in square brackets ([CF1]), + - * / ^ with the usual precedence,
// unary minus, parentheses, = <> < > <= >= giving 1 or 0, "text" in double quotes and
// IF(condition, then, else). A variable's value is the text in its value field: a number is used
// as one, other text is evaluated as an equation, and text that is neither (a mode value such as
// M1.On) can only be compared with a "text".
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace BelneLia.EquationLibrary
{
    public enum OutputStatus
    {
        OUTPUT_ERROR_UNKNOWN = -1
    }

    public class EvaluationControlException : Exception
    {
        public string info;

        public EvaluationControlException(string info) : base(info)
        {
            this.info = info;
        }
    }

    public class EvaluationControlN
    {
        private const int Unknown = (int)BelneLia.EquationLibrary.OutputStatus.OUTPUT_ERROR_UNKNOWN;
        private readonly Dictionary<string, DataRow> variables = new Dictionary<string, DataRow>();
        private readonly Dictionary<string, int> inputStatus = new Dictionary<string, int>();
        private readonly Dictionary<string, int> outputStatus = new Dictionary<string, int>();
        private readonly HashSet<string> evaluating = new HashSet<string>();
        private int readStatus;

        public EvaluationControlN()
        {
            OutputStatus = Unknown;
        }

        public DataTable Variables { get; set; }

        public string VariableNameField { get; set; }

        public string VariableValueField { get; set; }

        /// <summary>The highest input status that the last evaluation read; 0 where none had one.</summary>
        public int OutputStatus { get; private set; }

        /// <summary>
        /// Takes the variables from the table's rows that are not deleted; the first row of a
        /// name wins. Values are read from the rows when an equation is evaluated.
        /// </summary>
        public void InitializeVariables()
        {
            variables.Clear();
            foreach (DataRow row in Variables.Rows)
            {
                string name = row.RowState == DataRowState.Deleted ? null : row[VariableNameField].ToString();
                if (name != null && !variables.ContainsKey(name))
                {
                    variables.Add(name, row);
                }
            }
        }

        public double Evaluate(string equation)
        {
            readStatus = 0;
            evaluating.Clear();
            object value = new Parser(this, equation).Parse()();
            if (!(value is double))
            {
                throw new EvaluationControlException("The equation gives the text \"" + value + "\", not a number.");
            }
            OutputStatus = readStatus;
            return (double)value;
        }

        public void SetInputStatus(string id, int status)
        {
            inputStatus[id] = status;
        }

        public void SetOutputStatus(string id, int status)
        {
            outputStatus[id] = status;
        }

        public int GetOutputStatus(string id)
        {
            int status;
            return outputStatus.TryGetValue(id, out status) ? status : Unknown;
        }

        private object ValueOf(string name, int at)
        {
            DataRow row;
            if (!variables.TryGetValue(name, out row))
            {
                throw Error("Unknown variable [" + name + "]", at);
            }
            int status;
            if (inputStatus.TryGetValue(name, out status))
            {
                readStatus = Math.Max(readStatus, status);
            }
            string text = Convert.ToString(row[VariableValueField], CultureInfo.InvariantCulture).Trim();
            double number;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return number;
            }
            Func<object> equation;
            try
            {
                equation = new Parser(this, text).Parse();
            }
            catch (EvaluationControlException)
            {
                return text;
            }
            if (!evaluating.Add(name))
            {
                throw Error("Circular reference to [" + name + "]", at);
            }
            try
            {
                return equation();
            }
            catch (EvaluationControlException e)
            {
                throw new EvaluationControlException("In [" + name + "]: " + e.info);
            }
            finally
            {
                evaluating.Remove(name);
            }
        }

        private static EvaluationControlException Error(string what, int at)
        {
            return new EvaluationControlException(what + " at position " + (at + 1) + ".");
        }

        /// <summary>
        /// Parses the text into a function that evaluates it, so that IF evaluates only the
        /// branch it takes.
        /// </summary>
        private class Parser
        {
            private readonly EvaluationControlN control;
            private readonly string text;
            private int pos;

            public Parser(EvaluationControlN control, string text)
            {
                this.control = control;
                this.text = text ?? "";
            }

            public Func<object> Parse()
            {
                Func<object> expression = Comparison();
                if (Peek() != '\0')
                {
                    throw Error("Unexpected '" + text[pos] + "'", pos);
                }
                return expression;
            }

            private char Peek()
            {
                while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                {
                    pos++;
                }
                return pos < text.Length ? text[pos] : '\0';
            }

            private bool Take(string token)
            {
                Peek();
                if (string.CompareOrdinal(text, pos, token, 0, token.Length) != 0)
                {
                    return false;
                }
                pos += token.Length;
                return true;
            }

            private Func<object> Comparison()
            {
                Func<object> left = Additive();
                foreach (string op in new[] { "<>", "<=", ">=", "=", "<", ">" })
                {
                    int at = pos;
                    if (Take(op))
                    {
                        Func<object> l = left, right = Additive();
                        return () => Compare(op, l(), right(), at) ? 1.0 : 0.0;
                    }
                }
                return left;
            }

            private Func<object> Additive()
            {
                Func<object> left = Term();
                while (true)
                {
                    int at = pos;
                    Func<object> l = left;
                    if (Take("+"))
                    {
                        Func<object> right = Term();
                        left = () => Number(l(), at) + Number(right(), at);
                    }
                    else if (Take("-"))
                    {
                        Func<object> right = Term();
                        left = () => Number(l(), at) - Number(right(), at);
                    }
                    else
                    {
                        return left;
                    }
                }
            }

            private Func<object> Term()
            {
                Func<object> left = Unary();
                while (true)
                {
                    int at = pos;
                    Func<object> l = left;
                    if (Take("*"))
                    {
                        Func<object> right = Unary();
                        left = () => Number(l(), at) * Number(right(), at);
                    }
                    else if (Take("/"))
                    {
                        Func<object> right = Unary();
                        left = () => Number(l(), at) / Number(right(), at);
                    }
                    else
                    {
                        return left;
                    }
                }
            }

            private Func<object> Unary()
            {
                int at = pos;
                if (Take("-"))
                {
                    Func<object> operand = Unary();
                    return () => -Number(operand(), at);
                }
                Func<object> power = Primary();
                at = pos;
                if (Take("^"))
                {
                    Func<object> exponent = Unary();
                    return () => Math.Pow(Number(power(), at), Number(exponent(), at));
                }
                return power;
            }

            private Func<object> Primary()
            {
                char c = Peek();
                int at = pos;
                if (c == '(')
                {
                    pos++;
                    Func<object> inner = Comparison();
                    Expect(')');
                    return inner;
                }
                if (c == '[')
                {
                    int end = text.IndexOf(']', pos);
                    if (end < 0)
                    {
                        throw Error("Missing ']'", at);
                    }
                    string name = text.Substring(pos + 1, end - pos - 1).Trim();
                    pos = end + 1;
                    return () => control.ValueOf(name, at);
                }
                if (c == '"')
                {
                    int end = text.IndexOf('"', pos + 1);
                    if (end < 0)
                    {
                        throw Error("Missing closing '\"'", at);
                    }
                    string literal = text.Substring(pos + 1, end - pos - 1);
                    pos = end + 1;
                    return () => literal;
                }
                if (char.IsDigit(c) || c == '.')
                {
                    while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
                    {
                        pos++;
                    }
                    double number;
                    if (!double.TryParse(text.Substring(at, pos - at), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
                    {
                        throw Error("Bad number '" + text.Substring(at, pos - at) + "'", at);
                    }
                    object value = number;
                    return () => value;
                }
                if (char.IsLetter(c))
                {
                    while (pos < text.Length && char.IsLetterOrDigit(text[pos]))
                    {
                        pos++;
                    }
                    string word = text.Substring(at, pos - at);
                    if (!word.Equals("IF", StringComparison.OrdinalIgnoreCase) || Peek() != '(')
                    {
                        throw Error("Unknown name '" + word + "' (variables are written in [ ])", at);
                    }
                    pos++;
                    Func<object> condition = Comparison();
                    Expect(',');
                    Func<object> then = Comparison();
                    Expect(',');
                    Func<object> otherwise = Comparison();
                    Expect(')');
                    return () => Number(condition(), at) != 0 ? then() : otherwise();
                }
                throw Error(c == '\0' ? "Missing value" : "Unexpected '" + c + "'", at);
            }

            private void Expect(char c)
            {
                if (Peek() != c)
                {
                    throw Error("Missing '" + c + "'", pos);
                }
                pos++;
            }

            private static double Number(object value, int at)
            {
                if (value is double)
                {
                    return (double)value;
                }
                throw Error("The text \"" + value + "\" is used as a number", at);
            }

            private static bool Compare(string op, object left, object right, int at)
            {
                if (left is double != right is double)
                {
                    throw Error("A number is compared with a text", at);
                }
                int order = left is double ? ((double)left).CompareTo((double)right) : string.CompareOrdinal((string)left, (string)right);
                switch (op)
                {
                    case "=": return order == 0;
                    case "<>": return order != 0;
                    case "<": return order < 0;
                    case ">": return order > 0;
                    case "<=": return order <= 0;
                    default: return order >= 0;
                }
            }
        }
    }
}
