/*
 * Exception that carries a smart card error code, with helpers that turn raw return values into
 * exceptions. Verify throws only when the value is not Success.
 */
using System;
using System.Runtime.Serialization;

namespace MelmeRix.SmartCards {
	[Serializable]
	public class SmartCardException : Exception {
		public SmartCardErrorCode SmartCardErrorCode { get; private set; }

		internal SmartCardException(SmartCardErrorCode smartCardErrorCode) {
			SmartCardErrorCode = smartCardErrorCode;
		}
		internal SmartCardException(string message, SmartCardErrorCode smartCardErrorCode) : base(message) {
			SmartCardErrorCode = smartCardErrorCode;
		}
		internal SmartCardException(string message, Exception inner, SmartCardErrorCode smartCardErrorCode) : base(message, inner) {
			SmartCardErrorCode = smartCardErrorCode;
		}
		/// <summary>
		/// The code is passed in here rather than read back from the serialization info.
		/// </summary>
		protected SmartCardException(SerializationInfo info, StreamingContext context, SmartCardErrorCode smartCardErrorCode) : base(info, context) {
			SmartCardErrorCode = smartCardErrorCode;
		}
		internal static SmartCardException FromCode(uint code) {
			return FromCode((SmartCardErrorCode)code);
		}
		internal static SmartCardException FromCode(SmartCardErrorCode code) {
			// The message comes from the code's description. The exceptions thrown by Verify keep
			// the default message.
			return (new SmartCardException(code.GetDescription(false), code));
		}
		internal static void Verify(uint returnValue) {
			if (returnValue != (uint)SmartCardErrorCode.Success) {
				throw (new SmartCardException((SmartCardErrorCode)returnValue));
			}
		}
		internal static void Verify(SmartCardErrorCode returnValue) {
			if (returnValue != SmartCardErrorCode.Success) {
				throw (new SmartCardException(returnValue));
			}
		}
	} // end public class SmartCardException
} // end namespace MelmeRix.SmartCards
