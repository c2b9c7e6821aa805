#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MelmeRix.Linq;
using MelmeRix.Validation;

#endregion

namespace MelmeRix.IO
{
    /// <summary>
    ///     Extensions to the <see cref="File" /> class.
    /// </summary>
    public static class FileEx
    {
        /// <summary>
        ///     Creates an empty file at a specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        public static void CreateEmptyFile(string path)
        {
            File.Create(path).Dispose();
        }

        /// <summary>
        ///     Creates an empty file at a specified path,
        ///     if the path hasn't exists.
        /// </summary>
        /// <param name="path">The path.</param>
        public static void CreateEmptyFileIfNotExists(string path)
        {
            if (!File.Exists(path)) CreateEmptyFile(path);
        }

        /// <summary>
        ///     Copies a file from one path to another.
        /// </summary>
        /// <param name="sourcePath">The source path.</param>
        /// <param name="destinationPath">The destination path.</param>
        /// <param name="overwrite">If the file should be overwritten, if it exists.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="progress">The progress.</param>
        /// <returns>
        ///     A <see cref="Task" />.
        /// </returns>
        public static async Task CopyAsync(string sourcePath, string destinationPath,
            bool overwrite = false, CancellationToken cancellationToken = default, IProgress<double> progress = null)
        {
            using (var infile = new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.Read, BufferSize, true))
            using (var outfile = new FileStream(destinationPath, overwrite ? FileMode.Create : FileMode.CreateNew,
                FileAccess.Write, FileShare.Write, BufferSize, true))
            {
                if (progress != null)
                    await infile.CopyToAsync(outfile, cancellationToken, new Progress<float>(x => progress.Report(x)));
                else
                    await infile.CopyToAsync(outfile, BufferSize, cancellationToken);
            }
        }

