// Stand-in for the MTParser COM math parser (MTPARSERCOMLib interop): the parser class, a recursive-descent
// evaluator. Precedence, lowest first: |, &, == !=, < <= > >=, + -, * / %, unary + - !, ^ (right to left).
// Conditions give 1 (true) or 0 (false); any non-zero value counts as true.
namespace MTPARSERCOMLib
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    public class MTParserClass : MTParser
    {
        private static readonly sMTOperator[] Operators =
        {
            Operator("|", "x | y", "Logical or: 1 when x or y is not zero"),
            Operator("&", "x & y", "Logical and: 1 when x and y are not zero"),
            Operator("==", "x == y", "Equal: 1 when x equals y"),
            Operator("!=", "x != y", "Different: 1 when x differs from y"),
            Operator("<", "x < y", "Less than"),
            Operator("<=", "x <= y", "Less than or equal"),
            Operator(">", "x > y", "Greater than"),
            Operator(">=", "x >= y", "Greater than or equal"),
            Operator("+", "x + y", "Addition"),
            Operator("-", "x - y", "Subtraction"),
            Operator("*", "x * y", "Multiplication"),
            Operator("/", "x / y", "Division"),
            Operator("%", "x % y", "Modulo: remainder of x / y"),
            Operator("^", "x ^ y", "Power: x raised to y"),
            Operator("+", "+x", "Plus sign"),
            Operator("-", "-x", "Minus sign"),
            Operator("!", "!x", "Logical not: 1 when x is zero")
        };

        private static readonly sMTFunction[] Functions =
        {
            Function("abs", "abs(x)", "Absolute value"),
            Function("acos", "acos(rad)", "Arc cosine"),
            Function("asin", "asin(rad)", "Arc sine"),
            Function("atan", "atan(rad)", "Arc tangent"),
            Function("avg", "avg(v1,v2,v3,...)", "Average of the values"),
            Function("bin", "bin(binNumber)", "Value of a binary number"),
            Function("ceil", "ceil(x)", "Smallest integer not below x"),
            Function("cos", "cos(rad)", "Cosine"),
            Function("cosh", "cosh(rad)", "Hyperbolic cosine"),
            Function("fact", "fact(x)", "Factorial"),
            Function("floor", "floor(x)", "Largest integer not above x"),
            Function("hex", "hex(hexNumber)", "Value of a hexadecimal number"),
            Function("if", "if(condition, val1, val2)", "val1 when the condition is not zero, else val2"),
            Function("isFinite", "isFinite(value)", "1 when the value is finite"),
            Function("isNaN", "isNan(value)", "1 when the value is not a number"),
            Function("log", "log(x)", "Natural logarithm"),
            Function("log10", "log10(x)", "Base 10 logarithm"),
            Function("max", "max(x,y)", "Greatest of two values"),
            Function("max", "max(x,y,z)", "Greatest of three values"),
            Function("max", "max(v1,v2,v3,...)", "Greatest of the values"),
            Function("min", "min(x,y)", "Smallest of two values"),
            Function("min", "min(x,y,z)", "Smallest of three values"),
            Function("min", "min(v1,v2,v3,...)", "Smallest of the values"),
            Function("rand", "rand()", "Random value from 0 to 1"),
            Function("rand", "rand(min, max)", "Random value from min to max"),
            Function("round", "round(x)", "Nearest integer"),
            Function("sin", "sin(rad)", "Sine"),
            Function("sinh", "sinh(rad)", "Hyperbolic sine"),
            Function("sqrt", "sqrt(x)", "Square root"),
            Function("sum", "sum(v1,v2,v3,...)", "Sum of the values"),
            Function("tan", "tan(rad)", "Tangent"),
            Function("tanh", "tanh(rad)", "Hyperbolic tangent")
        };

        private static readonly Random RandomValues = new Random();

        private string _text;
        private int _position;

        public double evaluate(string expr)
        {
            _text = expr;
            _position = 0;
            double value = ParseOr();
            SkipSpaces();
            if (_position < _text.Length)
            {
                throw Error("unexpected '" + _text[_position] + "'");
            }
            return value;
        }

        public int getNbDefinedOps()
        {
            return Operators.Length;
        }

        public sMTOperator getOp(int index)
        {
            return Operators[index];
        }

        public int getNbDefinedFuncs()
        {
            return Functions.Length;
        }

        public sMTFunction getFunc(int index)
        {
            return Functions[index];
        }

        private static sMTOperator Operator(string symbol, string helpString, string description)
        {
            return new sMTOperator { symbol = symbol, ID = helpString, description = description, helpString = helpString };
        }

        private static sMTFunction Function(string symbol, string helpString, string description)
        {
            return new sMTFunction { symbol = symbol, ID = helpString, description = description, helpString = helpString };
        }

        private static double Bool(bool condition)
        {
            return condition ? 1 : 0;
        }

        private double ParseOr()
        {
            double value = ParseAnd();
            while (Take("|"))
            {
                double right = ParseAnd();
                value = Bool(value != 0 || right != 0);
            }
            return value;
        }

        private double ParseAnd()
        {
            double value = ParseEquality();
            while (Take("&"))
            {
                double right = ParseEquality();
                value = Bool(value != 0 && right != 0);
            }
            return value;
        }

        private double ParseEquality()
        {
            double value = ParseRelational();
            while (true)
            {
                if (Take("=="))
                {
                    value = Bool(value == ParseRelational());
                }
                else if (Take("!="))
                {
                    value = Bool(value != ParseRelational());
                }
                else
                {
                    return value;
                }
            }
        }

        private double ParseRelational()
        {
            double value = ParseAdditive();
            while (true)
            {
                if (Take("<="))
                {
                    value = Bool(value <= ParseAdditive());
                }
                else if (Take(">="))
                {
                    value = Bool(value >= ParseAdditive());
                }
                else if (Take("<"))
                {
                    value = Bool(value < ParseAdditive());
                }
                else if (Take(">"))
                {
                    value = Bool(value > ParseAdditive());
                }
                else
                {
                    return value;
                }
            }
        }

        private double ParseAdditive()
        {
            double value = ParseMultiplicative();
            while (true)
            {
                if (Take("+"))
                {
                    value += ParseMultiplicative();
                }
                else if (Take("-"))
                {
                    value -= ParseMultiplicative();
                }
                else
                {
                    return value;
                }
            }
        }

        private double ParseMultiplicative()
        {
            double value = ParseUnary();
            while (true)
            {
                if (Take("*"))
                {
                    value *= ParseUnary();
                }
                else if (Take("/"))
                {
                    value /= ParseUnary();
                }
                else if (Take("%"))
                {
                    value %= ParseUnary();
                }
                else
                {
                    return value;
                }
            }
        }

        private double ParseUnary()
        {
            if (Take("+"))
            {
                return ParseUnary();
            }
            if (Take("-"))
            {
                return -ParseUnary();
            }
            if (Peek("!") && !Peek("!="))
            {
                _position++;
                return Bool(ParseUnary() == 0);
            }
            return ParsePower();
        }

        private double ParsePower()
        {
            double value = ParsePrimary();
            if (Take("^"))
            {
                return Math.Pow(value, ParseUnary());
            }
            return value;
        }

        private double ParsePrimary()
        {
            SkipSpaces();
            if (_position >= _text.Length)
            {
                throw Error("unexpected end");
            }
            if (Take("("))
            {
                double value = ParseOr();
                Expect(")");
                return value;
            }

            char first = _text[_position];
            if (char.IsDigit(first) || first == '.')
            {
                return ParseNumber();
            }
            if (char.IsLetter(first))
            {
                int start = _position;
                while (_position < _text.Length && (char.IsLetterOrDigit(_text[_position]) || _text[_position] == '_'))
                {
                    _position++;
                }
                string name = _text.Substring(start, _position - start);
                if (name == "NaN")
                {
                    return double.NaN;
                }
                if (!Functions.Any(f => f.symbol == name))
                {
                    throw Error("unknown name '" + name + "'");
                }
                return CallFunction(name);
            }
            throw Error("unexpected '" + first + "'");
        }

        private double ParseNumber()
        {
            int start = _position;
            while (_position < _text.Length && (char.IsDigit(_text[_position]) || _text[_position] == '.'))
            {
                _position++;
            }
            // An exponent part, as in 1E-05.
            if (_position < _text.Length && (_text[_position] == 'e' || _text[_position] == 'E'))
            {
                int exponent = _position + 1;
                if (exponent < _text.Length && (_text[exponent] == '+' || _text[exponent] == '-'))
                {
                    exponent++;
                }
                if (exponent < _text.Length && char.IsDigit(_text[exponent]))
                {
                    _position = exponent;
                    while (_position < _text.Length && char.IsDigit(_text[_position]))
                    {
                        _position++;
                    }
                }
            }
            return double.Parse(_text.Substring(start, _position - start), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private double CallFunction(string name)
        {
            Expect("(");
            if (name == "bin" || name == "hex")
            {
                // The argument is the number's digits in base 2 or 16.
                int end = _text.IndexOf(')', _position);
                if (end < 0)
                {
                    throw Error("missing ')'");
                }
                string digits = _text.Substring(_position, end - _position).Trim();
                _position = end + 1;
                return Convert.ToInt64(digits, name == "bin" ? 2 : 16);
            }

            List<double> args = new List<double>();
            if (!Take(")"))
            {
                do
                {
                    args.Add(ParseOr());
                }
                while (Take(","));
                Expect(")");
            }

            switch (name)
            {
                case "abs": return Math.Abs(Single(name, args));
                case "acos": return Math.Acos(Single(name, args));
                case "asin": return Math.Asin(Single(name, args));
                case "atan": return Math.Atan(Single(name, args));
                case "ceil": return Math.Ceiling(Single(name, args));
                case "cos": return Math.Cos(Single(name, args));
                case "cosh": return Math.Cosh(Single(name, args));
                case "floor": return Math.Floor(Single(name, args));
                case "isFinite": return Bool(!double.IsNaN(Single(name, args)) && !double.IsInfinity(args[0]));
                case "isNaN": return Bool(double.IsNaN(Single(name, args)));
                case "log": return Math.Log(Single(name, args));
                case "log10": return Math.Log10(Single(name, args));
                case "round": return Math.Round(Single(name, args), MidpointRounding.AwayFromZero);
                case "sin": return Math.Sin(Single(name, args));
                case "sinh": return Math.Sinh(Single(name, args));
                case "sqrt": return Math.Sqrt(Single(name, args));
                case "tan": return Math.Tan(Single(name, args));
                case "tanh": return Math.Tanh(Single(name, args));
                case "fact":
                    double factorial = 1;
                    double n = Single(name, args);
                    for (int i = 2; i <= n; i++)
                    {
                        factorial *= i;
                    }
                    return factorial;
                case "if":
                    Count(name, args, 3);
                    return args[0] != 0 ? args[1] : args[2];
                case "rand":
                    if (args.Count == 0)
                    {
                        return RandomValues.NextDouble();
                    }
                    Count(name, args, 2);
                    return args[0] + RandomValues.NextDouble() * (args[1] - args[0]);
                case "avg": return Some(name, args).Average();
                case "max": return Some(name, args).Max();
                case "min": return Some(name, args).Min();
                default: return Some(name, args).Sum();
            }
        }

        private double Single(string name, List<double> args)
        {
            Count(name, args, 1);
            return args[0];
        }

        private void Count(string name, List<double> args, int count)
        {
            if (args.Count != count)
            {
                throw Error(name + " takes " + count + " argument(s)");
            }
        }

        private List<double> Some(string name, List<double> args)
        {
            if (args.Count == 0)
            {
                throw Error(name + " needs at least one argument");
            }
            return args;
        }

        private void SkipSpaces()
        {
            while (_position < _text.Length && char.IsWhiteSpace(_text[_position]))
            {
                _position++;
            }
        }

        private bool Peek(string symbol)
        {
            SkipSpaces();
            return string.CompareOrdinal(_text, _position, symbol, 0, symbol.Length) == 0;
        }

        private bool Take(string symbol)
        {
            if (Peek(symbol))
            {
                _position += symbol.Length;
                return true;
            }
            return false;
        }

        private void Expect(string symbol)
        {
            if (!Take(symbol))
            {
                throw Error("'" + symbol + "' expected");
            }
        }

        private FormatException Error(string problem)
        {
            return new FormatException(string.Format("Cannot evaluate \"{0}\" at position {1}: {2}.", _text, _position, problem));
        }
    }
}
