// Stand-in for the app's backend: the solver. No real math solver is rebuilt; this one computes from the input:
// numeric expressions (+, -, x, :, fractions, powers, roots, parentheses) and linear equations in one variable.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DaldeNex.ServiceContract;
using Mathematics.MathEditor.Core;

namespace EduServer
{
    /// <summary>
    /// Thrown for anything the stand-in cannot read or solve; the caller answers NoSolution.
    /// </summary>
    class NotSolvableException : Exception
    {
    }

    enum TokenKinds { Number, Variable, Operator, Open, Close, Atom }

    class Token
    {
        public TokenKinds Kind;
        public double Number;
        public string Text;
        public Expr Atom;
    }

    abstract class Expr
    {
    }

    class NumberExpr : Expr { public double Value; }

    class VariableExpr : Expr { public string Name; }

    class NegateExpr : Expr { public Expr Operand; }

    class GroupExpr : Expr { public Expr Inner; }

    class FractionExpr : Expr { public Expr Numerator; public Expr Denominator; }

    class PowerExpr : Expr { public Expr Base; public Expr Exponent; }

    class RootExpr : Expr { public Expr Radicand; public Expr Index; }

    /// <summary>
    /// A sum (operators + and -) or a product (operators * and /); Operators[i] stands before Operands[i].
    /// </summary>
    class ChainExpr : Expr
    {
        public bool IsSum;
        public List<Expr> Operands = new List<Expr>();
        public List<char> Operators = new List<char>();
    }

    /// <summary>
    /// a*x + b; a number has A = 0.
    /// </summary>
    struct Linear
    {
        public double A;
        public double B;

        public Linear(double a, double b)
        {
            A = a;
            B = b;
        }
    }

    /// <summary>
    /// One formula read from MathML: an expression (one side) or an equation (two sides).
    /// </summary>
    class Statement
    {
        private static readonly MathMLParser Parser = new MathMLParser();

        public List<Token> Tokens = new List<Token>();
        public List<Expr> Sides = new List<Expr>();

        public string Canon
        {
            get { return Canonical(Tokens); }
        }

        public static IMathTreeElement ParseTree(string mathMl)
        {
            try
            {
                return Parser.Parse(mathMl);
            }
            catch (Exception)
            {
                throw new NotSolvableException();
            }
        }

        public static Statement Read(string mathMl)
        {
            return Read(new[] { ParseTree(mathMl) });
        }

        public static Statement Read(IEnumerable<IMathTreeElement> elements)
        {
            var statement = new Statement();
            foreach (var element in elements)
            {
                ReadElement(element, statement.Tokens);
            }
            var side = new List<Token>();
            foreach (var token in statement.Tokens.Concat(new[] { new Token { Kind = TokenKinds.Operator, Text = "=" } }))
            {
                if (token.Kind == TokenKinds.Operator && token.Text == "=")
                {
                    statement.Sides.Add(ExpressionParser.Parse(side));
                    side = new List<Token>();
                }
                else
                {
                    side.Add(token);
                }
            }
            if (statement.Sides.Count > 2)
            {
                throw new NotSolvableException();
            }
            return statement;
        }

        static string Canonical(IEnumerable<Token> tokens)
        {
            return string.Join(" ", tokens.Select(t => t.Text));
        }

        static Token Atom(Expr expr, string name, params IMathTreeElement[] parts)
        {
            var texts = parts.Select(p =>
            {
                var tokens = new List<Token>();
                ReadElement(p, tokens);
                return Canonical(tokens);
            });
            return new Token { Kind = TokenKinds.Atom, Atom = expr, Text = name + "(" + string.Join(", ", texts) + ")" };
        }

        static Expr Sub(IMathTreeElement element)
        {
            var tokens = new List<Token>();
            ReadElement(element, tokens);
            return ExpressionParser.Parse(tokens);
        }

