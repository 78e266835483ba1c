// Stand-in for the app's backend: training. Problems are made per type and level; answers are checked against the
// stored problem with the stand-in solver.
using System;
using System.Collections.Generic;
using System.Linq;
using DaldeNex.ServiceContract;
using Mathematics.Knowledges;
using Mathematics.MathEditor.Core;

namespace EduServer
{
    /// <summary>
    /// Builds random problems as MathML and judges a submitted row by what it means. Linear
    /// equations are built around a chosen integer x from -5 to 10 (x + b, k·x + m, or k·x + m
    /// against c·x + d with d worked out from x), so each one has that integer root. Hard
    /// arithmetic divides a multiple of its divisor, which gives an integer quotient. An answer
    /// with the task's value is final when it is bare, a step to keep solving when it has fewer
    /// tokens than the task, and useless otherwise. Only a problem's first final answer is counted
    /// on the store.
    /// </summary>
    static class Training
    {
        public const string Arithmetic = "Arithmetic";
        public const string LinearEquations = "LinearEquations";

        /// <summary>
        /// A correct answer after every this many solved problems of a type suggests the type's next one.
        /// </summary>
        const int SuggestEvery = 5;

        public static readonly MathProblemTypeDto[] Types =
        {
            new MathProblemTypeDto { Type = Arithmetic, Name = "Arithmetic", SolutionFormat = SolutionFormats.Equality, NextProblemTypes = new[] { LinearEquations } },
            new MathProblemTypeDto { Type = LinearEquations, Name = "Linear equations", SolutionFormat = SolutionFormats.Equivalence, NextProblemTypes = new string[0] },
        };

        public static readonly MathProblemExampleDto[] Examples =
        {
            new MathProblemExampleDto { Type = Arithmetic, MathMl = MathMl.Math(MathMl.Mn("12"), MathMl.Mo("+"), MathMl.Mn("3"), MathMl.Mo("×"), MathMl.Mn("4")) },
            new MathProblemExampleDto { Type = Arithmetic, MathMl = MathMl.Math(MathMl.Frac(MathMl.Mn("1"), MathMl.Mn("2")), MathMl.Mo("+"), MathMl.Frac(MathMl.Mn("1"), MathMl.Mn("3"))) },
            new MathProblemExampleDto { Type = Arithmetic, MathMl = MathMl.Math("<msup>" + MathMl.Mn("2") + MathMl.Mn("3") + "</msup>", MathMl.Mo("−"), "<msqrt>" + MathMl.Mn("16") + "</msqrt>") },
            new MathProblemExampleDto { Type = LinearEquations, MathMl = MathMl.Math(MathMl.Mn("2"), MathMl.Mi("x"), MathMl.Mo("+"), MathMl.Mn("3"), MathMl.Mo("="), MathMl.Mn("7")) },
            new MathProblemExampleDto { Type = LinearEquations, MathMl = MathMl.Math(MathMl.Mn("5"), MathMl.Mi("x"), MathMl.Mo("−"), MathMl.Mn("2"), MathMl.Mo("="), MathMl.Mn("3"), MathMl.Mi("x"), MathMl.Mo("+"), MathMl.Mn("8")) },
        };

        static readonly Random Random = new Random();

        static int Next(int min, int max)
        {
            lock (Random)
            {
                return Random.Next(min, max + 1);
            }
        }

        static string N(int value)
        {
            return MathMl.Mn(value.ToString());
        }

        /// <summary>
        /// k*x + m (k > 0) as the core saves it typed on the keyboard: a coefficient and x are one leaf, saved as a row.
        /// </summary>
        static string TypedLinear(int k, int m)
        {
            string term = k == 1 ? MathMl.Mi("x") : MathMl.Row(N(k), MathMl.Mi("x"));
            return m == 0 ? term : term + MathMl.Mo(m < 0 ? "−" : "+") + N(Math.Abs(m));
        }

        /// <summary>
        /// Products use the app keyboard's sign (·) and terms in x the core's shape, so that a problem typed again
        /// reads as the same MathML.
        /// </summary>
        public static string MakeProblem(string type, DifficultyLevelsDto level)
        {
            if (type == Arithmetic)
            {
                if (level <= DifficultyLevelsDto.Easy)
                {
                    int a = Next(5, 20), b = Next(1, a);
                    return MathMl.Math(N(a), MathMl.Mo(Next(0, 1) == 0 ? "+" : "−"), N(b));
                }
                if (level < DifficultyLevelsDto.Hard)
                {
                    return MathMl.Math(N(Next(1, 20)), MathMl.Mo(Next(0, 1) == 0 ? "+" : "−"), N(Next(2, 9)), MathMl.Mo("·"), N(Next(2, 9)));
                }
                int e = Next(2, 5);
                return MathMl.Math(MathMl.Mo("("), N(Next(1, 9)), MathMl.Mo("+"), N(Next(1, 9)), MathMl.Mo(")"), MathMl.Mo("·"), N(Next(2, 6)),
                    MathMl.Mo("−"), N(e * Next(2, 9)), MathMl.Mo(":"), N(e));
            }
            int x = Next(-5, 10);
            if (level <= DifficultyLevelsDto.Easy)
            {
                int b = Next(1, 15);
                return MathMl.Math(MathMl.Mi("x"), MathMl.Mo("+"), N(b), MathMl.Mo("="), MathMl.Signed(x + b, true));
            }
            int k = Next(2, 9), m = Next(1, 15);
            if (level < DifficultyLevelsDto.Hard)
            {
                return MathMl.Math(TypedLinear(k, m), MathMl.Mo("="), MathMl.Signed(k * x + m, true));
            }
            int c = Next(1, k - 1);
            int d = k * x + m - c * x;
            return MathMl.Math(TypedLinear(k, m), MathMl.Mo("="), TypedLinear(c, d));
        }

