/*
 * The settings a test changes: environment variables and registry values (policy under HKLM, settings under HKCU),
 * each set (null: removed) and put back as it was by Dispose, for the parts all read the same process environment
 * and Mono's registry. Secure gives a password as the screens and the add-in hand it on.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Microsoft.Win32;

namespace Tests
{
    internal sealed class TestSettings : IDisposable
    {
        public const string ProductKey = @"HKEY_LOCAL_MACHINE\Software\Raldafen\SafeGuard Enterprise";
        private readonly List<Action> restore = new List<Action>();

        public void SetEnv(string name, string value)
        {
            string old = Environment.GetEnvironmentVariable(name);
            restore.Add(() => Environment.SetEnvironmentVariable(name, old));
            Environment.SetEnvironmentVariable(name, value);
        }

        public void SetPolicy(string name, object value)
        {
            Set(ProductKey, name, value);
        }

        /// <summary>Sets a value of a key given with its hive, e.g. HKEY_LOCAL_MACHINE\Software\...</summary>
        public void Set(string key, string name, object value)
        {
            object old = Registry.GetValue(key, name, null);
            restore.Add(() => Write(key, name, old));
            Write(key, name, value);
        }

        public void Dispose()
        {
            restore.Reverse();
            restore.ForEach(action => action());
            restore.Clear();
        }

        public static SecureString Secure(string text)
        {
            var secure = new SecureString();
            foreach (char c in text)
            {
                secure.AppendChar(c);
            }
            return secure;
        }

        private static void Write(string key, string name, object value)
        {
            RegistryKey hive = key.StartsWith("HKEY_CURRENT_USER") ? Registry.CurrentUser : Registry.LocalMachine;
            using (RegistryKey opened = hive.CreateSubKey(key.Substring(key.IndexOf('\\') + 1)))
            {
                if (value != null)
                {
                    opened.SetValue(name, value);
                }
                else
                {
                    opened.DeleteValue(name, false);
                }
            }
        }
    }
}
