/*
 * Splits a card reply into its data and the two trailing status bytes, and answers common status
 * checks on them. Instances do not change once built.
 */
using System;

using MelmeRix.Validation;

namespace MelmeRix.SmartCards {
	public class Response {
		private readonly byte[] _Contents;
		private readonly byte _Status1;
		private readonly byte _Status2;

		/// <summary>
		/// The last two bytes are the status, and the bytes before them are copied out as contents.
		/// A 2-byte reply therefore has empty contents.
		/// </summary>
		public Response(byte[] fullResponseIncludingStatusFlags) {
			ArgumentValidation.VerifyNotNull(fullResponseIncludingStatusFlags, nameof(fullResponseIncludingStatusFlags));
			int iLength = fullResponseIncludingStatusFlags.Length;
			if (iLength < 2) {
				throw (new ArgumentException("Invalid full response stream. Expected at least 2 bytes."));
			}
			_Status1 = fullResponseIncludingStatusFlags[iLength - 2];
			_Status2 = fullResponseIncludingStatusFlags[iLength - 1];
			_Contents = new byte[iLength - 2];
			Buffer.BlockCopy(fullResponseIncludingStatusFlags, 0, _Contents, 0, _Contents.Length);
		}
		public Response(byte status1, byte status2, byte[] contents = null) {
			_Status1 = status1;
			_Status2 = status2;
			_Contents = contents ?? new byte[0];
		}
		public byte Status1 => _Status1;
		public byte Status2 => _Status2;

		public byte[] Contents => _Contents;

		public bool MeansSuccess => _Status1 == 0x90 && _Status2 == 0x00;
		/// <summary>
		/// Only SW1 is tested here. SW2 gives the byte count that a Command.GetResponse can
		/// request.
		/// </summary>
		public bool MeansHasMoreData => _Status1 == 0x61;
		public bool MeansIncorrectLengthExpected => _Status1 == 0x6C && _Status2 > 0;
	} // end public class Response
} // end namespace MelmeRix.SmartCards
