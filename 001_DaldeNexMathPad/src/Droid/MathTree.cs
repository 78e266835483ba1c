using DaldeNex.ServiceContract;
using Mathematics.MathEditor.Core;
using System;
using MathEditor = Mathematics.MathEditor;

namespace DaldeNex.MathPad.Droid
{
    /// <summary>
    /// Converts between math trees, MathML and solver steps.
    /// </summary>
    static class MathTree
    {
        private static readonly MathMLParser MathMlParser = new MathMLParser();

        /// <summary>
        /// Returns null for a null tree; save failures are logged and then rethrown.
        /// </summary>
        public static string SaveMathMl(MathEditor.Core.IMathTreeElement mathTree)
        {
            try
            {
                if (mathTree == null)
                    return null;
                return mathTree.SaveMathMl(true);
            }
            catch (Exception ex)
            {
                Analytics.OnException("Unable to save MathTree as MathML.", ex);
                throw;
            }
        }

        /// <summary>
        /// Null or empty MathML gives null instead of parsing.
        /// </summary>
        public static MathEditor.Core.IMathTreeElement ParseMathMl(string mathMl)
        {
            if (string.IsNullOrEmpty(mathMl))
                return null;
            return MathMlParser.Parse(mathMl);
        }

        /// <summary>
        /// Converts the solver result to operation type.
        /// </summary>
        public static OperationTypes GetOperationType(SolverResultDto solverResult)
        {
            //NOTE: Return the word "Equals" by default
            var result = OperationTypes.Equality;
            // Equivalence results use "⇔" between steps; all others use "=".
            if (solverResult.SolutionFormat == SolutionFormats.Equivalence)
            {
                result = OperationTypes.Equivalence;
            }
            return result;
        }

        public static OperationTypes GetOperationType(SequenceFormats? sequenceFormat)
        {
            var result = OperationTypes.Equality;
            if (sequenceFormat == SequenceFormats.Equivalence)
            {
                result = OperationTypes.Equivalence;
            }
            return result;
        }

        /// <summary>
        /// Steps interleaved with operators: n steps give 2n-1 elements, with no operator after the
        /// last one.
        /// </summary>
        public static MathEditor.Core.Row StepsToMathTree(SolutionStepDto[] steps, OperationTypes operationType)
        {
            //NOTE: We combine math trees representing solution steps into a single math tree.
            //NOTE: Operators between steps are either single > operators, or double >> operators.
            //      Single operators are used when the student can typically perform the next step in their head,...
            //      ...and double >> operators are used when intermediate steps are necessary between two steps.

            var mathTreeElement = new MathEditor.Core.Row();
            for (int i = 0; i < steps.Length; i++)
            {
                var solutionStep = steps[i];
                var mathTree = MathTree.ParseMathMl(solutionStep.MathMl);
                mathTreeElement.Elements.Add(mathTree);

                if (i != steps.Length - 1)
                {
                    var nextSolutionStep = steps[i + 1];

                    var operation = new Operation(operationType);
                    // The explanation is taken from the next step and attached to the operator
                    // leading into it.
                    if (nextSolutionStep.StepExplanation != null && nextSolutionStep.StepExplanation.IsSupported())
                    {
                        operation.Properties.Add("Explanation", new SolutionExplanation(solutionStep, nextSolutionStep, operationType));
                    }
                    mathTreeElement.Elements.Add(operation);
                }
            }
            return mathTreeElement;
        }
    }
}
