/*
 * Copies the text of a SecureString into a plain string, StringBuilder or char array. It marshals
 * the text into unmanaged memory, copies it out, then zeroes and frees that unmanaged buffer in a
 * finally block.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace MelmeRix
{
  public static class SecureStringExtensions
  {
    public static string ToUnsecureString(this SecureString secureString)
    {
      var unmanagedString = IntPtr.Zero;
      try
      {
        unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(secureString);
#pragma warning disable CA1416 // This call site is reachable on all platforms. '[UnsupportedOSPlatform("browser")]' is unsupported on: 'ios', 'maccatalyst', 'tvos'
        return Marshal.PtrToStringUni(unmanagedString)!;
#pragma warning restore CA1416 // This call site is reachable on all platforms. '[UnsupportedOSPlatform("browser")]' is unsupported on: 'ios', 'maccatalyst', 'tvos'
      }
      finally
      {
        // Runs even if the copy throws, so the unmanaged plain-text copy is overwritten with zeros
        // and released; only the managed result keeps the characters.
        Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
      }
    }

    public static StringBuilder ToUnsecureStringBuilder(this SecureString secureString)
    {
      char[] chars = GetCharsUnsecure(secureString);
      var sb = new StringBuilder(chars.Length);
      sb.Append(chars);
      return sb;
    }

    public static char[] GetCharsUnsecure(this SecureString secureString)
    {
      var chars = new char[secureString.Length];
      var unmanagedAddress = IntPtr.Zero;
      try
      {
        unmanagedAddress = Marshal.SecureStringToBSTR(secureString);
        // The BSTR pointer addresses the first character, so copying Length characters from it
        // yields exactly the string's text.
        Marshal.Copy(unmanagedAddress, chars, 0, chars.Length);
      }
      finally
      {
        Marshal.ZeroFreeBSTR(unmanagedAddress);
      }
      return chars;
    }
  }
}