        static void ReadElement(IMathTreeElement element, List<Token> tokens)
        {
            if (element is SystemAnd)
            {
                throw new NotSolvableException();
            }
            if (element is Row row)
            {
                foreach (var child in row.Elements)
                {
                    ReadElement(child, tokens);
                }
            }
            else if (element is Leaf leaf)
            {
                ReadLeaf(leaf.Value, tokens);
            }
            else if (element is LeftParenthesis)
            {
                tokens.Add(new Token { Kind = TokenKinds.Open, Text = "(" });
            }
            else if (element is RightParenthesis)
            {
                tokens.Add(new Token { Kind = TokenKinds.Close, Text = ")" });
            }
            else if (element is Operation operation)
            {
                tokens.Add(new Token { Kind = TokenKinds.Operator, Text = OperatorText(operation.OperationType) });
            }
            else if (element is Fenced fenced)
            {
                tokens.Add(new Token { Kind = TokenKinds.Open, Text = "(" });
                ReadElement(fenced.Element, tokens);
                tokens.Add(new Token { Kind = TokenKinds.Close, Text = ")" });
            }
            else if (element is Fraction fraction)
            {
                tokens.Add(Atom(new FractionExpr { Numerator = Sub(fraction.Numerator), Denominator = Sub(fraction.Denominator) }, "frac", fraction.Numerator, fraction.Denominator));
            }
            else if (element is Power power)
            {
                tokens.Add(Atom(new PowerExpr { Base = Sub(power.Base), Exponent = Sub(power.Index) }, "pow", power.Base, power.Index));
            }
            else if (element is SquareMathRoot squareRoot)
            {
                tokens.Add(Atom(new RootExpr { Radicand = Sub(squareRoot.Radicand) }, "sqrt", squareRoot.Radicand));
            }
            else if (element is MathRoot root)
            {
                tokens.Add(Atom(new RootExpr { Radicand = Sub(root.Radicand), Index = Sub(root.Index) }, "root", root.Radicand, root.Index));
            }
            else
            {
                throw new NotSolvableException();
            }
        }

        static string OperatorText(OperationTypes type)
        {
            switch (type)
            {
                case OperationTypes.Plus:
                    return "+";
                case OperationTypes.Minus:
                    return "-";
                case OperationTypes.Dot:
                case OperationTypes.Star:
                case OperationTypes.TimesSign:
                    return "*";
                case OperationTypes.Division:
                    return "/";
                case OperationTypes.Equality:
                    return "=";
                default:
                    throw new NotSolvableException();
            }
        }

