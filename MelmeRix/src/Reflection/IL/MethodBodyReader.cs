/*
 * Decodes the IL of a method body into a list of instructions. The opcode table is built once from
 * the static fields of System.Reflection.Emit.OpCodes: one-byte opcodes by their value, two-byte
 * opcodes (prefixed by 0xFE) by their second byte. Operand sizes follow the opcode's OperandType.
 * Method tokens (call, callvirt, ldftn, newobj, ...) are resolved against the method's module with
 * the generic arguments of its declaring type and of the method itself.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace MelmeRix.Reflection.IL
{
    /// <summary>
    /// The body is decoded once in the constructor; Instructions is never null.
    /// </summary>
    public sealed class MethodBodyReader
    {
        /// <summary>
        /// Indexed by the single opcode byte; slots with no opcode keep the default OpCode.
        /// </summary>
        private static readonly OpCode[] _OneByteOpCodes = new OpCode[0x100];
        /// <summary>
        /// Indexed by the byte that follows the 0xFE prefix.
        /// </summary>
        private static readonly OpCode[] _TwoByteOpCodes = new OpCode[0x100];

        static MethodBodyReader()
        {
            foreach (var field in typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                // Skips any public static field of OpCodes that does not hold an OpCode.
                if (!(field.GetValue(null) is OpCode code)) continue;

                // OpCode.Value is a short, so a two-byte value such as 0xFE01 is negative; the
                // cast to ushort keeps its bits, and value & 0xFF gives the second byte, 0x01.
                var value = (ushort)code.Value;
                if (code.Size == 1)
                {
                    _OneByteOpCodes[value] = code;
                }
                else
                {
                    _TwoByteOpCodes[value & 0xFF] = code;
                }
            }
        }

        public MethodBodyReader(MethodInfo method)
        {
            Body = method.GetMethodBody();
            // When GetMethodBody returns null, Instructions is an empty list rather than null.
            Instructions = Body == null ? new List<ILInstruction>() : Read(method, Body.GetILAsByteArray());
        }

        public MethodBody Body { get; }

        public IList<ILInstruction> Instructions { get; }

        private static List<ILInstruction> Read(MethodInfo method, byte[] il)
        {
            // Handed to ResolveMethod so that tokens naming generic parameters of the type or
            // method can be resolved; null when there are none.
            var typeArguments = method.DeclaringType != null && method.DeclaringType.IsGenericType ? method.DeclaringType.GetGenericArguments() : null;
            var methodArguments = method.IsGenericMethod ? method.GetGenericArguments() : null;

            var instructions = new List<ILInstruction>();
            var position = 0;

            while (position < il.Length)
            {
                // A 0xFE byte selects the two-byte table by the next byte; Size then steps past
                // one or two opcode bytes.
                var code = il[position] == 0xFE ? _TwoByteOpCodes[il[position + 1]] : _OneByteOpCodes[il[position]];
                position += code.Size;

                object operand;
                switch (code.OperandType)
                {
                    case OperandType.InlineNone:
                        operand = null;
                        break;
                    case OperandType.ShortInlineBrTarget:
                        // Branch offsets count from the end of the instruction, so the operand is
                        // stored as an absolute IL offset: an operand byte at position 10 holding
                        // -2 gives 10 + 1 - 2 = 9.
                        operand = position + 1 + (sbyte)il[position];
                        position += 1;
                        break;
                    case OperandType.ShortInlineI:
                        // Only ldc.i4.s takes a signed byte; other short inline integers keep the
                        // unsigned byte.
                        operand = code == OpCodes.Ldc_I4_S ? (object)(sbyte)il[position] : il[position];
                        position += 1;
                        break;
                    case OperandType.ShortInlineVar:
                        operand = il[position];
                        position += 1;
                        break;
                    case OperandType.InlineVar:
                        operand = BitConverter.ToUInt16(il, position);
                        position += 2;
                        break;
                    case OperandType.InlineBrTarget:
                        // position + 4 is the end of the instruction, the base of the relative
                        // offset.
                        operand = position + 4 + BitConverter.ToInt32(il, position);
                        position += 4;
                        break;
                    case OperandType.InlineMethod:
                        // Yields the called or referenced MethodBase instead of the raw token.
                        operand = method.Module.ResolveMethod(BitConverter.ToInt32(il, position), typeArguments, methodArguments);
                        position += 4;
                        break;
                    case OperandType.ShortInlineR:
                        operand = BitConverter.ToSingle(il, position);
                        position += 4;
                        break;
                    case OperandType.InlineI8:
                        operand = BitConverter.ToInt64(il, position);
                        position += 8;
                        break;
                    case OperandType.InlineR:
                        operand = BitConverter.ToDouble(il, position);
                        position += 8;
                        break;
                    case OperandType.InlineSwitch:
                        // A switch holds a count n, then n four-byte offsets, all relative to the
                        // end of the whole instruction.
                        var count = BitConverter.ToInt32(il, position);
                        position += 4;
                        var targets = new int[count];
                        for (var i = 0; i < count; i++)
                        {
                            // With the count read and position at 20, n = 2 puts the end at 28, so
                            // each target is 28 plus its offset.
                            targets[i] = position + 4 * count + BitConverter.ToInt32(il, position + 4 * i);
                        }
                        position += 4 * count;
                        operand = targets;
                        break;
                    default:
                        // InlineI and the tokens of fields, types, strings and signatures.
                        operand = BitConverter.ToInt32(il, position);
                        position += 4;
                        break;
                }

                // Instructions are kept in IL order; branch operands are offsets into the IL, not
                // indexes into this list.
                instructions.Add(new ILInstruction(code, operand));
            }

            return instructions;
        }
    }
}
