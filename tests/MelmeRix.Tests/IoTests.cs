/*
 * Exercises the async file helpers, temporary-file cleanup, stream copies that report progress,
 * SecureString conversions and URI joining. FileCleanupScope hands out temporary files and, when
 * disposed, deletes those still included, so the tests create files inside a scope and check their
 * existence afterwards. Two small helpers, a stream that counts without holding data and a
 * progress recorder, let the large-copy test run without a multi-gigabyte file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using MelmeRix.Foundation;
using MelmeRix.IO;
using MelmeRix.Security;
using Xunit;

namespace MelmeRix.Tests
{
    public class IoTests
    {
        [Fact]
        public async Task FilesAreWrittenReadCopiedAndCleanedUp()
        {
            string path, copy;
            using (var scope = new FileCleanupScope())
            {
                path = scope.CreateTempFile();
                copy = scope.CreateTempFile();
                // Lines are joined with Environment.NewLine, including after the last line, so the
                // appended text starts on its own line.
                await FileEx.WriteAllLinesAsync(path, new[] { "one", "ثانية" });
                await FileEx.AppendAllTextAsync(path, "three");
                Assert.Equal("one" + Environment.NewLine + "ثانية" + Environment.NewLine + "three", File.ReadAllText(path));

                // A Progress callback can run after CopyAsync has returned, so the test waits for
                // the report of 1 instead of checking right after the await.
                var done = new TaskCompletionSource<double>();
                await FileEx.CopyAsync(path, copy, true, default, new Progress<double>(p => { if (p >= 1) done.TrySetResult(p); }));
                Assert.Equal(1, await done.Task);
                var bytes = await FileEx.ReadAllBytesAsync(copy);
                Assert.Equal(File.ReadAllBytes(path), bytes);
                // Both ToMemoryStream forms must leave the copy readable from its start, or
                // ReadToEnd would not match the file.
                using (var stream = File.OpenRead(copy))
                    Assert.Equal(File.ReadAllText(path), new StreamReader(stream.ToMemoryStream()).ReadToEnd());
                using (var stream = File.OpenRead(copy))
                    Assert.Equal(File.ReadAllText(path), new StreamReader(await stream.ToMemoryStreamAsync()).ReadToEnd());
                // The scope enumerates the two files it created.
                Assert.Equal(2, scope.Count());
            }
            Assert.False(File.Exists(path));
            Assert.False(File.Exists(copy));
            // The temp path helper ends the folder name with a backslash.
            Assert.EndsWith("MelmeRixTests\\", PathEx.GetTempPath("MelmeRixTests"));
        }

        [Fact]
        public async Task IoRejectsBadInputAndKeepsExcludedFiles()
        {
            // A blank path and null content are both rejected with argument exceptions.
            await Assert.ThrowsAnyAsync<ArgumentException>(() => FileEx.ReadAllBytesAsync(" "));
            await Assert.ThrowsAsync<ArgumentNullException>(() => FileEx.WriteAllTextAsync("x", null));
            Assert.Throws<EndOfStreamException>(() => Hacks.System.IO.__Error.EndOfFile());

            var scope = new FileCleanupScope();
            var kept = scope.CreateTempFile();
            var other = scope.CreateTempFile();
            // Copying onto an existing file without the overwrite flag fails with IOException.
            await Assert.ThrowsAsync<IOException>(() => FileEx.CopyAsync(kept, other));
            // Excluded files survive Dispose while included ones are deleted, and a disposed scope
            // refuses further changes. The kept file is then removed by hand.
            scope.Exclude(kept);
            scope.Dispose();
            Assert.True(File.Exists(kept));
            Assert.False(File.Exists(other));
            Assert.Throws<ObjectDisposedException>(() => scope.Include(kept));
            File.Delete(kept);
        }

        /// <summary>
        /// A read-only, non-seekable stream that reports a fixed length and serves that many bytes
        /// without filling the buffer; only the byte counts matter to the copy.
        /// </summary>
        private sealed class Zeros : Stream
        {
            private readonly long _Length;
            private long _Position;
            public Zeros(long length) { _Length = length; }
            /// <summary>
            /// Each read returns at most the remaining length and reaches 0 at the end, which stops
            /// the copy loop.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count) { var n = (int)Math.Min(count, _Length - _Position); _Position += n; return n; }
            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => false;
            public override long Length => _Length;
            public override long Position { get => _Position; set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        }

        /// <summary>
        /// Keeps both the smallest value reported and the last one.
        /// </summary>
        private sealed class LastProgress : IProgress<float>
        {
            public float Min = float.MaxValue, Last;
            public void Report(float value) { Min = Math.Min(Min, value); Last = value; }
        }

        [Fact]
        public async Task CopyProgressStaysAFractionPastTwoGigabytes()
        {
            var progress = new LastProgress();
            // 2300 MiB is 2,411,724,800 bytes, above int.MaxValue. The reported progress must stay
            // above 0 throughout and end at exactly 1.
            await new Zeros(2300L * 1024 * 1024).CopyToAsync(Stream.Null, CancellationToken.None, progress);
            Assert.True(progress.Min > 0);
            Assert.Equal(1f, progress.Last);
        }

        [Fact]
        public void SecureTextAndUrisRoundTrip()
        {
            // The text contains a character outside the basic plane, stored as a surrogate pair,
            // so every conversion must keep both halves in order.
            const string text = "pä\U0001F600ß";
            var secure = new SecureString();
            foreach (var c in text) secure.AppendChar(c);
            Assert.Equal(text, secure.ToUnsecureString());
            Assert.Equal(text, new string(secure.GetCharsUnsecure()));
            Assert.Equal(text, secure.ToUnsecureStringBuilder().ToString());
            Assert.Equal(text, new string(secure.ToCharArray()));
            Assert.Equal(text, new string(secure.ToChars().ToArray()));

            // The segments are joined onto the base in order, and the query string is kept.
            Assert.Equal("http://host/api/v1/items?id=3", UriEx.Create(new Uri("http://host/api/"), "v1/", "items?id=3").ToString());
        }
    }
}
