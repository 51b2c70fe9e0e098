using Mono.Cecil;
using Mono.Cecil.Cil;

namespace Patterns4Net.Core.CecilExtensions
{
    public static class CecilExtensions
    {
        public static bool IsVoid(this MethodReturnType returnType)
        {
            return returnType.ReturnType.MetadataType == MetadataType.Void;
        }

        /// <summary>
        /// Only call and callvirt: their operand is always a MethodReference.
        /// </summary>
        public static bool IsCallInstruction(this Instruction instruction)
        {
            return instruction.OpCode == OpCodes.Call || instruction.OpCode == OpCodes.Callvirt;
        }
    }
}