        /// <summary>
        /// The app sends "PROBLEM op ANSWER" in one row; the answer is what follows the problem's elements and the operator.
        /// </summary>
        public static CheckerResultDto Check(Store store, StoredProblem problem, string mathMl)
        {
            var result = new CheckerResultDto();
            IMathTreeElement problemTree = Statement.ParseTree(problem.MathMl);
            int problemCount = problemTree is Row problemRow ? problemRow.Elements.Count : 1;
            Row row = Statement.ParseTree(mathMl) as Row;
            if (row == null || row.Elements.Count <= problemCount + 1)
            {
                return result;
            }
            Statement answer;
            try
            {
                answer = Statement.Read(row.Elements.Skip(problemCount + 1));
            }
            catch (NotSolvableException)
            {
                return result;
            }
            Statement task = Statement.Read(problem.MathMl);
            SolverResultDto solution = Solver.Run(problem.MathMl, null);
            string recommended = solution.Steps.Count() > 2 ? Solver.CanonOf(solution.Steps.ElementAt(1).MathMl) : null;
            if (!SameMeaning(task, answer, out bool final))
            {
                return result;
            }
            if (final)
            {
                result.Correct = true;
                if (!problem.Solved)
                {
                    problem.Solved = true;
                    store.CountSolved(problem.User, problem.Type);
                    string next = Types.First(t => t.Type == problem.Type).NextProblemTypes.FirstOrDefault();
                    if (next != null && problem.User.Solved[problem.Type] % SuggestEvery == 0)
                    {
                        result.SuggestedMathProblemTypeConfig = new MathProblemTypeConfigDto { Type = next, Level = problem.Level };
                    }
                }
            }
            else if (answer.Tokens.Count < task.Tokens.Count)
            {
                result.KeepSolving = true;
                result.MatchesRecommendedSolution = answer.Canon == recommended;
            }
            else
            {
                result.UselessSolution = true;
            }
            return result;
        }

        /// <summary>
        /// True when the answer has the task's value (or the equation's solutions); final when it is the bare result
        /// (a number, or "x = number").
        /// </summary>
        static bool SameMeaning(Statement task, Statement answer, out bool final)
        {
            final = false;
            try
            {
                if (task.Sides.Count == 1)
                {
                    double value = Evaluator.Number(task.Sides[0]);
                    if (answer.Sides.Count != 1 || Math.Abs(Evaluator.Number(answer.Sides[0]) - value) > 1e-9)
                    {
                        return false;
                    }
                    final = answer.Canon == Solver.CanonOf(MathMl.Math(MathMl.Signed(value, true)))
                        || answer.Canon == Solver.CanonOf(MathMl.Math(MathMl.Signed(value, false)));
                    return true;
                }
                var evaluator = new Evaluator();
                Linear left = evaluator.Evaluate(task.Sides[0]);
                Linear right = evaluator.Evaluate(task.Sides[1]);
                double x = (right.B - left.B) / (left.A - right.A);
                if (answer.Sides.Count == 1)
                {
                    final = Math.Abs(Evaluator.Number(answer.Sides[0]) - x) < 1e-9;
                    return final;
                }
                var answerEvaluator = new Evaluator { Variable = evaluator.Variable };
                Linear answerLeft = answerEvaluator.Evaluate(answer.Sides[0]);
                Linear answerRight = answerEvaluator.Evaluate(answer.Sides[1]);
                double k = answerLeft.A - answerRight.A;
                if (k == 0 || Math.Abs((answerRight.B - answerLeft.B) / k - x) > 1e-9)
                {
                    return false;
                }
                final = answer.Tokens.Count(t => t.Kind == TokenKinds.Variable) == 1
                    && (answer.Sides[0] is VariableExpr || answer.Sides[1] is VariableExpr)
                    && answer.Tokens.All(t => t.Kind != TokenKinds.Operator || t.Text == "=" || t.Text == "-");
                return true;
            }
            catch (NotSolvableException)
            {
                return false;
            }
        }

        /// <summary>
        /// The next step for the given step (or problem), or the answer when the next step is the last.
        /// </summary>
        public static MathHelpDto Help(string mathMl)
        {
            SolverResultDto solution;
            try
            {
                solution = Solver.Run(mathMl, null);
            }
            catch (NotSolvableException)
            {
                return new MathHelpDto();
            }
            var steps = solution.Steps.ToList();
            if (steps.Count > 2)
            {
                return new MathHelpDto { MathMl = steps[1].MathMl, IsAnswer = false };
            }
            return new MathHelpDto { MathMl = steps.Last().MathMl, IsAnswer = true };
        }

        public static RatingDto Rating(User user, string type)
        {
            int solved = user.Solved.GetValueOrDefault(type);
            return new RatingDto { ProblemType = type, Rating = solved * 10, Stars = Math.Min(5, solved / 3) };
        }
    }
}
