/*
 * Indexes decoded drawing instructions by feature reference. Point instructions accumulate in a
 * set per feature, while a line or text instruction replaces any earlier one for the same feature.
 */
using System.Collections.Generic;

namespace Quamero.Data.S100
{
    public class S100_DrawingInstructionsDataSet
    {
        public Dictionary<string, HashSet<S100_PointInstruction>> PointInstructions = new Dictionary<string, HashSet<S100_PointInstruction>>();
        public Dictionary<string, S100_LineInstruction> LineInstructions = new Dictionary<string, S100_LineInstruction>();
        public Dictionary<string, S100_TextInstruction> TextInstructions = new Dictionary<string, S100_TextInstruction>();

        /// <summary>
        /// A null FeatureReference makes the dictionary throw ArgumentNullException. An instance of
        /// the base type matches no branch and is ignored.
        /// </summary>
        public void Add(S100_DrawingInstruction instruction)
        {
            if(instruction is S100_PointInstruction pointInstruction)
            {
                if(PointInstructions.TryGetValue(pointInstruction.FeatureReference, out HashSet<S100_PointInstruction> instructionList))
                {
                    instructionList.Add(pointInstruction);
                }
                else
                {
                    var newList = new HashSet<S100_PointInstruction>() { pointInstruction };
                    PointInstructions[pointInstruction.FeatureReference] = newList;
                }
            }
            if(instruction is S100_LineInstruction lineInstruction)
            {
                // Last one wins: a second line instruction for the same feature replaces the
                // first.
                LineInstructions[lineInstruction.FeatureReference] = lineInstruction;
            }
            if(instruction is S100_TextInstruction textInstruction)
            {
                TextInstructions[textInstruction.FeatureReference] = textInstruction;
            }
        }
    }
}
