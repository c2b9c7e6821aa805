/*
 * Drives KwCivilIdSource against a card image on disk. Insert lays out the image files in a
 * staging folder, publishes the image path through an environment variable, and renames the folder
 * into place while a read is pending. ReadCitizen starts GetDataAsync before inserting, so the
 * source must notice the card appearing, and Within bounds every wait at ten seconds. The
 * Collection attribute keeps these tests from running in parallel, since the environment variable
 * is process-wide; each test instance gets its own image folder, which Dispose removes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MelmeRix.KwCivilId;
using MelmeRix.Localization;
using OpenJpeg;
using OpenJpeg.Internal;
using Xunit;

namespace MelmeRix.Tests
{
    /// <summary>
    /// Civil ID cards in the stand-in reader (stubs/winscard): each test writes a card image in the layout
    /// the drivers read (a generation-3 card) and renames it into place while a KwCivilIdSource listens.
    /// </summary>
    [Collection("Card reader")]
    public class KwCivilIdTests : IDisposable
    {
        /// <summary>
        /// The answer-to-reset written for a readable card; the last test writes a different one
        /// and expects it to be reported invalid.
        /// </summary>
        private const string CitizenAtr = "3B 7F 96 00 00 80 31 80 65 52 85 03 00 EF 12 41 40 82 90 00";

        /// <summary>
        /// Unique per test instance, so images from different tests never collide.
        /// </summary>
        private readonly string _Image = Path.Combine(Path.GetTempPath(), "melmerix-civil-id-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_Image))
                Directory.Delete(_Image, true);
        }

        /// <summary>
        /// Each field pair gives a byte offset and the text to write there as UTF-8.
        /// </summary>
        private void Insert(string atr, params (int Offset, string Text)[] fields)
        {
            Environment.SetEnvironmentVariable("MELMERIX_CARD_IMAGE", _Image);
            // Everything is written under a sibling ".new" folder and moved into place in one
            // rename, so the image is complete whenever it appears.
            var staging = Directory.CreateDirectory(_Image + ".new").FullName;
            File.WriteAllText(Path.Combine(staging, "atr"), atr);
            File.WriteAllText(Path.Combine(staging, "aid"), "A0 00 00 00 18 40 00 00 01 63 42 00");
            Directory.CreateDirectory(Path.Combine(staging, "data"));
            // The expected card serial number is the first five bytes of this file in hex, and the
            // expected chip serial number is bytes 10 to 17 of the next file.
            File.WriteAllBytes(Path.Combine(staging, "data", "0101"), Enumerable.Range(1, 13).Select(i => (byte)i).ToArray());
            File.WriteAllBytes(Path.Combine(staging, "data", "9f7f"), Enumerable.Range(0, 42).Select(i => (byte)(0xA0 + i)).ToArray());
            // Bytes that no field covers stay zero.
            var civil = new byte[575];
            var contacts = new byte[306];
            foreach (var (offset, text) in fields)
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                // Offsets from 1000 on are in the contacts file.
                Buffer.BlockCopy(bytes, 0, offset < 1000 ? civil : contacts, offset % 1000, bytes.Length);
            }

            var photo = Jpeg2000(24, 16, Color.FromArgb(200, 30, 90));
            Directory.CreateDirectory(Path.Combine(staging, "dir02"));
            File.WriteAllBytes(Path.Combine(staging, "dir02", "02"), civil);
            File.WriteAllBytes(Path.Combine(staging, "dir02", "03"), contacts);
            // The photo file holds a two-byte big-endian length followed by the codestream.
            File.WriteAllBytes(Path.Combine(staging, "dir02", "04"), new[] { (byte)(photo.Length >> 8), (byte)photo.Length }.Concat(photo).ToArray());
            // Directory.Move fails if the target already exists, so each test inserts only once.
            Directory.Move(staging, _Image);
        }

        // A lossless JPEG 2000 codestream of one colour.
        private static byte[] Jpeg2000(int width, int height, Color color)
        {
            // One 8-bit component per colour channel, with every sample set to that channel's
            // value.
            var components = new[] { color.R, color.G, color.B }
                .Select(v => new ImageComp(8, 8, false, 1, 1, width, height, Enumerable.Repeat((int)v, width * height).ToArray()))
                .ToArray();
            var image = new JPXImage(0, width, 0, height, components, COLOR_SPACE.sRGB);
            var encoder = new CompressionInfo(false, CodecFormat.Jpeg2K);
            var stream = new MemoryStream();
            // Setup and each compression step return false on failure, so each is asserted instead
            // of being ignored.
            Assert.True(encoder.SetupEncoder(new CompressionParameters { NumberOfResolutions = 2, NumberOfLayers = 1, DistroAlloc = true }, image));
            Assert.True(encoder.StartCompress(encoder.OpenCIO(stream, false)) && encoder.Encode() && encoder.EndCompress());
            return stream.ToArray();
        }

        private static async Task<T> Within<T>(Task<T> task)
        {
            // WhenAny completes with whichever task finishes first; if that is the delay, the
            // assertion fails instead of the test hanging.
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(10000)));
            return await task;
        }

        /// <summary>
        /// The read is started before the card is inserted.
        /// </summary>
        private async Task<KwCivilIdEventArgs> ReadCitizen(KwCivilIdSource source)
        {
            var read = source.GetDataAsync();
            // Offsets 1000 and 1016 land at positions 0 and 16 of the contacts file.
            Insert(CitizenAtr,
                   (0, "285010112345"), (32, "محمد أحمد"), (72, "عبدالله سالم"), (192, "Mohammad"), (212, "Ahmad"),
                   (232, "Abdullah"), (252, "Salem"), (280, "M"), (281, "كويتي"), (313, "KWT"), (316, "19850101"),
                   (324, "20200315"), (332, "20300314"), (340, "123456789"), (384, "السالمية"), (424, "12"),
                   (430, "شارع سالم المبارك"), (506, "7"), (538, "3"), (548, "2"), (558, "O+"),
                   (1000, "99887766"), (1016, "m.salem@example.com"));
            return await Within(read);
        }

        [Fact]
        public async Task ReadsTheCivilIdFromTheCardInTheReader()
        {
            using (var source = new KwCivilIdSource())
            {
                var data = (await ReadCitizen(source)).Data;

                Assert.Equal("285010112345", data.CivilId);
                // Name parts are joined with spaces, and the English middle name combines the two
                // middle fields.
                Assert.Equal("محمد أحمد عبدالله سالم", data.ArabicName.Full);
                Assert.Equal(("Mohammad", "Ahmad Abdullah", "Salem"), (data.EnglishName.First, data.EnglishName.Middle, data.EnglishName.Last));
                Assert.True(data.Sex.IsMale);
                Assert.Equal(new DateTime(1985, 1, 1), data.DateOfBirth.Value);
                // The three-letter code is looked up to an English country name, and the area text
                // is translated in the same way.
                Assert.Equal(("KWT", "Kuwait"), (data.Nationality.ISO3LetterCode, data.Nationality.Name[Language.BuiltIn.English]));
                Assert.Equal("O+", data.BloodType.Full);
                Assert.Equal("Salmiya", data.Address.KwArea[Language.BuiltIn.English]);
                // The one-line address starts with a governorate derived from the area, then gives
                // block, street, building, floor and unit in that order; the floor comes from
                // offset 548 and the unit from offset 538.
                Assert.Equal("Hawally Governorate, Salmiya, Block 12, Street سالم المبارك, Building 7, Floor 2, Unit 3",
                             data.Address.OneLine[Language.BuiltIn.English]);
                Assert.Equal((new DateTime(2020, 3, 15), new DateTime(2030, 3, 14)), (data.Registration.IssuedDate, data.Registration.ExpiryDate));
                Assert.Equal(("0102030405", "AAABACADAEAFB0B1"), (data.Registration.CardSerialNumber, data.Registration.ChipSerialNumber));
                // The mobile number is prefixed with the country code +965.
                Assert.Equal(("+965 99887766", "m.salem@example.com"), (data.Contacts.Mobile.InternationalNumber, data.Contacts.Email));
            }
        }

        [Fact]
        public async Task AZeroPhoneNumberIsNoPhoneAndALandLineIsTheHomePhone()
        {
            using (var source = new KwCivilIdSource())
            {
                var read = source.GetDataAsync();
                // A mobile field of "0" counts as absent, so the first available phone is the land
                // line at contacts offset 8, which is also the work-or-home number.
                Insert(CitizenAtr, (1000, "0"), (1008, "12345678"));
                var contacts = (await Within(read)).Data.Contacts;

                Assert.Equal(("+965 12345678", "12345678"), (contacts.GetFirstAvailablePhone().InternationalNumber, contacts.WorkOrHome.LocalNumber));
            }
        }

        [Fact]
        public async Task ThePhotoComesOutAsPngOfTheSizeOnTheCard()
        {
            using (var source = new KwCivilIdSource())
            {
                // The photo is decoded asynchronously, and its Png task is awaited under the same
                // ten-second bound.
                var photo = (await ReadCitizen(source)).Photo;

                using (var png = new Bitmap(new MemoryStream(await Within(photo.Png.Task))))
                {
                    // Lossless coding keeps the exact colour at any pixel.
                    Assert.Equal(new Size(24, 16), png.Size);
                    Assert.Equal(Color.FromArgb(200, 30, 90).ToArgb(), png.GetPixel(5, 7).ToArgb());
                }
            }
        }

        [Fact]
        public async Task ACardWithAnUnknownAnswerToResetIsReportedInvalid()
        {
            using (var source = new KwCivilIdSource())
            {
                // Whichever event fires first decides the result, so a data event makes the
                // assertion fail instead of timing out.
                var invalid = new TaskCompletionSource<bool>();
                source.InvalidCardDetected += (s, e) => invalid.TrySetResult(true);
                source.DataAvailable += (s, e) => invalid.TrySetResult(false);

                // Only the answer-to-reset matters here, so no fields are passed.
                Insert("3B 02 14 50");

                Assert.True(await Within(invalid.Task));
            }
        }
    }
}