        /// <summary>
        /// Digits (with "." or "," as decimal separator) make numbers, each letter is a variable: "2x" is 2 times x.
        /// </summary>
        static void ReadLeaf(string value, List<Token> tokens)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new NotSolvableException();
            }
            string number = "";
            foreach (char c in value + " ")
            {
                if (char.IsDigit(c) || c == '.' || c == ',')
                {
                    number += c == ',' ? '.' : c;
                    continue;
                }
                if (number.Length > 0)
                {
                    if (!double.TryParse(number, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double v))
                    {
                        throw new NotSolvableException();
                    }
                    tokens.Add(new Token { Kind = TokenKinds.Number, Number = v, Text = v.ToString("R", CultureInfo.InvariantCulture) });
                    number = "";
                }
                if (char.IsLetter(c))
                {
                    tokens.Add(new Token { Kind = TokenKinds.Variable, Text = c.ToString() });
                }
                else if (!char.IsWhiteSpace(c))
                {
                    throw new NotSolvableException();
                }
            }
        }
    }

    /// <summary>
    /// Recursive descent: sum of products of signed primaries; a primary right after another one multiplies (2x, 2(x+1)),
    /// except a fraction of numbers right after a number, which adds to it as in a mixed number (2 1/2 is 5/2).
    /// </summary>
    class ExpressionParser
    {
        private readonly List<Token> _tokens;
        private int _position;

        ExpressionParser(List<Token> tokens)
        {
            _tokens = tokens;
        }

        public static Expr Parse(List<Token> tokens)
        {
            var parser = new ExpressionParser(tokens);
            Expr expr = parser.ParseSum();
            if (parser._position != tokens.Count)
            {
                throw new NotSolvableException();
            }
            return expr;
        }

        Token Peek
        {
            get { return _position < _tokens.Count ? _tokens[_position] : null; }
        }

        bool IsOperator(params string[] texts)
        {
            return Peek != null && Peek.Kind == TokenKinds.Operator && texts.Contains(Peek.Text);
        }

        Expr ParseSum()
        {
            var chain = new ChainExpr { IsSum = true };
            chain.Operators.Add('+');
            chain.Operands.Add(ParseProduct());
            while (IsOperator("+", "-"))
            {
                chain.Operators.Add(_tokens[_position++].Text[0]);
                chain.Operands.Add(ParseProduct());
            }
            return chain.Operands.Count == 1 ? chain.Operands[0] : chain;
        }

        Expr ParseProduct()
        {
            var chain = new ChainExpr { IsSum = false };
            chain.Operators.Add('*');
            chain.Operands.Add(ParseUnary());
            while (true)
            {
                if (IsOperator("*", "/"))
                {
                    chain.Operators.Add(_tokens[_position++].Text[0]);
                    chain.Operands.Add(ParseUnary());
                }
                else if (Peek != null && Peek.Kind != TokenKinds.Operator && Peek.Kind != TokenKinds.Close)
                {
                    Expr next = ParseUnary();
                    int last = chain.Operands.Count - 1;
                    if (chain.Operands[last] is NumberExpr && next is FractionExpr fraction && fraction.Numerator is NumberExpr && fraction.Denominator is NumberExpr)
                    {
                        chain.Operands[last] = new ChainExpr { IsSum = true, Operators = { '+', '+' }, Operands = { chain.Operands[last], next } };
                    }
                    else
                    {
                        chain.Operators.Add('*');
                        chain.Operands.Add(next);
                    }
                }
                else
                {
                    break;
                }
            }
            return chain.Operands.Count == 1 ? chain.Operands[0] : chain;
        }

        Expr ParseUnary()
        {
            if (IsOperator("-"))
            {
                _position++;
                return new NegateExpr { Operand = ParseUnary() };
            }
            if (IsOperator("+"))
            {
                _position++;
                return ParseUnary();
            }
            Token token = Peek;
            if (token == null)
            {
                throw new NotSolvableException();
            }
            _position++;
            switch (token.Kind)
            {
                case TokenKinds.Number:
                    return new NumberExpr { Value = token.Number };
                case TokenKinds.Variable:
                    return new VariableExpr { Name = token.Text };
                case TokenKinds.Atom:
                    return token.Atom;
                case TokenKinds.Open:
                    Expr inner = ParseSum();
                    if (Peek == null || Peek.Kind != TokenKinds.Close)
                    {
                        throw new NotSolvableException();
                    }
                    _position++;
                    return new GroupExpr { Inner = inner };
                default:
                    throw new NotSolvableException();
            }
        }
    }

    /// <summary>
    /// Evaluates to a*x + b, allowing one variable and only linear operations on it.
    /// </summary>
    class Evaluator
    {
        public string Variable;

        public static double Number(Expr expr)
        {
            var evaluator = new Evaluator();
            Linear value = evaluator.Evaluate(expr);
            if (evaluator.Variable != null)
            {
                throw new NotSolvableException();
            }
            return value.B;
        }

        public Linear Evaluate(Expr expr)
        {
            Linear result = EvaluateCore(expr);
            if (double.IsNaN(result.A) || double.IsInfinity(result.A) || double.IsNaN(result.B) || double.IsInfinity(result.B))
            {
                throw new NotSolvableException();
            }
            return result;
        }

        Linear EvaluateCore(Expr expr)
        {
            switch (expr)
            {
                case NumberExpr number:
                    return new Linear(0, number.Value);
                case VariableExpr variable:
                    if (Variable != null && Variable != variable.Name)
                    {
                        throw new NotSolvableException();
                    }
                    Variable = variable.Name;
                    return new Linear(1, 0);
                case NegateExpr negate:
                    Linear operand = Evaluate(negate.Operand);
                    return new Linear(-operand.A, -operand.B);
                case GroupExpr group:
                    return Evaluate(group.Inner);
                case FractionExpr fraction:
                    return Divide(Evaluate(fraction.Numerator), Evaluate(fraction.Denominator));
                case PowerExpr power:
                    Linear b = Evaluate(power.Base);
                    double e = Constant(Evaluate(power.Exponent));
                    if (b.A == 0)
                    {
                        return new Linear(0, Math.Pow(b.B, e));
                    }
                    if (e == 1)
                    {
                        return b;
                    }
                    throw new NotSolvableException();
                case RootExpr root:
                    double radicand = Constant(Evaluate(root.Radicand));
                    double index = root.Index == null ? 2 : Constant(Evaluate(root.Index));
                    if (radicand < 0 && index % 2 == 1)
                    {
                        return new Linear(0, -Math.Pow(-radicand, 1 / index));
                    }
                    return new Linear(0, Math.Pow(radicand, 1 / index));
                case ChainExpr chain:
                    Linear value = Evaluate(chain.Operands[0]);
                    if (chain.IsSum && chain.Operators[0] == '-')
                    {
                        value = new Linear(-value.A, -value.B);
                    }
                    for (int i = 1; i < chain.Operands.Count; i++)
                    {
                        Linear next = Evaluate(chain.Operands[i]);
                        switch (chain.Operators[i])
                        {
                            case '+':
                                value = new Linear(value.A + next.A, value.B + next.B);
                                break;
                            case '-':
                                value = new Linear(value.A - next.A, value.B - next.B);
                                break;
                            case '*':
                                value = Multiply(value, next);
                                break;
                            default:
                                value = Divide(value, next);
                                break;
                        }
                    }
                    return value;
                default:
                    throw new NotSolvableException();
            }
        }

        static double Constant(Linear value)
        {
            if (value.A != 0)
            {
                throw new NotSolvableException();
            }
            return value.B;
        }

        static Linear Multiply(Linear x, Linear y)
        {
            if (x.A != 0 && y.A != 0)
            {
                throw new NotSolvableException();
            }
            return new Linear(x.A * y.B + y.A * x.B, x.B * y.B);
        }

        static Linear Divide(Linear x, Linear y)
        {
            double divisor = Constant(y);
            if (divisor == 0)
            {
                throw new NotSolvableException();
            }
            return new Linear(x.A / divisor, x.B / divisor);
        }
    }

    /// <summary>
    /// Writes MathML in the dialect that 004's parser reads: no attributes, no namespaces, operators as their symbols.
    /// </summary>
    static class MathMl
    {
        public static string Mn(string text) { return "<mn>" + text + "</mn>"; }

        public static string Mi(string text) { return "<mi>" + text + "</mi>"; }

        public static string Mo(string text) { return "<mo>" + text + "</mo>"; }

        public static string Row(params string[] items) { return "<mrow>" + string.Concat(items) + "</mrow>"; }

        public static string Math(params string[] items) { return "<math>" + Row(items) + "</math>"; }

        public static string Frac(string numerator, string denominator) { return "<mfrac>" + numerator + denominator + "</mfrac>"; }

        public static string Number(double value)
        {
            return Mn(value.ToString("0.######", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A non-integer with a denominator up to 1000 is a fraction when exact; anything else a decimal.
        /// </summary>
        public static bool TryRational(double value, out long numerator, out long denominator)
        {
            for (denominator = 1; denominator <= 1000; denominator++)
            {
                double n = value * denominator;
                if (System.Math.Abs(n - System.Math.Round(n)) < 1e-9 && System.Math.Abs(n) < 1e15)
                {
                    numerator = (long)System.Math.Round(n);
                    return true;
                }
            }
            numerator = 0;
            return false;
        }

        public static bool IsInteger(double value)
        {
            return TryRational(value, out _, out long denominator) && denominator == 1;
        }

        public static string Positive(double value, bool exact)
        {
            if (TryRational(value, out long numerator, out long denominator))
            {
                if (denominator == 1)
                {
                    return Mn(numerator.ToString(CultureInfo.InvariantCulture));
                }
                if (exact)
                {
                    return Frac(Mn(numerator.ToString(CultureInfo.InvariantCulture)), Mn(denominator.ToString(CultureInfo.InvariantCulture)));
                }
            }
            return Number(value);
        }

        public static string Signed(double value, bool exact)
        {
            return value < 0 ? Mo("−") + Positive(-value, exact) : Positive(value, exact);
        }

        public static string Parenthesized(double value, bool exact)
        {
            return value < 0 ? Mo("(") + Signed(value, exact) + Mo(")") : Positive(value, exact);
        }

        /// <summary>
        /// k*x + m, e.g. "2x − 4", "−x", "3".
        /// </summary>
        public static string Linear(double k, double m, string variable, bool exact)
        {
            if (k == 0)
            {
                return Signed(m, exact);
            }
            string term = k == 1 ? Mi(variable) : k == -1 ? Mo("−") + Mi(variable) : Signed(k, exact) + Mi(variable);
            if (m == 0)
            {
                return term;
            }
            return term + (m < 0 ? Mo("−") : Mo("+")) + Positive(System.Math.Abs(m), exact);
        }

        public static string Doc(params string[] content)
        {
            return "<doc><p>" + string.Concat(content) + "</p></doc>";
        }
    }

    static class Solver
    {
        public const string Calculate = "calculate";
        public const string Decimal = "decimal";
        public const string Solve = "solve";
        public const string LeftSide = "left-side";

        static readonly Dictionary<string, string> ActionNames = new Dictionary<string, string>
        {
            { Calculate, "Calculate" },
            { Decimal, "Calculate as a decimal" },
            { Solve, "Solve the equation" },
            { LeftSide, "Move everything to the left side" },
        };

        /// <summary>
        /// The steps (input, a middle step, the result) of the statement; the middle step is left out where it would
        /// repeat its neighbour. Throws NotSolvableException for anything but a number expression or a linear equation.
        /// </summary>
        public static SolverResultDto Run(string mathMl, string actionCode)
        {
            Statement statement = Statement.Read(mathMl);
            string input = mathMl.StartsWith("<math>") ? mathMl : "<math>" + mathMl + "</math>";
            return statement.Sides.Count == 1 ? Expression(statement, input, actionCode) : Equation(statement, input, actionCode);
        }

        static SolverActionDto Action(string code)
        {
            return new SolverActionDto { Code = code, Name = ActionNames[code] };
        }

        static SolutionStepDto Step(string mathMl, string explanation, StepSequenceDto sequence = null)
        {
            return new SolutionStepDto
            {
                MathMl = mathMl,
                StepExplanation = new StepExplanationDto
                {
                    DocXml = explanation,
                    Sequences = sequence == null ? null : new[] { sequence }
                }
            };
        }

        static List<SolutionStepDto> Steps(Statement input, string inputMathMl, SolutionStepDto middle, SolutionStepDto result)
        {
            var steps = new List<SolutionStepDto> { new SolutionStepDto { MathMl = inputMathMl } };
            string resultCanon = CanonOf(result.MathMl);
            if (middle != null)
            {
                string middleCanon = CanonOf(middle.MathMl);
                if (middleCanon != input.Canon && middleCanon != resultCanon)
                {
                    steps.Add(middle);
                }
            }
            if (resultCanon != input.Canon)
            {
                steps.Add(result);
            }
            return steps;
        }

        public static string CanonOf(string mathMl)
        {
            try
            {
                return Statement.Read(mathMl).Canon;
            }
            catch (NotSolvableException)
            {
                return mathMl;
            }
        }

        static SolverResultDto Expression(Statement statement, string input, string actionCode)
        {
            Expr expr = statement.Sides[0];
            double value = Evaluator.Number(expr);
            bool twoWays = MathMl.TryRational(value, out _, out long denominator) && denominator != 1;
            string code = twoWays && actionCode == Decimal ? Decimal : Calculate;
            bool exact = code == Calculate;

            string middle = Shallow(expr, exact, out string middleText);
            string resultMathMl = MathMl.Math(MathMl.Signed(value, exact));
            var result = new SolverResultDto
            {
                Status = SolverResultStatusesDto.Success,
                SolutionFormat = SolutionFormats.Equality,
                Action = Action(code),
                Steps = Steps(statement, input,
                    middle == null ? null : Step(MathMl.Math(middle), MathMl.Doc(middleText)),
                    Step(resultMathMl, MathMl.Doc(exact ? "Calculate the value: " : "Calculate the value as a decimal: ", "<math>", MathMl.Row(MathMl.Signed(value, exact)), "</math>"))),
                AlternativeActions = twoWays ? new[] { Action(exact ? Decimal : Calculate) } : new SolverActionDto[0],
            };
            if (twoWays)
            {
                result.AlternativeResults = new[]
                {
                    new AlternativeSolverResultDto { Name = exact ? "Decimal form" : "Fraction", MathMl = MathMl.Math(MathMl.Signed(value, !exact)) }
                };
            }
            return result;
        }

        /// <summary>
        /// The top operation with each operand worked out, e.g. "12 + 3 × 4" gives "12 + 12"; null when there is none.
        /// </summary>
        static string Shallow(Expr expr, bool exact, out string explanation)
        {
            switch (expr)
            {
                case ChainExpr chain when chain.IsSum:
                    explanation = "Work out each term.";
                    string sum = "";
                    for (int i = 0; i < chain.Operands.Count; i++)
                    {
                        double v = Evaluator.Number(chain.Operands[i]) * (chain.Operators[i] == '-' ? -1 : 1);
                        sum += i == 0 ? MathMl.Signed(v, exact) : (v < 0 ? MathMl.Mo("−") : MathMl.Mo("+")) + MathMl.Positive(Math.Abs(v), exact);
                    }
                    return sum;
                case ChainExpr chain:
                    explanation = "Work out each factor.";
                    string product = "";
                    for (int i = 0; i < chain.Operands.Count; i++)
                    {
                        double v = Evaluator.Number(chain.Operands[i]);
                        product += i == 0 ? MathMl.Signed(v, exact) : MathMl.Mo(chain.Operators[i] == '*' ? "×" : ":") + MathMl.Parenthesized(v, exact);
                    }
                    return product;
                case FractionExpr fraction:
                    explanation = "Work out the numerator and the denominator.";
                    return MathMl.Frac(MathMl.Row(MathMl.Signed(Evaluator.Number(fraction.Numerator), exact)), MathMl.Row(MathMl.Signed(Evaluator.Number(fraction.Denominator), exact)));
                case PowerExpr power:
                    explanation = "Work out the base and the exponent.";
                    return "<msup>" + MathMl.Row(MathMl.Parenthesized(Evaluator.Number(power.Base), exact)) + MathMl.Row(MathMl.Signed(Evaluator.Number(power.Exponent), exact)) + "</msup>";
                case RootExpr root:
                    explanation = "Work out the number under the root.";
                    string radicand = MathMl.Row(MathMl.Signed(Evaluator.Number(root.Radicand), exact));
                    return root.Index == null ? "<msqrt>" + radicand + "</msqrt>" : "<mroot>" + radicand + MathMl.Row(MathMl.Signed(Evaluator.Number(root.Index), exact)) + "</mroot>";
                case NegateExpr negate:
                    explanation = "Work out the expression after the minus sign.";
                    return MathMl.Mo("−") + MathMl.Parenthesized(Evaluator.Number(negate.Operand), exact);
                default:
                    explanation = null;
                    return null;
            }
        }

        static SolverResultDto Equation(Statement statement, string input, string actionCode)
        {
            var evaluator = new Evaluator();
            Linear left = evaluator.Evaluate(statement.Sides[0]);
            Linear right = evaluator.Evaluate(statement.Sides[1]);
            string x = evaluator.Variable;
            if (x == null)
            {
                throw new NotSolvableException();
            }
            string code = actionCode == LeftSide ? LeftSide : Solve;
            double k = left.A - right.A;
            double m = right.B - left.B;

            SolutionStepDto middle = code == Solve
                ? Step(MathMl.Math(MathMl.Linear(k, 0, x, true), MathMl.Mo("="), MathMl.Signed(m, true)),
                    MathMl.Doc("Move the terms with ", "<b>" + x + "</b>", " to the left side and the numbers to the right side."))
                : Step(MathMl.Math(MathMl.Linear(k, -m, x, true), MathMl.Mo("="), MathMl.Mn("0")),
                    MathMl.Doc("Move all terms to the left side and collect like terms."));
            SolutionStepDto result;
            if (k == 0)
            {
                result = m == 0
                    ? Step(MathMl.Math(MathMl.Mi(x), MathMl.Mo("∈"), MathMl.Mi("ℝ")), MathMl.Doc("The equality holds for every ", "<b>" + x + "</b>", "."))
                    : Step(MathMl.Math(MathMl.Mi(x), MathMl.Mo("∈"), MathMl.Mi("∅")), MathMl.Doc("The equality holds for no ", "<b>" + x + "</b>", "."));
            }
            else
            {
                string answer = MathMl.Math(MathMl.Mi(x), MathMl.Mo("="), MathMl.Signed(m / k, true));
                var division = new StepSequenceDto
                {
                    Format = SequenceFormats.Equivalence,
                    Steps = new[]
                    {
                        new SolutionStepDto { MathMl = MathMl.Math(MathMl.Mi(x), MathMl.Mo("="), MathMl.Frac(MathMl.Row(MathMl.Signed(m, true)), MathMl.Row(MathMl.Signed(k, true)))) },
                        new SolutionStepDto { MathMl = answer }
                    }
                };
                result = k == 1
                    ? Step(answer, middle.StepExplanation.DocXml)
                    : Step(answer, MathMl.Doc("Divide both sides by ", "<math>", MathMl.Row(MathMl.Signed(k, true)), "</math>", "."), division);
            }
            var dto = new SolverResultDto
            {
                Status = SolverResultStatusesDto.Success,
                SolutionFormat = SolutionFormats.Equivalence,
                Action = Action(code),
                AlternativeActions = new[] { Action(code == Solve ? LeftSide : Solve) },
                Steps = Steps(statement, input, middle, result),
            };
            if (k != 0 && !MathMl.IsInteger(m / k))
            {
                dto.AlternativeResults = new[]
                {
                    new AlternativeSolverResultDto { Name = "Decimal form", MathMl = MathMl.Math(MathMl.Mi(x), MathMl.Mo("="), MathMl.Signed(m / k, false)) }
                };
            }
            return dto;
        }
    }
}
