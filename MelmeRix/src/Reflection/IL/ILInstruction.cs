/*
 * One decoded instruction of a method body: its opcode and its operand. Method tokens arrive
 * resolved to the method they name; other operands keep the value read from the IL stream.
 */
using System.Reflection.Emit;

namespace MelmeRix.Reflection.IL
{
    public sealed class ILInstruction
    {
        internal ILInstruction(OpCode code, object operand)
        {
            Code = code;
            Operand = operand;
        }

        public OpCode Code { get; }

        public object Operand { get; }
    }
}
