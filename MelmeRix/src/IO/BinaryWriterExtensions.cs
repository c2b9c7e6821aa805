/*
 * Writes a boxed value to a BinaryWriter by testing its runtime type against each primitive, array
 * and string overload BinaryWriter offers and calling the matching Write; any other type raises
 * ArgumentException.
 */
#region

using System;
using System.IO;
using MelmeRix.Validation;

#endregion

namespace MelmeRix.IO
{
    /// <summary>
    ///     Extensions to the <see cref="BinaryWriter" /> class.
    /// </summary>
    public static class BinaryWriterExtensions
    {
        /// <summary>
        ///     Detects the actual type of data applicable for usage with the specified <see cref="BinaryWriter" />,
        ///     then delegates it to one of its <c>BinaryWriter.Write</c> methods.
        /// </summary>
        /// <param name="writer"> The writer to direct output to. </param>
        /// <param name="value"> The data to write. </param>
        public static void DetectActualTypeThenWrite(this BinaryWriter writer, object value)
        {
            ArgumentValidation.VerifyNotNull(writer, nameof(writer));
            // Null has no runtime type to test, so it is rejected before the type checks.
            ArgumentValidation.VerifyNotNull(value, nameof(value));

            // Checks run top to bottom and the first exact runtime-type match wins, so a boxed
            // long goes only to Write(long) and is never widened or narrowed.
            if (value is bool)
            {
                writer.Write((bool) value);
            }
            else if (value is byte)
            {
                writer.Write((byte) value);
            }
            else if (value is byte[])
            {
                // Byte and char arrays are written without a length prefix, so a reader must
                // already know the count.
                writer.Write((byte[]) value);
            }
            else if (value is char)
            {
                writer.Write((char) value);
            }
            else if (value is char[])
            {
                writer.Write((char[]) value);
            }
            else if (value is decimal)
            {
                writer.Write((decimal) value);
            }
            else if (value is double)
            {
                writer.Write((double) value);
            }
            else if (value is float)
            {
                writer.Write((float) value);
            }
            else if (value is int)
            {
                writer.Write((int) value);
            }
            else if (value is long)
            {
                writer.Write((long) value);
            }
            else if (value is sbyte)
            {
                writer.Write((sbyte) value);
            }
            else if (value is short)
            {
                writer.Write((short) value);
            }
            else if (value is string)
            {
                // Strings do get a length prefix, and their characters, like those of char and
                // char[], are encoded with the writer's encoding.
                writer.Write((string) value);
            }
            else if (value is uint)
            {
                writer.Write((uint) value);
            }
            else if (value is ulong)
            {
                writer.Write((ulong) value);
            }
            else if (value is ushort)
            {
                writer.Write((ushort) value);
            }
            else
            {
                // Types outside this list, such as DateTime or Guid, end here, and the message
                // names the full type that was passed.
                throw new ArgumentException(
                    $"The argument type '{value.GetType().FullName}' is not directly supported by BinaryWriter.", nameof(value));
            }
        }
    }
}
