/*
 * Reads files from cards whose answer-to-reset fits the first accepted layout. It selects the
 * applet, main file, directory and file, asks for the file's header to learn its length, and then
 * fetches the bytes in chunks. All card exchanges of one read run inside a single Batch call on
 * the card. A failed select or header step makes the read yield null, while a failed chunk ends
 * the read early with the bytes fetched so far.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MelmeRix.Linq;
using MelmeRix.SmartCards;

namespace MelmeRix.KwCivilId
{
    internal sealed class CardDriverVersion1 : CardDriver
    {
        public static CardDriverVersion1 Default { get; } = new CardDriverVersion1();

        private CardDriverVersion1()
        {

        }

        private static readonly byte[] _AnswerToResetHead = new byte[]
        {
            0x3B, 0x6A, 0x00, 0x00,
            0x80, 0x65, 0xA2, 0x01
        };

        private static readonly byte[] _AnswerToResetTail = new byte[]
        {
            0x01, 0x3D, 0x72,
            0xD6, 0x43
        };

        /// <summary>
        /// Requires at least 14 bytes: bytes 0-7 must equal the head, byte 8 must be one of the
        /// accepted card-type letters, and bytes 9-13 must equal the tail. The length check runs
        /// first, so the indexing and sub-ranges never read past the end.
        /// </summary>
        public override bool CanHandleCardBasedOnAtr(byte[] atr) =>
            atr != null && atr.Length >= 14
            && AcceptedCardTypes.Any(x => atr[8] == (byte)x)
            && _AnswerToResetHead.SequenceEqual(atr.SubRange(0, 8))
            && _AnswerToResetTail.SequenceEqual(atr.SubRange(9, 5));

        private static readonly CardType[] AcceptedCardTypes =
        {
            CardType.Citizen,
            CardType.Resident,
            CardType.CitizenSample,
            CardType.ResidentSample
        };

        /// <summary>
        /// The values are the ASCII codes of the letters that may appear at ATR byte 8.
        /// </summary>
        private enum CardType : byte
        {
            Citizen = (byte)'B',
            Resident = (byte)'E',
            CitizenSample = (byte)'G',
            ResidentSample = (byte)'H'
        }

        private static class Commands
        {
            public static readonly Command SelectMpcosApplet = new Command(0x00, 0xA4, 0x04, 0x00, 0xA0, 0x00, 0x00, 0x00, 0x18, 0x30, 0x03, 0x01,
                0x00, 0x00, 0x00, 0x00,
                0x00, 0x00, 0x00, 0x00);

            public static readonly Command SelectMpcosMainFile = new Command(0x00, 0xA4, 0x03, 0x00, 0);

            public static Command SelectMpcosDirectory(byte id) => new Command(0x00, 0xA4, 0x01, 0x00, id, 0x00);

            public static Command SelectMpcosFile(byte directoryId, byte id) => new Command(0x00, 0xA4, 0x02, 0x00, directoryId, id);

            public static Command GetResponse(int length) => new Command(0x00, 0xC0, 0x00, 0x00, length);

            /// <summary>
            /// The byte offset is divided by 4, and on little-endian hosts the quotient's high byte
            /// goes into P1 and its low byte into P2; for example, offset 504 becomes 126, giving
            /// P1 0x00 and P2 0x7E.
            /// </summary>
            public static Command GetBinary(int length, int offset = 0)
            {
                var offsetBytes = BitConverter.GetBytes(offset / 4);
                return new Command(0x00, 0xB0, offsetBytes[1], offsetBytes[0], length);
            }
        }

        public override Task<byte[]> ReadFile(Card sourceCard, byte directoryId, byte fileId, int? maxLength = null, bool reconnectMpcosAndDirectory = true) =>
            sourceCard.Batch(card =>
            {
                // Callers pass false when an earlier read in the same transaction already left the
                // applet and directory selected, so only the file select is sent.
                if (reconnectMpcosAndDirectory)
                {
                    var selectMpcosAppletResponse = card.Transmit(Commands.SelectMpcosApplet);
                    if (!selectMpcosAppletResponse.MeansSuccess && !selectMpcosAppletResponse.MeansHasMoreData)
                    {
                        return null;
                    }

                    var selectMpcosMainFileResponse = card.Transmit(Commands.SelectMpcosMainFile);
                    if (!selectMpcosMainFileResponse.MeansSuccess && !selectMpcosMainFileResponse.MeansIncorrectLengthExpected)
                    {
                        return null;
                    }

                    var selectMpcosDirectoryResponse = card.Transmit(Commands.SelectMpcosDirectory(directoryId));
                    if (!selectMpcosDirectoryResponse.MeansSuccess && !selectMpcosDirectoryResponse.MeansHasMoreData)
                    {
                        return null;
                    }
                }

                var selectMpcosFileResponse = card.Transmit(Commands.SelectMpcosFile(directoryId, fileId));
                if (!selectMpcosFileResponse.MeansSuccess && !selectMpcosFileResponse.MeansHasMoreData)
                {
                    return null;
                }

                // The second status byte of the file select is used as the length to request. The
                // header must hold at least 10 bytes because the file size sits at bytes 8 and 9.
                var fileInfoResponse = card.Transmit(Commands.GetResponse(selectMpcosFileResponse.Status2));
                if (!fileInfoResponse.MeansSuccess || fileInfoResponse.Contents.Length < 10)
                {
                    return null;
                }

                // The two size bytes are big-endian, so they are reversed before ToUInt16 on a
                // little-endian host; for example, 0x02 0x58 gives 600.
                int length = BitConverter.ToUInt16(
                    fileInfoResponse.Contents.SubRange(8, 2)
                                       .Reverse()
                                       .ToArray(),
                    0);

                if (maxLength != null)
                {
                    length = Math.Min(length, maxLength.Value);
                }

                var result = new byte[length];
                var index = 0;
                while (true)
                {
                    // Chunks are at most 252 bytes, a multiple of 4, so full chunks keep index on
                    // a multiple of 4 and offset / 4 loses nothing; a 600-byte file is fetched as
                    // 252, 252 and 96 bytes.
                    var getBinaryCommand = Commands.GetBinary(Math.Min(length - index, 252), index);
                    Response response;
                    try
                    {
                        response = card.Transmit(getBinaryCommand);
                    }
                    catch (SmartCardException ex)
                    {
                        // A reset card is reconnected once and the same chunk is retried; a second
                        // failure, or any other error, propagates to the caller.
                        if (ex.SmartCardErrorCode == SmartCardErrorCode.ResetCard)
                        {
                            card.Reconnect(CardProtocol.T0 | CardProtocol.T1);
                            response = card.Transmit(getBinaryCommand);
                        }
                        else
                        {
                            throw;
                        }
                    }

                    // Stopping here returns the buffer with its unread tail left as zeros.
                    if (!response.MeansSuccess && !response.MeansHasMoreData)
                    {
                        System.Diagnostics.Trace.WriteLine($"MPCOS ReadFile({directoryId},{fileId}) concluded with non-success response. Status ({response.Status1.ToString("X2")}, {response.Status2.ToString("X2")}. Read {index} of {length}.");
                        break;
                    }

                    var count = Math.Min(response.Contents.Length, length - index);
                    // This stops an empty response from looping forever, and it ends a zero-length
                    // read after the single request.
                    if (count <= 0)
                    {
                        break;
                    }

                    Buffer.BlockCopy(response.Contents, 0, result, index, count);

                    index += count;
                    if (index == length)
                    {
                        break;
                    }
                }
                return result;
            }, true);
    }
}
