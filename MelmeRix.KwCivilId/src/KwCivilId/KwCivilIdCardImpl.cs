/*
 * Adapts one connected card into civil ID data. Initialization finds a driver from the card's
 * answer-to-reset, reads the card and chip serial numbers, then decodes the civil data and contact
 * files and records the photo length; each stage returns false to abort. The photo itself is
 * fetched later, on demand, through the same driver. The adapter holds the card only weakly and
 * registers itself on the card's adapters, and disposing it only marks it unavailable.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MelmeRix.ComponentModel;
using MelmeRix.Data;
using MelmeRix.Data.BuiltIn;
using MelmeRix.Linq;
using MelmeRix.SmartCards;

namespace MelmeRix.KwCivilId
{ 
    internal sealed class KwCivilIdCardImpl : ObservableObject, ICardAdapter, IDisposable
    {
        /// <summary>
        /// The reference is weak so this adapter does not keep the card alive; SmartCard throws
        /// ObjectDisposedException once the card has been collected.
        /// </summary>
        private readonly WeakReference<Card> _CardRef;

        public string CardSerialNumber { get; private set; }

        public string ChipSerialNumber { get; private set; }

        private CardDriver _Driver;

        /// <summary>
        /// Size of the photo payload, taken from the two-byte prefix of file 4 in directory 2; zero
        /// or a negative value means there is no photo to read.
        /// </summary>
        private int _PhotoLength;

        private bool _IsAvailable;
        public bool IsAvailable
        {
            get
            {
                return _IsAvailable;
            }
            private set
            {
                Set(ref _IsAvailable, value);
            }
        }

        public KwCivilIdData Data { get; private set; }

        public KwCivilIdPhoto Photo { get; private set; }

        internal KwCivilIdCardImpl(Card card)
        {
            _CardRef = new WeakReference<Card>(card);
            card.Adapters.Add(this);
        }

        private Card SmartCard
        {
            get
            {
                Card result;
                if (!_CardRef.TryGetTarget(out result))
                {
                    throw new ObjectDisposedException("Kuwait Smart Civil ID Card");
                }
                return result;
            }
        }

        /// <summary>
        /// Order matters: the driver must be set before any file read, and the serial numbers must
        /// be read first because they are copied into the registration info built from the data
        /// files. Photo and IsAvailable are set only when every stage succeeds.
        /// </summary>
        internal async Task<bool> InitializeAsync()
        {
            _Driver = await FindDriver();
            if (_Driver == null)
            {
                return false;
            }

            if (await ReadCardAndChipSerialNumbersAsync() == false)
            {
                return false;
            }

            if (await ReadAllMpcosDataExceptPhotoAsync() == false)
            {
                return false;
            }

            Photo = new KwCivilIdPhoto(this);
            IsAvailable = true;

            return true;
        }

        /// <summary>
        /// Connects before asking for the answer-to-reset, and yields null when no driver accepts
        /// it, which makes initialization fail.
        /// </summary>
        internal async Task<CardDriver> FindDriver()
        {
            var smartCard = SmartCard;
            await smartCard.ConnectAsync(true);

            var atr = await smartCard.GetAnswerToResetAsync();
            return CardDriver.FindImplementationByAtr(atr);
        }

        /// <summary>
        /// All three commands share one transaction. The card serial number is the first 5 response
        /// bytes as hex and the chip serial number is bytes 10 to 17, so responses shorter than 5
        /// or 18 bytes make this fail.
        /// </summary>
        private async Task<bool> ReadCardAndChipSerialNumbersAsync()
        {
            using (await SmartCard.NewTransactionAsync())
            {
                var selectIsdResponse = await SmartCard.TransmitAsync(Commands.SelectIsd);
                if (!selectIsdResponse.MeansSuccess && !selectIsdResponse.MeansIncorrectLengthExpected)
                {
                    return false;
                }

                var readCardSerialNumberResponse = await SmartCard.TransmitAsync(Commands.ReadTag0101);
                if (!readCardSerialNumberResponse.MeansSuccess || readCardSerialNumberResponse.Contents.Length < 5)
                {
                    return false;
                }
                CardSerialNumber = readCardSerialNumberResponse.Contents.Take(5).ToHexString();

                var readChipSerialNumberResponse = await SmartCard.TransmitAsync(Commands.ReadTag9F7F);
                if (!readChipSerialNumberResponse.MeansSuccess || readChipSerialNumberResponse.Contents.Length < 18)
                {
                    return false;
                }
                ChipSerialNumber = readChipSerialNumberResponse.Contents.Skip(10).Take(8).ToHexString();

                return true;
            }
        }

        /// <summary>
        /// One transaction spans both reads, which lets the later reads skip reselecting the applet
        /// and directory that the first read selected.
        /// </summary>
        private async Task<bool> ReadAllMpcosDataExceptPhotoAsync()
        {
            using (await SmartCard.NewTransactionAsync())
            {
                if (await ReadCivilDataAndContactsAsync() == false)
                {
                    return false;
                }

                if (await ReadPhotoLengthOnlyAsync() == false)
                {
                    return false;
                }
                
                return true;
            }
        }

        /// <summary>
        /// Forwards to the driver found at initialization, so it must not be called before
        /// FindDriver has succeeded.
        /// </summary>
        private Task<byte[]> ReadFile(byte directoryId, byte fileId, int? maxLength = null, bool reconnectMpcosAndDirectory = true) => _Driver.ReadFile(SmartCard, directoryId, fileId, maxLength, reconnectMpcosAndDirectory);

        private async Task<bool> ReadCivilDataAndContactsAsync()
        {
            var data = await ReadFile(2, 2);
            if (data == null)
            {
                return false;
            }
            // Sent with reconnect set to false because the previous read has just selected
            // directory 2 within the same transaction.
            var contacts = await ReadFile(2, 3, null, false);
            if (contacts == null)
            {
                return false;
            }
            // These minimums cover the last fields read: 563 + 12 = 575 for the data file and 186
            // + 120 = 306 for the contacts file.
            if (data.Length < 575 || contacts.Length < 306)
            {
                return false;
            }

            // Each field is a fixed-width slice decoded as UTF-8, with NUL padding removed and
            // surrounding spaces trimmed.
            var encoding = UTF8Encoding.UTF8;
            var civilId = encoding.GetString(data, 0, 12).Replace("\0", "").Trim();
            var arabicNamePrefix = encoding.GetString(data, 12, 20).Replace("\0", "").Trim();
            var arabicFirstTwoNames = encoding.GetString(data, 32, 40).Replace("\0", "").Trim();
            var arabicThirdFourthNames = encoding.GetString(data, 72, 40).Replace("\0", "").Trim();
            var arabicFifthSixthNames = encoding.GetString(data, 112, 40).Replace("\0", "").Trim();
            var arabicSeventhEighthNames = encoding.GetString(data, 152, 40).Replace("\0", "").Trim();
            var englishFirstName = encoding.GetString(data, 192, 20).Replace("\0", "").Trim();
            var englishSecondName = encoding.GetString(data, 212, 20).Replace("\0", "").Trim();
            var englishThirdName = encoding.GetString(data, 232, 20).Replace("\0", "").Trim();
            var englishFourthName = encoding.GetString(data, 252, 20).Replace("\0", "").Trim();
            var sex = encoding.GetString(data, 280, 1).Replace("\0", "").Trim();
            var nationalityInArabic = encoding.GetString(data, 281, 32).Replace("\0", "").Trim();
            var nationalityCode = encoding.GetString(data, 313, 3).Replace("\0", "").Trim();
            var dateOfBirth = encoding.GetString(data, 316, 8).Replace("\0", "").Trim();
            var issueDate = encoding.GetString(data, 324, 8).Replace("\0", "").Trim();
            var expiryDate = encoding.GetString(data, 332, 8).Replace("\0", "").Trim();
            var documentNumber = encoding.GetString(data, 340, 9).Replace("\0", "").Trim();
            var addressUniqueKey = encoding.GetString(data, 376, 8).Replace("\0", "").Trim();
            var district = encoding.GetString(data, 384, 40).Replace("\0", "").Trim();
            var block = encoding.GetString(data, 424, 6).Replace("\0", "").Trim();
            var street = encoding.GetString(data, 430, 76).Replace("\0", "").Trim();
            var building = encoding.GetString(data, 506, 12).Replace("\0", "").Trim();
            var unitType = encoding.GetString(data, 518, 20).Replace("\0", "").Trim();
            var unitNumber = encoding.GetString(data, 538, 10).Replace("\0", "").Trim();
            var floor = encoding.GetString(data, 548, 10).Replace("\0", "").Trim();
            var bloodType = encoding.GetString(data, 558, 5).Replace("\0", "").Trim();
            var guardianCivilId = encoding.GetString(data, 563, 12).Replace("\0", "").Trim();
            var firstContactNumber = encoding.GetString(contacts, 0, 8).Replace("\0", "").Trim();
            var secondContactNumber = encoding.GetString(contacts, 8, 8).Replace("\0", "").Trim();
            var emailAddress = encoding.GetString(contacts, 16, 50).Replace("\0", "").Trim();
            var residenceArticle = encoding.GetString(contacts, 66, 120).Replace("\0", "").Trim();
            var sponsor = encoding.GetString(contacts, 186, 120).Replace("\0", "").Trim();

            // Sex is true only when its first character is 'M', so an empty field gives false.
            // When the built-in lookup by the 3-character nationality code finds nothing, a new
            // Country is built from the raw code, with the Arabic nationality text used for both
            // the default and the Arabic names.
            Data = new KwCivilIdData(
                civilId,
                new Name(new[] {
                    arabicFirstTwoNames,
                    arabicThirdFourthNames,
                    arabicFifthSixthNames,
                    arabicSeventhEighthNames
                },
                arabicNamePrefix
                ),
                new Name(new[]
                {
                    englishFirstName,
                    englishSecondName,
                    englishThirdName,
                    englishFourthName
                }),
                new Sex(sex.Length > 0 && sex[0] == 'M'),
                new DateOfBirth(dateOfBirth),
                Country.BuiltIn.FindByISO43DigitCode(nationalityCode) ?? new Country(
                    nationalityCode,
                    "",
                    new Localization.Translation<string>().WithValue(Localization.Language.Default, nationalityInArabic).WithValue(Localization.Language.BuiltIn.Arabic, nationalityInArabic),
                    new Localization.Translation<string>().WithValue(Localization.Language.Default, nationalityInArabic).WithValue(Localization.Language.BuiltIn.Arabic, nationalityInArabic),
                    true, null, ""
                ),
                new BloodType(bloodType),
                new KwAddress(
                    addressUniqueKey,
                    district,
                    street,
                    building,
                    block,
                    unitType,
                    unitNumber,
                    floor
                ),
                new KwRegistrationInfo(
                    CardSerialNumber,
                    ChipSerialNumber,
                    issueDate,
                    expiryDate,
                    documentNumber,
                    guardianCivilId,
                    residenceArticle,
                    sponsor
                ),
                new KwContactInfo(
                    firstContactNumber,
                    secondContactNumber,
                    emailAddress
                )
            );
            return true;
        }

        /// <summary>
        /// Reads only the first 2 bytes of file 4 without reselecting, relying on the transaction
        /// opened by ReadAllMpcosDataExceptPhotoAsync.
        /// </summary>
        private async Task<bool> ReadPhotoLengthOnlyAsync()
        {
            var data = await ReadFile(2, 4, 2, false);
            if (data == null || data.Length < 2)
            {
                return false;
            }

            // The prefix is big-endian and read as signed: 0x1F 0x40 gives 8000, while a value of
            // 0x8000 or more turns negative and later counts as no photo.
            _PhotoLength = BitConverter.ToInt16(data.Reverse().ToArray(), 0);
            return true;
        }

        internal async Task<byte[]> ReadPhotoAsync()
        {
            if (_PhotoLength <= 0)
            {
                return KwCivilIdPhoto.Empty;
            }
            // Reads the prefix plus the photo and reselects everything, since this runs outside
            // the initialization transaction; with a length of 8000 it asks for 8002 bytes and
            // returns bytes 2 onward.
            var photo = await ReadFile(2, 4, _PhotoLength + 2);
            if (photo == null || photo.Length < 2)
            {
                return KwCivilIdPhoto.Empty;
            }
            return photo.SubRange(2, photo.Length - 2);
        }

        /// <summary>
        /// Only marks the adapter unavailable; it does not disconnect the card or remove itself
        /// from the card's adapters.
        /// </summary>
        void IDisposable.Dispose()
        {
            IsAvailable = false;
        }

        private static class Commands
        {
            /// <summary>
            /// A select command with no AID bytes; a response that is either a success or an
            /// incorrect-length status is accepted.
            /// </summary>
            public static readonly Command SelectIsd = new Command(0x00, 0xA4, 0x04, 0x00);

            /// <summary>
            /// GET DATA requests for tags 01 01 and 9F 7F, with expected lengths 13 and 42.
            /// </summary>
            public static readonly Command ReadTag0101 = new Command(0x00, 0xCA, 0x01, 0x01, 13);

            public static readonly Command ReadTag9F7F = new Command(0x00, 0xCA, 0x9F, 0x7F, 42);
        }
    }
}
