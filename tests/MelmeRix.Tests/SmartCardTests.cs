/*
 * Drives the smart-card layer against the stub reader. Each test points the stub at a fresh
 * card-image folder, then creates or deletes that folder to insert or eject the card, and sets
 * MELMERIX_READERS to add or remove readers. Events are caught in TaskCompletionSource objects and
 * awaited through Within, so a missing event fails the test after five seconds instead of hanging.
 * The last test needs no reader and checks command encoding and response parsing.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MelmeRix.SmartCards;
using Xunit;

namespace MelmeRix.Tests
{
    /// <summary>
    /// Runs against stubs/winscard (libwinscard.so beside the tests): its one reader holds a card while
    /// the folder named by MELMERIX_CARD_IMAGE exists. Tests that use the reader share this collection.
    /// </summary>
    [Collection("Card reader")]
    public class SmartCardTests
    {
        /// <summary>
        /// The applet identifier written into the image's aid file and later selected with
        /// SelectApplet.
        /// </summary>
        private static readonly byte[] Aid = { 0xA0, 0x00, 0x00, 0x00, 0x18, 0x40 };

        /// <summary>
        /// Environment variables are process-wide, so each test sets its own path before
        /// connecting. The folder is not created here, so the reader starts empty.
        /// </summary>
        private static string NewImagePath()
        {
            var path = Path.Combine(Path.GetTempPath(), "melmerix-card-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MELMERIX_CARD_IMAGE", path);
            return path;
        }

        // Builds the image aside and renames it into place, so the card arrives whole.
        private static void Insert(string image, byte[] file)
        {
            var staging = image + ".new";
            Directory.CreateDirectory(Path.Combine(staging, "data"));
            Directory.CreateDirectory(Path.Combine(staging, "dir02"));
            // The stub reads this layout. The answer to reset and the AID are space-separated hex
            // text. The five bytes in data/0101 come back from GET DATA 00 CA 01 01. The file in
            // dir02/02 is the one the batch below selects and reads.
            File.WriteAllText(Path.Combine(staging, "atr"), "3B 02 14 50");
            File.WriteAllText(Path.Combine(staging, "aid"), BitConverter.ToString(Aid).Replace("-", " "));
            File.WriteAllBytes(Path.Combine(staging, "data", "0101"), new byte[] { 1, 2, 3, 4, 5 });
            File.WriteAllBytes(Path.Combine(staging, "dir02", "02"), file);
            Directory.Move(staging, image);
        }

        private static async Task<T> Within<T>(Task<T> task)
        {
            // Task.WhenAny returns the first task to finish, so Assert.Same fails when the delay
            // wins. Awaiting the task again yields its result or rethrows its exception.
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(5000)));
            return await task;
        }

        [Fact]
        public async Task ReadersAndCardsComeAndGoAndCardsAnswerCommands()
        {
            var image = NewImagePath();
            var inserted = new TaskCompletionSource<Card>();
            var insertedAtReader = new TaskCompletionSource<Card>();
            var ejected = new TaskCompletionSource<Card>();
            using (SmartCardManager.Connect())
            {
                var reader = SmartCardManager.Readers.Single();
                Assert.Null(reader.Card);
                // TrySetResult keeps only the first value, since the handlers stay attached and
                // may fire again.
                SmartCardManager.CardInserted += (s, e) => inserted.TrySetResult(e.Value);
                SmartCardManager.CardEjected += (s, e) => ejected.TrySetResult(e.Value);
                reader.CardInserted += (s, e) => insertedAtReader.TrySetResult(e.Value);

                // Position i of the 300-byte file holds i mod 256, so any slice can be checked
                // against a range.
                Insert(image, Enumerable.Range(0, 300).Select(i => (byte)i).ToArray());
                var card = await Within(inserted.Task);
                Assert.Same(card, await Within(insertedAtReader.Task));
                Assert.Same(card, reader.Card);
                // Commands fail before ConnectAsync, as the third test shows, so connecting comes
                // first.
                await card.ConnectAsync();
                Assert.Equal(new byte[] { 0x3B, 0x02, 0x14, 0x50 }, await card.GetAnswerToResetAsync());

                var serial = await card.TransmitAsync(new Command(0x00, 0xCA, 0x01, 0x01, 5));
                Assert.True(serial.MeansSuccess);
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, serial.Contents);
                // An answer longer than the two bytes expected comes on the second try.
                Assert.Equal(serial.Contents, (await card.TransmitRawAsync(new byte[] { 0x00, 0xCA, 0x01, 0x01, 0x05 })).Contents);

                // Reads the tail of file 0202 from byte 250 the way the Civil ID drivers do, in one transaction.
                var tail = await card.Batch(c =>
                {
                    // SELECT (INS A4) with P1 08 reaches 0200 by path, then P1 02 selects 0202
                    // beneath it. Status2 of that select gives the length to request with GET
                    // RESPONSE.
                    c.Transmit(Command.SelectApplet(Aid));
                    c.Transmit(new Command(0x00, 0xA4, 0x08, 0x00, new byte[] { 0x02, 0x00 }));
                    var select = c.Transmit(new Command(0x00, 0xA4, 0x02, 0x00, new byte[] { 0x02, 0x02 }));
                    var info = c.Transmit(Command.GetResponse(select.Status2)).Contents;
                    // Response bytes 4 and 5 form the file size big-endian, here 300. READ BINARY
                    // (INS B0) therefore starts at offset 250 in P2 and asks for 300 - 250 = 50
                    // bytes, which are 250..255 and then 0..43 after the byte wrap.
                    return c.Transmit(new Command(0x00, 0xB0, 0x00, 250, (info[4] << 8 | info[5]) - 250));
                });
                Assert.True(tail.MeansSuccess);
                Assert.Equal(Enumerable.Range(250, 50).Select(i => (byte)i), tail.Contents);

                // A reader added beside the card leaves the card as it is.
                var added = new TaskCompletionSource<Reader>();
                SmartCardManager.ReaderConnected += (s, e) => added.TrySetResult(e.Value);
                // The stub takes its reader count from this variable; with 2, a second reader
                // appears under the asserted name.
                Environment.SetEnvironmentVariable("MELMERIX_READERS", "2");
                Assert.Equal("Virtual Card Reader 1", (await Within(added.Task)).Name);

                // Deleting the image folder ejects the card. The event carries the same Card, the
                // reader drops it, and later commands fail with RemovedCard.
                Directory.Delete(image, true);
                Assert.Same(card, await Within(ejected.Task));
                Assert.Null(reader.Card);
                var error = await Assert.ThrowsAsync<SmartCardException>(() => card.TransmitAsync(Command.GetResponse(2)));
                Assert.Equal(SmartCardErrorCode.RemovedCard, error.SmartCardErrorCode);
                Environment.SetEnvironmentVariable("MELMERIX_READERS", null);
            }
        }

        [Fact]
        public async Task ReadersGoWithTheServiceWhenTheLastIsRemovedAndComeBackWithIt()
        {
            var image = NewImagePath();
            var inserted = new TaskCompletionSource<Card>();
            var ejected = new TaskCompletionSource<Card>();
            var gone = new TaskCompletionSource<Reader>();
            using (SmartCardManager.Connect())
            {
                var reader = SmartCardManager.Readers.Single();
                SmartCardManager.CardInserted += (s, e) => inserted.TrySetResult(e.Value);
                SmartCardManager.CardEjected += (s, e) => ejected.TrySetResult(e.Value);
                SmartCardManager.ReaderDisconnected += (s, e) => gone.TrySetResult(e.Value);
                Insert(image, new byte[10]);
                var card = await Within(inserted.Task);
                // The handler lambda captures the variable, not its value, so the next insertion
                // completes this new source.
                inserted = new TaskCompletionSource<Card>();
                try
                {
                    // With a count of 0, the only reader disconnects and its card is ejected with
                    // it. The finally restores the default even if an await fails, so later tests
                    // still get a reader.
                    Environment.SetEnvironmentVariable("MELMERIX_READERS", "0");
                    Assert.Same(reader, await Within(gone.Task));
                    Assert.Same(card, await Within(ejected.Task));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("MELMERIX_READERS", null);
                }

                // Once the count is restored a reader returns, and since the image still exists
                // the card is inserted again, on a new Reader object.
                card = await Within(inserted.Task);
                Assert.NotSame(reader, card.Reader);
                await card.ConnectAsync();
                Assert.True((await card.TransmitAsync(new Command(0x00, 0xCA, 0x01, 0x01, 5))).MeansSuccess);
            }
            Directory.Delete(image, true);
        }

        [Fact]
        public async Task TransactionsHoldOffOtherConnectionsAndCardErrorsComeBackAsSent()
        {
            var image = NewImagePath();
            var inserted = new TaskCompletionSource<Card>();
            using (SmartCardManager.Connect())
            {
                SmartCardManager.CardInserted += (s, e) => inserted.TrySetResult(e.Value);
                Insert(image, new byte[10]);
                var card = await Within(inserted.Task);
                var readSerial = new Command(0x00, 0xCA, 0x01, 0x01, 5);
                await Assert.ThrowsAsync<InvalidOperationException>(() => card.TransmitAsync(readSerial));
                await card.ConnectAsync();
                // A second Card on the same reader makes its own connection, used to see whether
                // the transaction holds it off.
                var other = new Card(card.Reader);
                await other.ConnectAsync();

                Task<Response> waiting;
                using (await card.NewTransactionAsync())
                {
                    // The other connection's command is started inside the transaction and must
                    // still be pending 200 ms later. It completes once the transaction is
                    // disposed.
                    waiting = other.TransmitAsync(readSerial);
                    await Task.Delay(200);
                    Assert.False(waiting.IsCompleted);
                }
                Assert.True((await Within(waiting)).MeansSuccess);

                // A batch whose work fails still ends its transaction.
                await Assert.ThrowsAsync<FormatException>(() => card.Batch(c => throw new FormatException()));
                Assert.True((await Within(other.TransmitAsync(readSerial))).MeansSuccess);

                // A status word alone arrives as the card sent it, however long a reply was expected.
                var missing = await card.TransmitAsync(new Command(0x00, 0xCA, 0x7F, 0x7F, 13));
                Assert.Equal(new byte[] { 0x6A, 0x88 }, new[] { missing.Status1, missing.Status2 });
                Assert.Empty(missing.Contents);
            }
            Directory.Delete(image, true);
        }

        [Fact]
        public void CommandsEncodeAndParseEachCaseAndResponsesReadTheirStatusWord()
        {
            // Case 1 is the four header bytes alone. GetResponse(256) encodes Le as 00, the short
            // encoding of 256.
            Assert.Equal(new byte[] { 0x00, 0xA4, 0x04, 0x00 }, new Command(0x00, 0xA4, 0x04, 0x00).GenerateBytes());
            Assert.Equal(new byte[] { 0x00, 0xC0, 0x00, 0x00, 0x00 }, Command.GetResponse(256).GenerateBytes());
            Assert.Equal(new byte[] { 0x00, 0xA4, 0x04, 0x00, 0x02, 0xA0, 0x01 }, Command.SelectApplet(new byte[] { 0xA0, 0x01 }).GenerateBytes());
            // Case 3 adds Lc and the data; case 4 also appends Le, here 0x10 for 16.
            Assert.Equal(new byte[] { 0x00, 0x20, 0x00, 0x01, 0x01, 0x41, 0x10 }, new Command(0x00, 0x20, 0x00, 0x01, new byte[] { 0x41 }, 16).GenerateBytes());

            // 300 data bytes exceed the short limit of 255, so the extended form is used. A 00
            // marker and the two-byte Lc 01 2C (300) sit at offsets 4..6, data at 7..306, and Le
            // 03 E8 (1000) at 307. An Le of 0 still ends in two 00 bytes.
            var extended = new Command(0x80, 0x10, 0x00, 0x00, new byte[300], 1000).GenerateBytes();
            Assert.Equal(new byte[] { 0x00, 0x01, 0x2C }, extended.Skip(4).Take(3));
            Assert.Equal(new byte[] { 0x03, 0xE8 }, extended.Skip(307));
            Assert.Equal(new byte[] { 0x00, 0x00 }, new Command(0x80, 0x10, 0x00, 0x00, new byte[300], 0).GenerateBytes().Skip(307));
            Assert.Equal((1, 3), (new Command(0x00, 0xA4, 0x04, 0x00).Case, Command.SelectApplet(new byte[] { 0xA0, 0x01 }).Case));
            var parsed = Command.ParseBytes(extended);
            Assert.Equal((300, 1000, true), (parsed.DataLength, parsed.ExpectedResponseLength, parsed.IsExtended));
            // Parsing maps a short Le of 00 back to 256. A command claiming Lc 5 with only one
            // data byte after it is rejected.
            Assert.Equal(256, Command.ParseBytes(new byte[] { 0x00, 0xB0, 0x00, 0x00, 0x00 }).ExpectedResponseLength);
            Assert.Throws<InvalidOperationException>(() => Command.ParseBytes(new byte[] { 0x00, 0xA4, 0x04, 0x00, 0x05, 0x01 }));

            // The last two bytes are the status word and the bytes before them are the contents;
            // 90 00 means success.
            var response = new Response(new byte[] { 0x01, 0x02, 0x90, 0x00 });
            Assert.True(response.MeansSuccess);
            Assert.Equal(new byte[] { 0x01, 0x02 }, response.Contents);
            // SW1 61 means more data is waiting. SW1 6C counts as an incorrect expected length
            // only when SW2 is nonzero. A single byte is too short to hold a status word.
            Assert.True(new Response(0x61, 0x10).MeansHasMoreData);
            Assert.True(new Response(0x6C, 0x0A).MeansIncorrectLengthExpected);
            Assert.False(new Response(0x6C, 0x00).MeansIncorrectLengthExpected);
            Assert.Throws<ArgumentException>(() => new Response(new byte[] { 0x90 }));
        }
    }
}
