// Stand-in for the LANVANIA file-encryption driver, a Windows kernel device that the wrapper's native half
// reaches through its communication port. It really encrypts a file (AES-256-CBC) under a key of the key file
// (env LANVANIA_KEY_FILE, default /tmp/LANVANIAKeys.txt, lines "name<TAB>GUID<TAB>type<TAB>hex key"), marks the file
// with that key's GUID, keeps the ignore rules it is given in rules.txt of its folder ("persistent" or "temporary"
// TAB path; closing the port drops its temporary ones), answers In-App from env LANVANIA_INAPP (executable names
// separated by ';') and counts its operations per kind in counters.txt of its folder (env LANVANIA_DRIVER_DIR,
// default /tmp/LANVANIADriver).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace LANVANIADriver
{
    public class DriverPort : IDisposable
    {
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("LANVANIA-ENC1");
        private static readonly string[] CounterNames = { "Encrypted Local Drive", "Decrypted Local Drive", "Encrypted Removable",
            "Decrypted Removable", "Encrypted Network Share", "Decrypted Network Share", "Key Missing" };

        private static string Folder
        {
            get { return Environment.GetEnvironmentVariable("LANVANIA_DRIVER_DIR") ?? "/tmp/LANVANIADriver"; }
        }

        private static string RulesFile
        {
            get { return Path.Combine(Folder, "rules.txt"); }
        }

        public void Encrypt(string path, string keyGuid)
        {
            byte[] key = FindKey(keyGuid);
            byte[] data = File.ReadAllBytes(path);
            string oldGuid = GetFileKeyGuid(path);
            if (oldGuid != null)
            {
                data = Crypt(data.Skip(Magic.Length + 38).ToArray(), FindKey(oldGuid), false);
            }
            byte[] guid = Encoding.ASCII.GetBytes(keyGuid.PadRight(38).Substring(0, 38));
            File.WriteAllBytes(path, Magic.Concat(guid).Concat(Crypt(data, key, true)).ToArray());
            Count(0);
        }

        public void Decrypt(string path)
        {
            string guid = GetFileKeyGuid(path);
            if (guid == null)
            {
                throw new IOException("File is not encrypted: " + path);
            }
            byte[] data = File.ReadAllBytes(path);
            File.WriteAllBytes(path, Crypt(data.Skip(Magic.Length + 38).ToArray(), FindKey(guid), false));
            Count(1);
        }

        // GUID of the key the file is encrypted with, null for a plain file.
        public string GetFileKeyGuid(string path)
        {
            byte[] head = new byte[Magic.Length + 38];
            using (FileStream stream = File.OpenRead(path))
            {
                if (stream.Read(head, 0, head.Length) != head.Length || !head.Take(Magic.Length).SequenceEqual(Magic))
                {
                    return null;
                }
            }
            return Encoding.ASCII.GetString(head, Magic.Length, 38).Trim();
        }

        public bool IsInApp(string exePath)
        {
            string apps = Environment.GetEnvironmentVariable("LANVANIA_INAPP") ?? string.Empty;
            return apps.Split(';').Any(app => app.Length > 0 && string.Equals(app, Path.GetFileName(exePath), StringComparison.OrdinalIgnoreCase));
        }

        public void AddIgnoreRule(string path, bool persist)
        {
            Directory.CreateDirectory(Folder);
            File.AppendAllLines(RulesFile, new[] { (persist ? "persistent\t" : "temporary\t") + path });
        }

        public void RemoveIgnoreRule(string path)
        {
            KeepRules(rule => !rule.EndsWith("\t" + path));
        }

        // Closing the port drops its temporary rules; persistent ones stay.
        public void Dispose()
        {
            KeepRules(rule => !rule.StartsWith("temporary\t"));
        }

        private static void KeepRules(Func<string, bool> keep)
        {
            if (File.Exists(RulesFile))
            {
                File.WriteAllLines(RulesFile, File.ReadAllLines(RulesFile).Where(keep).ToArray());
            }
        }

        private static byte[] FindKey(string guid)
        {
            string keyFile = Environment.GetEnvironmentVariable("LANVANIA_KEY_FILE") ?? "/tmp/LANVANIAKeys.txt";
            string[] line = (File.Exists(keyFile) ? File.ReadAllLines(keyFile) : new string[0]).Select(l => l.Split('\t'))
                .FirstOrDefault(f => f.Length >= 4 && string.Equals(f[1], guid, StringComparison.OrdinalIgnoreCase) && f[3].Length == 64);
            if (line == null)
            {
                Count(6);
                throw new KeyNotFoundException("Key missing: " + guid);
            }
            return Enumerable.Range(0, 32).Select(i => Convert.ToByte(line[3].Substring(2 * i, 2), 16)).ToArray();
        }

        private static byte[] Crypt(byte[] data, byte[] key, bool encrypt)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                if (encrypt)
                {
                    aes.GenerateIV();
                    using (ICryptoTransform transform = aes.CreateEncryptor())
                    {
                        return aes.IV.Concat(transform.TransformFinalBlock(data, 0, data.Length)).ToArray();
                    }
                }
                aes.IV = data.Take(16).ToArray();
                using (ICryptoTransform transform = aes.CreateDecryptor())
                {
                    return transform.TransformFinalBlock(data, 16, data.Length - 16);
                }
            }
        }

        // The seven operation counters in counters.txt (0 where missing), read as the telemetry adapter (009) asks
        // for them; with reset they start again from 0.
        public static long[] ReadCounters(bool reset)
        {
            string file = Path.Combine(Folder, "counters.txt");
            long[] values = new long[CounterNames.Length];
            foreach (string line in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
            {
                int at = Array.IndexOf(CounterNames, line.Split('=')[0]);
                long value;
                if (at >= 0 && long.TryParse(line.Substring(line.IndexOf('=') + 1), out value))
                {
                    values[at] = value;
                }
            }
            if (reset && File.Exists(file))
            {
                WriteCounters(new long[CounterNames.Length]);
            }
            return values;
        }

        private static void Count(int index)
        {
            long[] values = ReadCounters(false);
            values[index]++;
            WriteCounters(values);
        }

        private static void WriteCounters(long[] values)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllLines(Path.Combine(Folder, "counters.txt"), CounterNames.Select((name, i) => name + "=" + values[i]).ToArray());
        }
    }
}
