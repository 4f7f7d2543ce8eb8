/*
 * Enforces the client's passphrase policy and builds self-decrypting HTML pages. Policy values
 * come from named registry values through ReadPolicy, each with a built-in default for when the
 * value is absent, and are re-read on every call. CheckPassphrase runs its rules in a fixed order
 * and reports only the first that fails. Html5Encrypt seals a file into a page whose script
 * reverses the sealing in the browser, and IsHtml5Encrypted recognises such pages by the marker
 * near their start.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Evtenia.SafeGuard.LANVANIA_CppWrapper;
using Microsoft.Win32;

// The wrapper's native half: the client's policy (read from the product's registry key), the passphrase rules and
// the self-decrypting HTML5 file.
internal static class NativeModule
{
    private const string PolicyKey = @"HKEY_LOCAL_MACHINE\Software\Raldafen\SafeGuard Enterprise";
    /// <summary>
    /// Written into the page head by Html5Encrypt and searched for by IsHtml5Encrypted, so it must
    /// stay within the first 512 characters of the page.
    /// </summary>
    private const string Html5Marker = "<meta name=\"generator\" content=\"LANVANIA HTML5 Encryption\">";
    /// <summary>
    /// Used for the key derivation here and also written into the page, so the browser derives the
    /// same keys.
    /// </summary>
    private const int Html5Iterations = 100000;
    /// <summary>
    /// Only lower-case keys are listed because the checks run on the lowered passphrase.
    /// </summary>
    private static readonly string[] KeyRows = { "1234567890", "qwertyuiop", "asdfghjkl", "zxcvbnm" };
    /// <summary>
    /// Keyboard columns read top to bottom, checked like KeyRows but vertically.
    /// </summary>
    private static readonly string[] KeyColumns = { "1qaz", "2wsx", "3edc", "4rfv", "5tgb", "6yhn", "7ujm", "8ik,", "9ol.", "0p;/" };

    // HTML5 file size limit in MB.
    public static int Html5FileSizeLimit
    {
        // Megabytes, default 50; Html5Encrypt multiplies by 1024 * 1024, so 50 allows up to
        // 52,428,800 bytes.
        get { return ReadPolicy("Html5FileSizeLimit", 50); }
    }

    public static T ReadPolicy<T>(string name, T defaultValue)
    {
        object value = Registry.GetValue(PolicyKey, name, null);
        // Registry.GetValue yields null for a missing value, which gives the default; a stored
        // value that can't be converted to T makes Convert.ChangeType throw instead.
        return value == null ? defaultValue : (T)Convert.ChangeType(value, typeof(T));
    }

    public static string ToPlain(SecureString password)
    {
        IntPtr text = Marshal.SecureStringToGlobalAllocUnicode(password);
        try
        {
            return Marshal.PtrToStringUni(text);
        }
        finally
        {
            // Runs even if building the string throws, so the unmanaged copy is always zeroed and
            // freed.
            Marshal.ZeroFreeGlobalAllocUnicode(text);
        }
    }

    public static PassphraseCheckResult CheckPassphrase(string pass, out string message)
    {
        // A limit of 0 for the consecutive, row or column rule turns that rule off.
        int minLength = ReadPolicy("PassphraseMinLength", 8);
        int maxLength = ReadPolicy("PassphraseMaxLength", 256);
        int consecutive = ReadPolicy("PassphraseMaxConsecutiveChars", 2);
        int rows = ReadPolicy("PassphraseMaxKeyboardRowChars", 3);
        int columns = ReadPolicy("PassphraseMaxKeyboardColumnChars", 3);
        int letters = ReadPolicy("PassphraseMinLetters", 1);
        int digits = ReadPolicy("PassphraseMinDigits", 1);
        int specials = ReadPolicy("PassphraseMinSpecialChars", 0);
        // The user name, repetition and keyboard rules use this lowered copy, so "QWER" fails like
        // "qwer"; the counting rules use the original.
        string lower = pass.ToLowerInvariant();
        message = string.Empty;
        if (pass.Length < minLength)
        {
            message = string.Format("The passphrase must be at least {0} characters long.", minLength);
            return PassphraseCheckResult.TooShort;
        }
        if (pass.Length > maxLength)
        {
            message = string.Format("The passphrase must be at most {0} characters long.", maxLength);
            return PassphraseCheckResult.TooLong;
        }
        // Skipped when the policy value is 0 or the user name is empty, since an empty name is
        // contained in every string.
        if (ReadPolicy("PassphraseCheckUserName", 1) != 0 && Environment.UserName.Length > 0 && lower.Contains(Environment.UserName.ToLowerInvariant()))
        {
            message = "The passphrase must not contain the user name.";
            return PassphraseCheckResult.Username;
        }
        // Checks each window one longer than the limit: with the default 2, "paaass" has the
        // window "aaa" with one distinct character and fails.
        if (consecutive > 0 && Runs(lower, consecutive + 1).Any(run => run.Distinct().Count() == 1))
        {
            message = string.Format("The passphrase must not contain more than {0} identical consecutive characters.", consecutive);
            return PassphraseCheckResult.Consecutives;
        }
        // With the default 3, windows of 4 are matched against each row forwards and backwards, so
        // both "qwer" and "rewq" fail.
        if (rows > 0 && Runs(lower, rows + 1).Any(run => OnKeys(run, KeyRows)))
        {
            message = string.Format("The passphrase must not contain more than {0} neighbouring keys of a keyboard row.", rows);
            return PassphraseCheckResult.SameKeyRows;
        }
        if (columns > 0 && Runs(lower, columns + 1).Any(run => OnKeys(run, KeyColumns)))
        {
            message = string.Format("The passphrase must not contain more than {0} neighbouring keys of a keyboard column.", columns);
            return PassphraseCheckResult.SameKeyColumns;
        }
        // Letters and digits are judged by Unicode categories; every character that is neither
        // counts as special below.
        if (pass.Count(char.IsLetter) < letters)
        {
            message = string.Format("The passphrase must contain at least {0} letters.", letters);
            return PassphraseCheckResult.MinChars;
        }
        if (pass.Count(char.IsDigit) < digits)
        {
            message = string.Format("The passphrase must contain at least {0} digits.", digits);
            return PassphraseCheckResult.MinNumbers;
        }
        if (pass.Count(c => !char.IsLetterOrDigit(c)) < specials)
        {
            message = string.Format("The passphrase must contain at least {0} special characters.", specials);
            return PassphraseCheckResult.MinSpecialChars;
        }
        return PassphraseCheckResult.Passed;
    }

    private static string[] Runs(string text, int length)
    {
        // One substring per start index; Math.Max keeps the count at 0 for short text, so "abc"
        // with length 4 yields none and "abcd" yields one.
        return Enumerable.Range(0, Math.Max(0, text.Length - length + 1)).Select(i => text.Substring(i, length)).ToArray();
    }

    private static bool OnKeys(string run, string[] lines)
    {
        return lines.Any(line => line.Contains(run) || new string(line.Reverse().ToArray()).Contains(run));
    }

    // Writes a page that holds the file encrypted (AES-256-CBC and HMAC-SHA256 under keys derived from the password by
    // PBKDF2-SHA256 with a random salt) and whose script gives the file back when the password is typed.
    public static void Html5Encrypt(string inPath, string outPath, string password)
    {
        string name = Path.GetFileName(inPath);
        byte[] data;
        try
        {
            using (FileStream stream = File.OpenRead(inPath))
            {
                if (stream.Length == 0)
                {
                    throw new LANVANIAFileEmptyException(name);
                }
                // The cast to long keeps the product from overflowing int for limits of 2048 MB or
                // more.
                if (stream.Length > (long)Html5FileSizeLimit * 1024 * 1024)
                {
                    throw new LANVANIAFileSizeLimitExceededException(name);
                }
                data = new byte[stream.Length];
                int read = 0;
                // Read may return fewer bytes than asked, so reading continues at the offset until
                // the buffer is full.
                while (read < data.Length)
                {
                    read += stream.Read(data, read, data.Length - read);
                }
            }
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            // Open and read failures are reported as missing read access, whatever their cause.
            throw new LANVANIAFileNoReadAccessException(name);
        }
        // A fresh salt per file gives different keys even when the same password is reused.
        byte[] salt = new byte[16];
        using (RandomNumberGenerator random = RandomNumberGenerator.Create())
        {
            random.GetBytes(salt);
        }
        // The first 32 bytes become the AES-256 key and the last 32 the HMAC key, the same split
        // the page script makes.
        byte[] keys = new Rfc2898DeriveBytes(password, salt, Html5Iterations, HashAlgorithmName.SHA256).GetBytes(64);
        byte[] sealedData;
        using (Aes aes = Aes.Create())
        {
            aes.Key = keys.Take(32).ToArray();
            // Aes.Create defaults to CBC with PKCS7 padding, which matches the browser's AES-CBC
            // decryption.
            aes.GenerateIV();
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                // Layout: salt in bytes 0-15, IV in 16-31, then ciphertext; the script reads the
                // parts at these offsets.
                sealedData = salt.Concat(aes.IV).Concat(encryptor.TransformFinalBlock(data, 0, data.Length)).ToArray();
            }
        }
        using (HMACSHA256 hmac = new HMACSHA256(keys.Skip(32).ToArray()))
        {
            // The MAC covers salt, IV and ciphertext and becomes the last 32 bytes, so a 100-byte
            // file gives 16 + 16 + 112 + 32 = 176 bytes.
            sealedData = sealedData.Concat(hmac.ComputeHash(sealedData)).ToArray();
        }
        string jsName = string.Concat(name.Select(c => char.IsLetterOrDigit(c) && c < 128 ? c.ToString() : "\\u" + ((int)c).ToString("x4")));
        // Written without a byte order mark, matching the page's UTF-8 charset declaration.
        File.WriteAllText(outPath, Html5Page.Replace("%MARKER%", Html5Marker).Replace("%NAME%", jsName)
            .Replace("%ITERATIONS%", Html5Iterations.ToString()).Replace("%DATA%", Convert.ToBase64String(sealedData)), new UTF8Encoding(false));
    }

    public static bool IsHtml5Encrypted(string path)
    {
        char[] head = new char[512];
        using (StreamReader reader = new StreamReader(path))
        {
            // ReadBlock returns the count actually read, so short files work and an empty file
            // gives false.
            return new string(head, 0, reader.ReadBlock(head, 0, head.Length)).Contains(Html5Marker);
        }
    }

    /// <summary>
    /// The script checks the MAC before decrypting, so a wrong password is reported as such rather
    /// than as a padding error, then offers the plaintext as a download under the original name.
    /// </summary>
    private const string Html5Page = @"<!DOCTYPE html>
<html><head><meta charset=""utf-8"">%MARKER%<title>Encrypted file</title></head>
<body style=""font-family: sans-serif"">
<h3>Encrypted file: <span id=""name""></span></h3>
<p>Type the password to get the file back.</p>
<input type=""password"" id=""password"" autofocus> <button id=""decrypt"">Decrypt</button>
<p id=""status""></p>
<script>
var file = { name: ""%NAME%"", iterations: %ITERATIONS%, data: ""%DATA%"" };
document.getElementById(""name"").textContent = file.name;
document.getElementById(""password"").onkeydown = function (e) { if (e.key === ""Enter"") decrypt(); };
document.getElementById(""decrypt"").onclick = decrypt;
async function decrypt() {
  var status = document.getElementById(""status"");
  try {
    var raw = Uint8Array.from(atob(file.data), function (c) { return c.charCodeAt(0); });
    var sealed = raw.subarray(0, raw.length - 32);
    var pass = await crypto.subtle.importKey(""raw"", new TextEncoder().encode(document.getElementById(""password"").value), ""PBKDF2"", false, [""deriveBits""]);
    var bits = new Uint8Array(await crypto.subtle.deriveBits({ name: ""PBKDF2"", salt: raw.subarray(0, 16), iterations: file.iterations, hash: ""SHA-256"" }, pass, 512));
    var macKey = await crypto.subtle.importKey(""raw"", bits.subarray(32), { name: ""HMAC"", hash: ""SHA-256"" }, false, [""verify""]);
    if (!await crypto.subtle.verify(""HMAC"", macKey, raw.subarray(raw.length - 32), sealed)) {
      status.textContent = ""Wrong password."";
      return;
    }
    var aesKey = await crypto.subtle.importKey(""raw"", bits.subarray(0, 32), ""AES-CBC"", false, [""decrypt""]);
    var plain = await crypto.subtle.decrypt({ name: ""AES-CBC"", iv: raw.subarray(16, 32) }, aesKey, sealed.subarray(32));
    var link = document.createElement(""a"");
    link.href = URL.createObjectURL(new Blob([plain]));
    link.download = file.name;
    link.textContent = ""Save "" + file.name;
    document.body.appendChild(link);
    link.click();
    status.textContent = ""Decrypted."";
  } catch (e) {
    status.textContent = ""Decryption failed: "" + e;
  }
}
</script>
</body></html>
";
}
