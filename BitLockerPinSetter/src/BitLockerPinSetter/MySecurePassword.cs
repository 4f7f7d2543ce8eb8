/*
 * A copy of the characters of a SecureString, checked against the rules of the PIN dialog: equal to
 * another entry, characters below 256 only, digits only, length within the policy's bounds. Clear
 * and Dispose wipe the copy.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace BitLockerPinSetter
{
    public class MySecurePassword : IDisposable
    {
        private readonly char[] chars;

        public MySecurePassword(SecureString password)
        {
            chars = ToChars(password);
        }

        public bool CompareTo(SecureString other)
        {
            char[] otherChars = ToChars(other);
            bool equal = otherChars.Length == chars.Length;
            for (int i = 0; equal && i < chars.Length; i++)
            {
                equal = chars[i] == otherChars[i];
            }
            Array.Clear(otherChars, 0, otherChars.Length);
            return equal;
        }

        public bool HasAsciiCharactersOnly()
        {
            return Array.TrueForAll(chars, c => c < 256);
        }

        public bool IsOnlyDigits()
        {
            return Array.TrueForAll(chars, c => c >= '0' && c <= '9');
        }

        public bool MinMaxLen(int min, int max)
        {
            return chars.Length >= min && chars.Length <= max;
        }

        public void Clear()
        {
            Array.Clear(chars, 0, chars.Length);
        }

        public void Dispose()
        {
            Clear();
        }

        private static char[] ToChars(SecureString password)
        {
            IntPtr text = Marshal.SecureStringToGlobalAllocUnicode(password);
            try
            {
                char[] result = new char[password.Length];
                Marshal.Copy(text, result, 0, result.Length);
                return result;
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(text);
            }
        }
    }
}
