/*
 * Reads files from cards whose answer-to-reset fits the second accepted layout. It selects the
 * applet and directory, then the file, reads the file's header for the size, and fetches the
 * contents in chunks of up to 252 bytes inside one Batch call. Unlike the first driver, it sends
 * no main-file select, passes the byte offset unchanged, and finds the size at header bytes 4 and
 * 5. A failed select or header step yields null, while a failed chunk ends the read with whatever
 * was fetched.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MelmeRix.Linq;
using MelmeRix.SmartCards;

namespace MelmeRix.KwCivilId
{
    internal sealed class CardDriverVersion3 : CardDriver
    {
        public static CardDriverVersion3 Default { get; } = new CardDriverVersion3();

        private CardDriverVersion3()
        {

        }

        private static readonly byte[] _AnswerToResetHead = new byte[]
        {
            0x3B, 0x7F, 0x96, 0x00,
            0x00, 0x80, 0x31, 0x80,
            0x65
        };

        private static readonly byte[] _AnswerToResetTail = new byte[]
        {
            0x85, 0x03, 0x00, 0xEF,
            0x12, 0x41, 0x40, 0x82,
            0x90, 0x00
        };

        /// <summary>
        /// Requires at least 20 bytes: bytes 0-8 must match the head, byte 9 must be an accepted
        /// card-type letter, and bytes 10-19 must match the tail.
        /// </summary>
        public override bool CanHandleCardBasedOnAtr(byte[] atr) =>
            atr != null && atr.Length >= 20
            && AcceptedCardTypes.Any(x => atr[9] == (byte)x)
            && _AnswerToResetHead.SequenceEqual(atr.SubRange(0, 9))
            && _AnswerToResetTail.SequenceEqual(atr.SubRange(10, 10));

        private static readonly CardType[] AcceptedCardTypes =
        {
            CardType.Citizen,
            CardType.Resident,
            CardType.CitizenSample,
            CardType.ResidentSample
        };

        /// <summary>
        /// The values are the ASCII codes of the letters accepted at ATR byte 9.
        /// </summary>
        private enum CardType : byte
        {
            Citizen = (byte)'R',
            Resident = (byte)'U',
            CitizenSample = (byte)'W',
            ResidentSample = (byte)'X'
        }

        private static class Commands
        {
            public static readonly Command SelectMpcosApplet = new Command(0x00, 0xA4, 0x04, 0x00, 0xA0, 0x00, 0x00, 0x00,
                0x18, 0x40, 0x00, 0x00, 0x01, 0x63, 0x42, 0x00);

            /// <summary>
            /// Directory select uses P1 0x08 here, where the first driver uses 0x01.
            /// </summary>
            public static Command SelectMpcosDirectory(byte id) => new Command(0x00, 0xA4, 0x08, 0x00, id, 0x00);

            public static Command SelectMpcosFile(byte directoryId, byte id) => new Command(0x00, 0xA4, 0x02, 0x00, directoryId, id);

            public static Command GetResponse(int length) => new Command(0x00, 0xC0, 0x00, 0x00, length);

            /// <summary>
            /// The byte offset is sent as is, with its high byte in P1 and low byte in P2 on
            /// little-endian hosts; offset 504 gives P1 0x01 and P2 0xF8.
            /// </summary>
            public static Command GetBinary(int length, int offset = 0)
            {
                var offsetBytes = BitConverter.GetBytes(offset);
                return new Command(0x00, 0xB0, offsetBytes[1], offsetBytes[0], length);
            }
        }

        public override Task<byte[]> ReadFile(Card sourceCard, byte directoryId, byte fileId, int? maxLength = null, bool reconnectMpcosAndDirectory = true) =>
            sourceCard.Batch(card =>
            {
                if (reconnectMpcosAndDirectory)
                {
                    var selectMpcosAppletResponse = card.Transmit(Commands.SelectMpcosApplet);
                    if (!selectMpcosAppletResponse.MeansSuccess && !selectMpcosAppletResponse.MeansHasMoreData)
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

                // The select's second status byte sets how much header to request. At least 9
                // bytes are required, even though the size only needs bytes 4 and 5.
                var fileInfoResponse = card.Transmit(Commands.GetResponse(selectMpcosFileResponse.Status2));
                if (!fileInfoResponse.MeansSuccess || fileInfoResponse.Contents.Length < 9)
                {
                    return null;
                }

                // The size is big-endian, so it is reversed for ToUInt16 on a little-endian host;
                // 0x01 0x2C gives 300.
                int length = BitConverter.ToUInt16(
                    fileInfoResponse.Contents.SubRange(4, 2)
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
                    // A 300-byte file is fetched as 252 bytes and then 48 bytes, each request
                    // starting at the byte offset reached so far.
                    var getBinaryCommand = Commands.GetBinary(Math.Min(length - index, 252), index);
                    Response response;
                    try
                    {
                        response = card.Transmit(getBinaryCommand);
                    }
                    catch (SmartCardException ex)
                    {
                        // Reconnects once after a card reset and retries the same chunk; other
                        // errors, or a second failure, propagate to the caller.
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
                    
                    // An error status ends the loop and returns the buffer with its unread tail
                    // still zero.
                    if (response.MeansSuccess == false && response.MeansHasMoreData == false)
                    {
                        System.Diagnostics.Trace.WriteLine($"MPCOS ReadFile({directoryId},{fileId}) concluded with non-success response. Status ({response.Status1.ToString("X2")}, {response.Status2.ToString("X2")}. Read {index} of {length}.");
                        break;
                    }

                    var count = Math.Min(response.Contents.Length, length - index);
                    // Stops on an empty response so the loop cannot spin, and ends a zero-length
                    // read after one request.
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
