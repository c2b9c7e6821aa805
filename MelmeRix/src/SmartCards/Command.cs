/*
 * Models a smart card command APDU and converts it to and from raw bytes. A command has a
 * four-byte header, optional data and an optional expected response length. GenerateBytes writes
 * short form, or extended form once the data exceeds 255 bytes or the expected length exceeds 256.
 * ParseBytes reads either form back into a new Command. The setters can change a command after it
 * is built, and both Case and GenerateBytes use the current values.
 */
using System;
using System.Linq;
using System.Text;

using MelmeRix.Validation;

namespace MelmeRix.SmartCards {
	public class Command {
		/// <summary>
		/// Limits in bytes. The LC limits cap the data field. The LE limits cap the expected
		/// length, where an encoded 0 stands for the maximum, hence 256 and 65536. The LENGTH
		/// limits cap a whole APDU: 4 + 1 + 255 + 1 = 261 in short form, and 4 + 3 + 65535 + 2 =
		/// 65544 in extended form.
		/// </summary>
		public const int MAXEXTENDEDLC = 65535;
		public const int MAXEXTENDEDLE = 65536;
		public const int MAXEXTENDEDLENGTH = 65544;
		public const int MAXSHORTLC = 255;
		public const int MAXSHORTLE = 256;
		public const int MAXSHORTLENGTH = 261;
		public const int MINLENGTH = 4;
		private byte _Class;
		private byte _Instruction;
		/// <summary>
		/// Null means no Le byte is emitted, which differs from a value that encodes as 0. The
		/// public property reads null as 0.
		/// </summary>
		private int? _ExpectedResponseLength;
		private byte _Parameter1;
		private byte _Parameter2;
		private byte[] _Data;
		public Command(byte @class, byte instruction, byte parameter1, byte parameter2) {
			_Class = @class;
			_Instruction = instruction;
			_Parameter1 = parameter1;
			_Parameter2 = parameter2;
			_Data = null;
		}
		/// <summary>
		/// A value above 256 makes the command extended.
		/// </summary>
		public Command(byte @class, byte instruction, byte parameter1, byte parameter2, int expectedResponseLength) {
			ArgumentValidation.VerifyBetween(expectedResponseLength, 0, MAXEXTENDEDLE, nameof(expectedResponseLength));
			_Class = @class;
			_Instruction = instruction;
			_Parameter1 = parameter1;
			_Parameter2 = parameter2;
			_Data = null;
			_ExpectedResponseLength = expectedResponseLength;
		}
		/// <summary>
		/// Stores the caller's array itself, so later changes to that array show in this command.
		/// </summary>
		public Command(byte @class, byte instruction, byte parameter1, byte parameter2, byte[] data) {
			ArgumentValidation.VerifyNotNull(data, nameof(data));
			ArgumentValidation.VerifyLessThan(data.Length, MAXEXTENDEDLC, nameof(data), $"Expected data array to be no larger than {MAXEXTENDEDLC}.");
			_Class = @class;
			_Instruction = instruction;
			_Parameter1 = parameter1;
			_Parameter2 = parameter2;
			_Data = data;
		}
		/// <summary>
		/// Prepends the first byte to the rest, so at least one data byte is always given, then
		/// defers to the array constructor and its checks.
		/// </summary>
		public Command(byte @class, byte instruction, byte parameter1, byte parameter2, byte firstDataByte, params byte[] moreData)
			: this(@class, instruction, parameter1, parameter2, new[] { firstDataByte }.Concat(moreData).ToArray()) {
		}
		public Command(byte @class, byte instruction, byte parameter1, byte parameter2, byte[] data, int expectedResponseLength) {
			ArgumentValidation.VerifyNotNull(data, nameof(data));
			ArgumentValidation.VerifyLessThan(data.Length, MAXEXTENDEDLC, nameof(data), $"Expected data array to be no larger than {MAXEXTENDEDLC}.");
			ArgumentValidation.VerifyBetween(expectedResponseLength, 0, MAXEXTENDEDLE, nameof(expectedResponseLength));
			_Class = @class;
			_Instruction = instruction;
			_Parameter1 = parameter1;
			_Parameter2 = parameter2;
			_Data = data;
			_ExpectedResponseLength = expectedResponseLength;
		}
		/// <summary>
		/// Case 1 has no data and no Le, 2 has Le only, 3 has data only, and 4 has both. An Le of 0
		/// counts as absent here. Example: 3 data bytes with Le 256 gives 4 + 0 = case 4.
		/// </summary>
		public int Case =>
		DataLength == 0
			? (ExpectedResponseLength == 0 ? 1 : ExpectedResponseLength > 0 ? 2 : 4)
			: DataLength > 0
				? (ExpectedResponseLength == 0 ? 3 : 4)
				: 4;
		public byte Class {
			get {
				return _Class;
			}
			set {
				_Class = value;
			}
		}
		public byte Instruction {
			get {
				return _Instruction;
			}
			set {
				_Instruction = value;
			}
		}
		/// <summary>
		/// Uses the same rule as GenerateBytes. When no Le is set, the comparison is false, so only
		/// the data length can make the command extended.
		/// </summary>
		public bool IsExtended => DataLength > MAXSHORTLC || _ExpectedResponseLength > MAXSHORTLE;
		public int DataLength => _Data?.Length ?? 0;
		/// <summary>
		/// Setting any value here, 0 included, makes GenerateBytes emit Le bytes. The setter does
		/// no range check.
		/// </summary>
		public int ExpectedResponseLength {
			get {
				return _ExpectedResponseLength ?? 0;
			}
			set {
				_ExpectedResponseLength = value;
			}
		}
		public byte Parameter1 {
			get {
				return _Parameter1;
			}
			set {
				_Parameter1 = value;
			}
		}
		public byte Parameter2 {
			get {
				return _Parameter2;
			}
			set {
				_Parameter2 = value;
			}
		}
		/// <summary>
		/// Sizes the buffer first, then writes the header, the optional 00 marker, Lc and data, and
		/// finally Le. Short example: 3 data bytes with Le 256 gives 4 + 4 + 1 = 9 bytes, with Le
		/// written as 256 &amp; 0xFF = 0. Extended example: 300 data bytes and no Le gives 4 + 301
		/// + 1 + 1 = 307 bytes, laid out as header, 00, 01, 2C, then the data.
		/// </summary>
		public byte[] GenerateBytes() {
			int iCommandLength = 4;

			int iDataLength = 0;
			if (_Data != null) {
				iDataLength = _Data.Length;
				iCommandLength += iDataLength + 1;
			}
			if (_ExpectedResponseLength.HasValue) {
				iCommandLength += 1;
			}
			// should we use extended format?
			bool bExtended = iDataLength > MAXSHORTLC || _ExpectedResponseLength > MAXSHORTLE;
			// extended
			if (bExtended) {
				// Counts the 00 marker, which appears only once even when both Lc and Le follow
				// it.
				iCommandLength += 1;
				// extended length info is prefixed by 0
				if (iDataLength > 0) {
					iCommandLength += 1;
				}
				if (_ExpectedResponseLength.HasValue) {
					iCommandLength += 1;
				}
			}

			// build command data
			byte[] abCommand = new byte[iCommandLength];
			int idx = 0;

			// header first
			abCommand[idx++] = _Class;
			abCommand[idx++] = _Instruction;
			abCommand[idx++] = _Parameter1;
			abCommand[idx++] = _Parameter2;

			// extended length info is prefixed by 0
			if (bExtended) {
				// ParseBytes reads a 00 at this position in an APDU longer than 5 bytes as this
				// marker.
				abCommand[idx++] = 0;
			}

			if (iDataLength > 0) {
				if (bExtended) {
					abCommand[idx++] = (byte)((iDataLength >> 8) & MAXSHORTLC);
				}
				abCommand[idx++] = (byte)(iDataLength & MAXSHORTLC);
				Buffer.BlockCopy(_Data, 0, abCommand, idx, iDataLength);
				idx += iDataLength;
			}

			if (_ExpectedResponseLength.HasValue) {
				if (bExtended) {
					// For Le 65536 the high byte is 256 & 0xFF = 0 and the low byte is 0. So 00 00
					// encodes the maximum, and ParseBytes reads it back that way.
					abCommand[idx++] = (byte)(_ExpectedResponseLength >> 8 & MAXSHORTLC);
				}
				abCommand[idx] = (byte)(_ExpectedResponseLength & MAXSHORTLC);
			}

			return abCommand;
		}
		public byte[] GetData() {
			return _Data;
		}
		public string GetInstructionName() {
			return GetInstructionName(_Instruction);
		}
		/// <summary>
		/// Only the listed codes get a name, and any other code returns null.
		/// </summary>
		public static string GetInstructionName(byte instructionCode) {
			switch (instructionCode) {
				case 0x0e: { return "ERASE BINARY"; }
				case 0x20: { return "VERIFY"; }
				case 0x70: { return "MANAGE CHANNEL"; }
				case 0x82: { return "EXTERNAL AUTHENTICATE"; }
				case 0x84: { return "GET CHALLENGE"; }
				case 0x88: { return "INTERNAL AUTHENTICATE"; }
				case 0xa4: { return "SELECT FILE"; }
				case 0xb0: { return "READ BINARY"; }
				case 0xb2: { return "READ RECORD"; }
				case 0xc0: { return "GET RESPONSE"; }
				case 0xc2: { return "ENVELOPE"; }
				case 0xca: { return "GET DATA"; }
				case 0xd0: { return "WRITE BINARY"; }
				case 0xd2: { return "WRITE RECORD"; }
				case 0xd6: { return "UPDATE BINARY"; }
				case 0xda: { return "PUT DATA"; }
				case 0xdc: { return "UPDATE RECORD"; }
				case 0xe2: { return "APPEND RECORD"; }
				default: { return null; }
			}
		}
		public static Command ParseBytes(byte[] fullCommandApdu) {
			ArgumentValidation.VerifyNotNull(fullCommandApdu, nameof(fullCommandApdu));
			return ParseBytes(fullCommandApdu, 0, fullCommandApdu.Length);
		}
		/// <summary>
		/// Chooses the layout from the total length and the byte after the header. 00 B0 00 00 00
		/// (5 bytes) has Le 256. 00 A4 04 00 02 3F 00 has Lc 2 and data 3F 00, and a trailing 00
		/// would add Le 256. 00 B0 00 00 00 01 00 has an extended Le of 256. Bad bounds throw
		/// ArgumentOutOfRangeException, and a malformed layout throws InvalidOperationException.
		/// </summary>
		public static Command ParseBytes(byte[] fullCommandApdu, int nOffset, int nLength) {
			ArgumentValidation.VerifyNotNull(fullCommandApdu, nameof(fullCommandApdu));
			if (nOffset < 0 || nLength < 0 || nOffset + nLength > fullCommandApdu.Length) {
				throw (new ArgumentOutOfRangeException());
			}

			// can't be too short or too long
			if (nLength < MINLENGTH || nLength > MAXEXTENDEDLENGTH) {
				throw (new InvalidOperationException("Invalid Command/APDU"));
			}

			// read in all bytes
			byte bClass = fullCommandApdu[nOffset++];
			byte bInstruction = fullCommandApdu[nOffset++];
			byte bParameter1 = fullCommandApdu[nOffset++];
			byte bParameter2 = fullCommandApdu[nOffset++];

			int nLc;
			byte[] abData;
			int nLe;

			// simple case - no Lc & no data or Le 
			if (nLength == MINLENGTH) {
				return (new Command(bClass, bInstruction, bParameter1, bParameter2));
			}

			// read next byte
			nLc = fullCommandApdu[nOffset++];
			// another simple case - no data length info and single Le byte
			if (nLength == MINLENGTH + 1) {
				// A lone byte after the header is Le, where 0 stands for 256.
				nLe = (nLc == 0 ? MAXSHORTLE : nLc);
				return (new Command(bClass, bInstruction, bParameter1, bParameter2, nLe));
			}
			// is length 0?
			if (nLc == 0) {
				// must contain extended Lc at a minimum
				if (nLength < MINLENGTH + 1 + 2) {
					throw (new InvalidOperationException("Invalid Command/APDU"));
				}

				// position of Lc suggests extended length
				nLc = (fullCommandApdu[nOffset] << 8) + fullCommandApdu[nOffset + 1];
				nOffset += 2;

				// if there is nothing else then this is Le
				if (nLength == MINLENGTH + 3) {
					// Exactly three bytes after the header form an extended Le with no data, where
					// 00 00 means 65536.
					nLe = nLc == 0 ? MAXEXTENDEDLE : nLc;
					return (new Command(bClass, bInstruction, bParameter1, bParameter2, nLe));
				}

				// Rejects a declared data length longer than the bytes present, and also an
				// extended Lc of zero.
				if (nLength < MINLENGTH + 3 + nLc || nLc == 0) {
					throw (new InvalidOperationException("Invalid Command/APDU"));
				}

				// all following bytes are data
				abData = new byte[nLc];
				Buffer.BlockCopy(fullCommandApdu, nOffset, abData, 0, nLc);
				nOffset += nLc;

				// check if there is nothing more to parse (exclude Le)
				if (nLength == MINLENGTH + 3 + nLc) {
					return (new Command(bClass, bInstruction, bParameter1, bParameter2, abData));
				}

				// if there are two extra bytes...just assume it's Le
				if (nLength != MINLENGTH + 3 + nLc + 2) {
					throw (new InvalidOperationException("Invalid Command/APDU"));
				}

				nLe = (fullCommandApdu[nOffset] << 8) + fullCommandApdu[nOffset + 1];
				nLe = nLe == 0 ? MAXEXTENDEDLE : nLe;
				return (new Command(bClass, bInstruction, bParameter1, bParameter2, abData, nLe));
			}

			// small length
			if (nLength < nLc + MINLENGTH + 1) {
				throw (new InvalidOperationException("Invalid Command/APDU"));
			}
			abData = new byte[nLc];
			Buffer.BlockCopy(fullCommandApdu, nOffset, abData, 0, nLc);
			nOffset += nLc;

			// does that end the command?
			if (nLength == nLc + MINLENGTH + 1) {
				return (new Command(bClass, bInstruction, bParameter1, bParameter2, abData));
			}

			// is there one more byte left that must be Le?
			if (nLength == nLc + MINLENGTH + 1 + 1) {
				nLe = fullCommandApdu[nOffset];
				return (new Command(bClass, bInstruction, bParameter1, bParameter2, abData, (nLe == 0 ? MAXSHORTLE : nLe)));
			}

			// there is something wrong with this...
			throw (new InvalidOperationException("Invalid Command/APDU"));
		}
		/// <summary>
		/// Null removes the data, so no Lc is emitted. A non-null array must hold 1 to 65535 bytes
		/// and is stored by reference.
		/// </summary>
		public void SetData(byte[] vbData) {
			if (vbData != null) {
				if (vbData.Length == 0 || vbData.Length > MAXEXTENDEDLC) {
					throw (new ArgumentOutOfRangeException());
				}
			}
			_Data = vbData;
		}
		/// <summary>
		/// Copies the slice into a new array, so later changes to the source do not reach the
		/// command.
		/// </summary>
		public void SetData(byte[] vbData, int nOffset, int nLength) {
			ArgumentValidation.VerifyNotNull(vbData, nameof(vbData));
			if (nOffset < 0 || nLength <= 0 || nLength > MAXEXTENDEDLC || nOffset + nLength > vbData.Length) {
				throw (new ArgumentOutOfRangeException());
			}
			_Data = new byte[nLength];
			Buffer.BlockCopy(vbData, nOffset, _Data, 0, nLength);
		}
		/// <summary>
		/// Builds SELECT (A4) with P1 04 and the identifier as data. No Le is set.
		/// </summary>
		public static Command SelectApplet(byte[] appletId) {
			return (new Command(0x00, 0xA4, 0x04, 0, appletId));
		}
		/// <summary>
		/// Encodes the identifier as ASCII unless another encoding is given.
		/// </summary>
		public static Command SelectApplet(string appletId, Encoding encoding = null) {
			return (SelectApplet((encoding ?? Encoding.ASCII).GetBytes(appletId)));
		}
		/// <summary>
		/// Builds GET RESPONSE (C0) carrying only an Le, for example the SW2 count from a Response
		/// whose MeansHasMoreData is true.
		/// </summary>
		public static Command GetResponse(int length) {
			return (new Command(0x00, 0xC0, 0x00, 0x00, length));
		}
	} // end public class Command
} // end namespace MelmeRix.SmartCards
