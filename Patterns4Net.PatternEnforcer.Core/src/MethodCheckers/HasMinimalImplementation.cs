/*
 * Decides whether a method body is simple enough to count as a minimal implementation. A void
 * method is matched on its first instruction against a single `ret` opcode pattern. A non-void
 * method first has any leading Code Contracts `Requires` preconditions cut off. It is then
 * rejected if what remains holds any opcode from a fixed list of conditional branches, argument
 * loads and stores, arithmetic and bitwise operations. `Check` turns that verdict into a
 * `CheckerResult`, paired with an error naming the method and its declaring type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Patterns4Net.Core.CecilExtensions;
using Patterns4Net.Core.CecilExtensions.CILPatternsMatching;
using Patterns4Net.PatternEnforcer.Core;

namespace Patterns4Net.PatternEnforcer.Core.MethodCheckers
{
    public class HasMinimalImplementation : IChecker<MethodDefinition>
    {
        /// <summary>
        /// The error is built on every call, whether or not the method passes, and is handed to
        /// `CreateSimpleResult` together with the verdict from `IsValid`.
        /// </summary>
        public CheckerResult Check(MethodDefinition method)
        {
            var message =
                string.Format("The body of method {0} in class {1} seems to be too complex.", method.Name,
                              method.DeclaringType.Name);

            var error = new CheckerError(message);

            return CheckerResult.CreateSimpleResult(IsValid(method), error);
        }

        private static bool IsValid(MethodDefinition method)
        {
            // Void methods skip the opcode list entirely: only the first instruction is matched
            // against `ret`. `First()` throws `InvalidOperationException` when the body has no
            // instructions.
            if (method.MethodReturnType.IsVoid())
            {
                var matcher = new CILPatternsMatcher(new OpCodeInstructionMatcher(OpCodes.Ret));
                return matcher.Matches(method.Body.Instructions.First());
            }

            // Any one of these opcodes makes the body too complex. For example, `return 42;`
            // compiled as `ldc.i4.s 42; ret` contains none of them and passes. `return a + b;`
            // fails because it uses `ldarg` and `add`. Unconditional branches and comparison
            // opcodes are not in the list.
            var notAllowedInstructions = new[]
                                             {
                                                 OpCodes.Break,
                                                 OpCodes.Brfalse,
                                                 OpCodes.Brfalse_S,
                                                 OpCodes.Brtrue,
                                                 OpCodes.Brtrue_S,
                                                 OpCodes.Ldarg,
                                                 OpCodes.Ldarg_0,
                                                 OpCodes.Ldarg_1,
                                                 OpCodes.Ldarg_2,
                                                 OpCodes.Ldarg_3,
                                                 OpCodes.Ldarg_S,
                                                 OpCodes.Ldarga,
                                                 OpCodes.Ldarga_S,
                                                 OpCodes.Starg,
                                                 OpCodes.Starg_S,
                                                 OpCodes.Add,
                                                 OpCodes.Add_Ovf,
                                                 OpCodes.Add_Ovf_Un,
                                                 OpCodes.Sub,
                                                 OpCodes.Sub_Ovf,
                                                 OpCodes.Sub_Ovf_Un,
                                                 OpCodes.Mul,
                                                 OpCodes.Mul_Ovf,
                                                 OpCodes.Mul_Ovf_Un,
                                                 OpCodes.Div,
                                                 OpCodes.Div_Un,
                                                 OpCodes.Not,
                                                 OpCodes.And,
                                                 OpCodes.Or,
                                                 OpCodes.Neg,
                                                 OpCodes.Shl,
                                                 OpCodes.Shr
                                             };

            // Preconditions are stripped before the scan, so that the argument loads and branches
            // in `Contract.Requires(arg != null)` do not count against the body.
            return !ContainsForbiddenInstruction(RemoveContractPreconditions(method), notAllowedInstructions);
        }

        private static bool ContainsForbiddenInstruction(IEnumerable<Instruction> instructions, OpCode[] forbidden)
        {
            // For each instruction, the whole forbidden array is scanned by equality on `OpCode`;
            // `Any` stops at the first match.
            return instructions.Any(i => forbidden.Any(notAllowed => notAllowed == i.OpCode));
        }

        /// <summary>
        /// Copying into a new `List` keeps `RemoveRange` from changing the method's own instruction
        /// collection. A call counts as a precondition when its target's declaring type full name
        /// starts with `System.Diagnostics.Contracts` and the method is named `Requires`. Example:
        /// `[ldarg.1, ldnull, cgt.un, call Requires, ldc.i4.1, ret]` has its last `Requires` at
        /// index 3, so four instructions are removed, leaving `[ldc.i4.1, ret]`.
        /// </summary>
        private static IEnumerable<Instruction> RemoveContractPreconditions(MethodDefinition method)
        {
            var instructions = new List<Instruction>(method.Body.Instructions);
            var lastRequire =
                instructions.LastOrDefault(
                                           i =>
                                           i.IsCallInstruction() &&
                                           ((MethodReference)i.Operand).DeclaringType.FullName.StartsWith(
                                                "System.Diagnostics.Contracts") &&
                                           ((MethodReference)i.Operand).Name == "Requires");

            // With no `Requires` call, `lastRequire` is null and every instruction is kept for the
            // scan.
            if (lastRequire != null) instructions.RemoveRange(0, instructions.LastIndexOf(lastRequire) + 1);

            return instructions;
        }
    }
}
