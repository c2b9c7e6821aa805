using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace MelmeRix.Security
{
	/// <summary>
	/// Format agnostic extensions to a <see cref="SecureString"/> class.
	/// </summary>
	public static class SecureStringExtensions
	{
		/// <summary>
		/// Copies the characters from an instance of a <see cref="SecureString"/> class to a 
		/// char array.
		/// </summary>
		public static char[] ToCharArray(this SecureString secureString)
		{
			var charArray = new char[secureString.Length];
			IntPtr memory = Marshal.SecureStringToCoTaskMemUnicode(secureString);

			try
			{
				Marshal.Copy(memory, charArray, 0, secureString.Length);
			}
			finally
			{
				Marshal.ZeroFreeCoTaskMemUnicode(memory);
			}

			return charArray;
		}

		/// <summary>
		/// Returns each character from an instance of a <see cref="SecureString"/> class one at a time.
		/// </summary>
		public static IEnumerable<char> ToChars(this SecureString secureString)
		{
			IntPtr ptr = Marshal.SecureStringToCoTaskMemUnicode(secureString);
			try
			{
				int limit = secureString.Length * 2;
				for (var i = 0; i < limit; i += 2)
				{
					yield return (char)Marshal.ReadInt16(ptr, i);
				}
			}
			finally
			{
				Marshal.ZeroFreeCoTaskMemUnicode(ptr);
			}
		}
	}
}