        /// <summary>
        ///     Reads all bytes from a file without exceeding memory limits.
        /// </summary>
        /// <param name="path"> The path of the file to read. </param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        ///     The bytes which represent the file.
        /// </returns>
        public static async Task<byte[]> ReadAllBytesAsync(string path, CancellationToken cancellationToken = default)
        {
            ArgumentValidation.VerifyNotNullOrWhiteSpace(path, nameof(path));

            using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read,
                BufferSize, true))
            {
                int index = 0, value;
                var count = fileStream.Length;
                if (count > int.MaxValue)
                    return File.ReadAllBytes(path);

                var intCount = (int) count;
                var result = new byte[intCount];
                while (intCount > 0)
                {
                    value = await fileStream.ReadAsync(result, index, intCount, cancellationToken);
                    if (value == 0)
                        Hacks.System.IO.__Error.EndOfFile();

                    index += value;
                    intCount -= value;
                }
                return result;
            }
        }

        /// <summary>
        ///     Writes all bytes to a file without exceeding memory limits.
        /// </summary>
        /// <param name="path"> The path of the file to read. </param>
        /// <param name="bytes"> The bytes to write. </param>
        /// <param name="cancellationToken"> The cancellation token. </param>
        /// <returns>
        ///     A <see cref="Task" />.
        /// </returns>
        public static async Task WriteAllBytesAsync(string path, byte[] bytes,
            CancellationToken cancellationToken = default)
        {
            ArgumentValidation.VerifyNotNullOrWhiteSpace(path, nameof(path));
            ArgumentValidation.VerifyNotNull(bytes, nameof(bytes));

            using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read,
                BufferSize, true))
            {
                await fileStream.WriteAsync(bytes, 0, bytes.Length, cancellationToken);
            }
        }

        /// <summary>
        ///     Writes all lines to file without exceeding memory limits.
        /// </summary>
        /// <param name="path"> The path of the file to read. </param>
        /// <param name="lines"> The lines to write. </param>
        /// <param name="encoding">The encoding.</param>
        /// <param name="cancellationToken"> The cancellation token. </param>
        /// <param name="progress"> The progress. </param>
        /// <returns>
        ///     A <see cref="Task" />.
        /// </returns>
        public static async Task WriteAllLinesAsync(string path, IEnumerable<string> lines,
            Encoding encoding = null, CancellationToken cancellationToken = default, IProgress<int> progress = null)
        {
            ArgumentValidation.VerifyNotNullOrWhiteSpace(path, nameof(path));
            ArgumentValidation.VerifyNotNull(lines, nameof(lines));

            if (encoding == null) encoding = Utf8NoBomEncoding.Value;

            var newLine = encoding.GetBytes(Environment.NewLine);

            using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read,
                BufferSize, true))
            {
                await lines.ApplySequentialAsync(async line =>
                {
                    var bytes = encoding.GetBytes(line);
                    await fileStream.WriteAsync(bytes, 0, bytes.Length, cancellationToken);
                    await fileStream.WriteAsync(newLine, 0, newLine.Length, cancellationToken);
                }, cancellationToken, progress);
            }
        }

        /// <summary>
        ///     Appends to file without exceeding memory limits.
        /// </summary>
        /// <param name="path"> The path of the file to read. </param>
        /// <param name="lines"> The lines to write. </param>
        /// <param name="encoding">The encoding.</param>
        /// <param name="cancellationToken"> The cancellation token. </param>
        /// <param name="progress"> The progress. </param>
        /// <returns>
        ///     A <see cref="Task" />.
        /// </returns>
        public static async Task AppendAllLinesAsync(string path, IEnumerable<string> lines,
            Encoding encoding = null, CancellationToken cancellationToken = default, IProgress<int> progress = null)
        {
            ArgumentValidation.VerifyNotNullOrWhiteSpace(path, nameof(path));
            ArgumentValidation.VerifyNotNull(lines, nameof(lines));

            if (encoding == null) encoding = Utf8NoBomEncoding.Value;

            var newLine = encoding.GetBytes(Environment.NewLine);

            using (var fileStream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.Read,
                BufferSize, true))
            {
                await lines.ApplySequentialAsync(async line =>
                {
                    var bytes = encoding.GetBytes(line);
                    await fileStream.WriteAsync(bytes, 0, bytes.Length, cancellationToken);
                    await fileStream.WriteAsync(newLine, 0, newLine.Length, cancellationToken);
                }, cancellationToken, progress);
            }
        }

        /// <summary>
        ///     Writes all lines to file without exceeding memory limits.
        /// </summary>
        /// <param name="path"> The path of the file to read. </param>
        /// <param name="text"> The text to write. </param>
        /// <param name="encoding">The encoding.</param>
        /// <param name="cancellationToken"> The cancellation token. </param>
        /// <returns>
        ///     A <see cref="Task" />.
        /// </returns>
        public static async Task WriteAllTextAsync(string path, string text, Encoding encoding = null,
            CancellationToken cancellationToken = default)
        {
            ArgumentValidation.VerifyNotNullOrWhiteSpace(path, nameof(path));
            ArgumentValidation.VerifyNotNull(text, nameof(text));

            if (encoding == null) encoding = Utf8NoBomEncoding.Value;

            var bytes = encoding.GetBytes(text);
            using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read,
                BufferSize, true))
            {
                await fileStream.WriteAsync(bytes, 0, bytes.Length, cancellationToken);
            }
        }

        /// <summary>
        ///     Appends to file without exceeding memory limits.
        /// </summary>
        /// <param name="path"> The path of the file to read. </param>
        /// <param name="text"> The text to write. </param>
        /// <param name="encoding">The encoding.</param>
        /// <param name="cancellationToken"> The cancellation token. </param>
        /// <returns>
        ///     A <see cref="Task" />.
        /// </returns>
        public static async Task AppendAllTextAsync(string path, string text, Encoding encoding = null,
            CancellationToken cancellationToken = default)
        {
            ArgumentValidation.VerifyNotNullOrWhiteSpace(path, nameof(path));
            ArgumentValidation.VerifyNotNull(text, nameof(text));

            if (encoding == null) encoding = Utf8NoBomEncoding.Value;

            var bytes = encoding.GetBytes(text);
            using (var fileStream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.Read, BufferSize, true))
            {
                await fileStream.WriteAsync(bytes, 0, bytes.Length, cancellationToken);
            }
        }

        private const int BufferSize = 4096;

        private static readonly Lazy<UTF8Encoding> Utf8NoBomEncoding = new Lazy<UTF8Encoding>(() => new UTF8Encoding(false, true));
    }
}
