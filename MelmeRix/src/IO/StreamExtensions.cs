#region

using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MelmeRix.Validation;

#endregion

namespace MelmeRix.IO
{
    /// <summary>
    ///     Extensions to the <see cref="Stream" /> class.
    /// </summary>
    public static class StreamExtensions
    {
        /// <summary>
        ///     Returns a <see cref="MemoryStream" /> representation of a <see cref="Stream" />.
        /// </summary>
        /// <param name="stream"> The stream. </param>
        /// <returns> A memory stream based on the stream. </returns>
        public static MemoryStream ToMemoryStream(this Stream stream)
        {
            ArgumentValidation.VerifyNotNull(stream, nameof(stream));

            var capacity = -1;
            try
            {
                capacity = (int) stream.Length;
            }
            catch
            {
            }

            var memoryStream = capacity > 0
                ? new MemoryStream(capacity)
                : new MemoryStream();
            stream.CopyTo(memoryStream);
            memoryStream.Position = 0;
            return memoryStream;
        }

        /// <summary>
        ///     Returns a <see cref="MemoryStream" /> representation of a <see cref="Stream" />.
        /// </summary>
        /// <param name="stream"> The stream. </param>
        /// <returns> A memory stream based on the stream. </returns>
        public static async Task<MemoryStream> ToMemoryStreamAsync(this Stream stream)
        {
            ArgumentValidation.VerifyNotNull(stream, nameof(stream));

            var capacity = -1;
            try
            {
                capacity = (int) stream.Length;
            }
            catch
            {
            }

            var memoryStream = capacity > 0
                ? new MemoryStream(capacity)
                : new MemoryStream();
            await stream.CopyToAsync(memoryStream);
            memoryStream.Position = 0;
            return memoryStream;
        }

        /// <summary>
        ///     Reads all bytes from a stream.
        /// </summary>
        /// <param name="stream"> The stream. </param>
        /// <returns> The bytes from the stream. </returns>
        public static byte[] ReadAllBytes(this Stream stream)
        {
            ArgumentValidation.VerifyNotNull(stream, nameof(stream));

            var capacity = -1;
            try
            {
                capacity = (int) stream.Length;
            }
            catch
            {
            }

            using (var memoryStream = capacity > 0
                ? new MemoryStream(capacity)
                : new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        ///     Reads all bytes from a stream.
        /// </summary>
        /// <param name="stream"> The stream. </param>
        /// <returns> The bytes from the stream. </returns>
        public static async Task<byte[]> ReadAllBytesAsync(this Stream stream)
        {
            ArgumentValidation.VerifyNotNull(stream, nameof(stream));

            var capacity = -1;
            try
            {
                capacity = (int) stream.Length;
            }
            catch
            {
            }

            using (var memoryStream = capacity > 0
                ? new MemoryStream(capacity)
                : new MemoryStream())
            {
                await stream.CopyToAsync(memoryStream);
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        ///     Copies from one stream to another without exceeding memory limits. Reports back
        ///     progress as a percentage.
        /// </summary>
        /// <param name="source"> The source. </param>
        /// <param name="destination"> The destination. </param>
        /// <param name="cancellationToken"> The cancellation token. </param>
        /// <param name="progress"> The progress. </param>
        public static async Task CopyToAsync(this Stream source, Stream destination,
            CancellationToken cancellationToken, IProgress<float> progress)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));

            var size = -1L;
            try
            {
                size = source.Length;
            }
            catch
            {
            }

            var buffer = new byte[8192 * 10];

            if (size <= 0)
                await source.CopyToAsync(destination, buffer.Length, cancellationToken);
            else
            {
                var bytesSoFar = 0L;
                int readBytes;
                do
                {
                    readBytes = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken);
                    await destination.WriteAsync(buffer, 0, readBytes, cancellationToken);

                    bytesSoFar += readBytes;

                    progress.Report(bytesSoFar/(float) size);
                } while (readBytes > 0);
            }
        }

        /// <summary>
        ///     Copies from one stream to another without exceeding memory limits. Reports back
        ///     progress as a percentage.
        /// </summary>
        /// <param name="source"> The source. </param>
        /// <param name="destination"> The destination. </param>
        /// <param name="progress"> The progress. </param>
        public static async Task CopyToAsync(this Stream source, Stream destination, IProgress<float> progress)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));

            var size = -1L;
            try
            {
                size = source.Length;
            }
            catch
            {
            }

            var buffer = new byte[8192 * 10];

            if (size <= 0)
                await source.CopyToAsync(destination);
            else
            {
                var bytesSoFar = 0L;
                int readBytes;
                do
                {
                    readBytes = await source.ReadAsync(buffer, 0, buffer.Length);
                    await destination.WriteAsync(buffer, 0, readBytes);

                    bytesSoFar += readBytes;
                    progress.Report(bytesSoFar/(float) size);
                } while (readBytes > 0);
            }
        }

        /// <summary>
        ///     Copies from one stream to another without exceeding memory limits. Reports back
        ///     progress as a percentage.
        /// </summary>
        /// <param name="source"> The source. </param>
        /// <param name="destination"> The destination. </param>
        /// <param name="sourceLength"> The length of the source stream. </param>
        /// <param name="cancellationToken"> The cancellation token. </param>
        /// <param name="progress"> The progress. </param>
        public static async Task CopyToAsync(this Stream source, Stream destination, long sourceLength,
            CancellationToken cancellationToken, IProgress<float> progress)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));

            var size = sourceLength;
            try
            {
                size = source.Length;
            }
            catch
            {
            }

            var buffer = new byte[8192 * 10];

            if (size <= 0)
                await source.CopyToAsync(destination, buffer.Length, cancellationToken);
            else
            {
                var bytesSoFar = 0L;
                int readBytes;
                do
                {
                    readBytes = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken);
                    await destination.WriteAsync(buffer, 0, readBytes, cancellationToken);

                    bytesSoFar += readBytes;

                    progress.Report(bytesSoFar/(float) size);
                } while (readBytes > 0);
            }
        }

        /// <summary>
        ///     Copies from one stream to another without exceeding memory limits. Reports back
        ///     progress as a percentage.
        /// </summary>
        /// <param name="source"> The source. </param>
        /// <param name="destination"> The destination. </param>
        /// <param name="sourceLength"> The length of the source stream. </param>
        /// <param name="progress"> The progress. </param>
        public static async Task CopyToAsync(this Stream source, Stream destination, long sourceLength,
            IProgress<float> progress)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));

            var size = sourceLength;
            try
            {
                size = source.Length;
            }
            catch
            {
            }

            var buffer = new byte[8192 * 10];

            if (size <= 0)
                await source.CopyToAsync(destination);
            else
            {
                var bytesSoFar = 0L;
                int readBytes;
                do
                {
                    readBytes = await source.ReadAsync(buffer, 0, buffer.Length);
                    await destination.WriteAsync(buffer, 0, readBytes);

                    bytesSoFar += readBytes;
                    progress.Report(bytesSoFar/(float) size);
                } while (readBytes > 0);
            }
        }
    }
}
