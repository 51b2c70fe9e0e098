/*
 * Matches one instruction by its opcode alone, ignoring the operand; CILPatternsMatcher applies a
 * row of these to consecutive instructions.
 */
using Mono.Cecil.Cil;

namespace Patterns4Net.Core.CecilExtensions.CILPatternsMatching
{
    public class OpCodeInstructionMatcher
    {
        private readonly OpCode opCode;

        public OpCodeInstructionMatcher(OpCode opCode)
        {
            this.opCode = opCode;
        }

        public bool Matches(Instruction instruction)
        {
            return instruction.OpCode == opCode;
        }
    }
}
