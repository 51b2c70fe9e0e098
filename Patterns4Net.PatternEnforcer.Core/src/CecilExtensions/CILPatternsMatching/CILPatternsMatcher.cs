using Mono.Cecil.Cil;

namespace Patterns4Net.Core.CecilExtensions.CILPatternsMatching
{
    /// <summary>
    /// Matches a run of instructions: the given one and those after it must match the matchers in
    /// order.
    /// </summary>
    public class CILPatternsMatcher
    {
        private readonly OpCodeInstructionMatcher[] matchers;

        public CILPatternsMatcher(params OpCodeInstructionMatcher[] matchers)
        {
            this.matchers = matchers;
        }

        public bool Matches(Instruction instruction)
        {
            foreach (var matcher in matchers)
            {
                if (instruction == null || !matcher.Matches(instruction))
                    return false;

                instruction = instruction.Next;
            }

            return true;
        }
    }
}
