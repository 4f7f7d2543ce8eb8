/*
 * Tests LANVANIACppWrapper against files in a folder created for each test. The constructor points
 * the key store, driver folder and log at that folder through environment variables and writes a
 * key file with two keys; policy values are set with TestSettings.SetPolicy. Dispose calls
 * Cleanup, restores the settings and deletes the folder. The tests cover policy defaults,
 * passphrase rules, HTML5 pages (decrypted again by a node script), file errors, the key store,
 * in-place file encryption, ignore rules, the telemetry pipe and mail logging.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading.Tasks;
using Evtenia.SafeGuard.LANVANIA_CppWrapper;
using Xunit;
using static Tests.TestSettings;

namespace Tests.LANVANIA
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another, so the tests that share the log
    /// and settings never overlap.
    /// </summary>
    [Collection("SGM log")]
    public class LANVANIACppWrapperTests : IDisposable
    {
        /// <summary>
        /// The GUIDs appear both in the key file lines and in the expected key data.
        /// </summary>
        private const string Kepler = "{11111111-2222-3333-4444-555555555555}";
        private const string Alice = "{aaaaaaaa-2222-3333-4444-555555555555}";
        private readonly TestSettings settings = new TestSettings();
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lanvania-" + Guid.NewGuid())).FullName;
        private readonly LANVANIACppWrapper wrapper = LANVANIACppWrapper.GetInstance();

        public LANVANIACppWrapperTests()
        {
            settings.SetEnv("LANVANIA_KEY_FILE", Path.Combine(dir, "keys.txt"));
            settings.SetEnv("LANVANIA_DRIVER_DIR", Path.Combine(dir, "driver"));
            settings.SetEnv("SGM_LOG_FILE", Path.Combine(dir, "log.txt"));
            // Each key line has four tab-separated fields: name, GUID, a number and 64 characters
            // of key data. Keys_ComeFromTheKeyStore later rewrites this file.
            File.WriteAllLines(Path.Combine(dir, "keys.txt"), new[] {
                "Alice\t" + Alice + "\t1\t" + new string('a', 64), "Kepler\t" + Kepler + "\t2\t" + new string('7', 64) });
        }

        public void Dispose()
        {
            // Cleanup runs first, while the folder and the variables still exist.
            LANVANIACppWrapper.Cleanup();
            settings.Dispose();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// CallerFilePath is filled in at compile time with this source file's path, so the script
        /// is found next to the source rather than the build output.
        /// </summary>
        private static string BrowserScript([CallerFilePath] string source = null)
        {
            return Path.Combine(Path.GetDirectoryName(source), "html5_browser.js");
        }

        private string Write(string name, byte[] content)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, content);
            return path;
        }

        [Fact]
        public void Policy_IsReadFromTheProductKeyWithDefaults()
        {
            // With these five values unset, the getters give their defaults: enabled, not location
            // based, no domains, AlwaysAsk and 50.
            foreach (string name in new[] { "OutlookAddinEnabled", "LocationBasedEncryption", "InternalMailDomains", "InternalMailAction", "Html5FileSizeLimit" })
            {
                settings.SetPolicy(name, null);
            }
            Assert.True(wrapper.IsPluginEnabled());
            Assert.False(wrapper.IsLocationBasedEncryption());
            Assert.Equal("", wrapper.GetInternalMailDomains());
            Assert.Equal(LANVANIAInternalMailAction.AlwaysAsk, wrapper.GetInternalMailAction());
            Assert.Equal(50, wrapper.GetHtml5FileSizeLimit());

            settings.SetPolicy("OutlookAddinEnabled", 0);
            settings.SetPolicy("LocationBasedEncryption", 1);
            settings.SetPolicy("InternalMailDomains", "corp.example, example.org");
            settings.SetPolicy("InternalMailAction", 2);
            settings.SetPolicy("Html5FileSizeLimit", 7);
            Assert.False(wrapper.IsPluginEnabled());
            Assert.True(wrapper.IsLocationBasedEncryption());
            Assert.Equal("corp.example, example.org", wrapper.GetInternalMailDomains());
            // Policy value 2 reads back as InternalMailConditional.
            Assert.Equal(LANVANIAInternalMailAction.InternalMailConditional, wrapper.GetInternalMailAction());
            Assert.Equal(7, wrapper.GetHtml5FileSizeLimit());
        }

        [Fact]
        public void PassphraseRules_NameTheFirstRuleBroken()
        {
            string message;
            Assert.Equal(PassphraseCheckResult.Passed, wrapper.CheckPassphraseRules(Secure("Tr0ub4dor&3x"), out message));
            Assert.Equal("", message);
            Assert.True(wrapper.CheckBodyContainsPassword("see Tr0ub4dor&3x", Secure("Tr0ub4dor&3x")));
            Assert.False(wrapper.CheckBodyContainsPassword("see Tr0ub4dor", Secure("Tr0ub4dor&3x")));

            // Each passphrase is built to break one rule. "Ab1xy" has 5 characters, and 6 × 43 =
            // 258 characters is too long. One case embeds the current user name. "Passsw0rd"
            // repeats "s" three times. "qwer" runs along a keyboard row and "1qaz" down a column.
            // "19283746" has only digits, and "Passwordxyz" has none.
            var cases = new Dictionary<string, PassphraseCheckResult>
            {
                { "Ab1xy", PassphraseCheckResult.TooShort },
                { string.Concat(Enumerable.Repeat("Ax7Bm2", 43)), PassphraseCheckResult.TooLong },
                { "Zx9" + Environment.UserName + "Qm4", PassphraseCheckResult.Username },
                { "Passsw0rd", PassphraseCheckResult.Consecutives },
                { "Xqwer7Lmg", PassphraseCheckResult.SameKeyRows },
                { "Zk1qaz9Lm", PassphraseCheckResult.SameKeyColumns },
                { "19283746", PassphraseCheckResult.MinChars },
                { "Passwordxyz", PassphraseCheckResult.MinNumbers },
            };
            foreach (KeyValuePair<string, PassphraseCheckResult> weak in cases)
            {
                Assert.Equal(weak.Value, wrapper.CheckPassphraseRules(Secure(weak.Key), out message));
                // Every failure comes with a non-empty message.
                Assert.NotEmpty(message);
            }

            // "Tr0ub4dor&3x" has 12 characters, so a minimum of 13 rejects it and the message
            // mentions 13. Adding "y" makes 13 characters, but it still has only one special
            // character, "&", where two are now required.
            settings.SetPolicy("PassphraseMinSpecialChars", 2);
            settings.SetPolicy("PassphraseMinLength", 13);
            Assert.Equal(PassphraseCheckResult.TooShort, wrapper.CheckPassphraseRules(Secure("Tr0ub4dor&3x"), out message));
            Assert.Contains("13", message);
            Assert.Equal(PassphraseCheckResult.MinSpecialChars, wrapper.CheckPassphraseRules(Secure("Tr0ub4dor&3xy"), out message));
        }

        [Fact]
        public void Html5Encrypt_WritesAPageThatGivesTheFileBackInABrowser()
        {
            // 3000 bytes of (i × 7) cut to a byte, so the pattern wraps and covers many byte
            // values (i = 40 gives 280, stored as 24).
            byte[] content = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();
            string html = Path.Combine(dir, "report_pdf.html");
            wrapper.HTML5Encrypt(Write("report.pdf", content), html, Secure("Tr0ub4dor&3x"));
            Assert.True(wrapper.IsHTML5Encrypted(html));
            Assert.False(wrapper.IsHTML5Encrypted(Path.Combine(dir, "report.pdf")));

            // The script takes the page, the password and an output folder, and prints the path of
            // the file it writes.
            ProcessStartInfo start = new ProcessStartInfo("node", string.Format("\"{0}\" \"{1}\" \"Tr0ub4dor&3x\" \"{2}\"",
                BrowserScript(), html, Path.Combine(dir, "out"))) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process node = Process.Start(start))
            {
                // Standard output is read to the end before WaitForExit, so the child cannot block
                // on a full pipe.
                string output = node.StandardOutput.ReadToEnd().Trim();
                node.WaitForExit();
                Assert.Equal(Path.Combine(dir, "out", "report.pdf"), output);
            }
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(dir, "out", "report.pdf")));
        }

        [Fact]
        public void Html5Encrypt_RejectsEmptyTooBigAndUnreadableFiles()
        {
            // A limit of 1 means 1024 × 1024 bytes. The test shows the bound is inclusive: 1048577
            // bytes are rejected and 1048576 bytes are accepted.
            settings.SetPolicy("Html5FileSizeLimit", 1);
            SecureString password = Secure("Tr0ub4dor&3x");
            string html = Path.Combine(dir, "x.html");
            // The empty-file exception's message is the file's name.
            Assert.Equal("empty.txt", Assert.Throws<LANVANIAFileEmptyException>(() => wrapper.HTML5Encrypt(Write("empty.txt", new byte[0]), html, password)).Message);
            Assert.Throws<LANVANIAFileSizeLimitExceededException>(() => wrapper.HTML5Encrypt(Write("big.bin", new byte[1024 * 1024 + 1]), html, password));
            wrapper.HTML5Encrypt(Write("fits.bin", new byte[1024 * 1024]), html, password);
            // A file that does not exist is reported as having no read access.
            Assert.Throws<LANVANIAFileNoReadAccessException>(() => wrapper.HTML5Encrypt(Path.Combine(dir, "missing.txt"), html, password));
        }

        [Fact]
        public void Keys_ComeFromTheKeyStore()
        {
            // Keys come back in key-file order, Alice then Kepler.
            Assert.Equal(new[] { "Alice " + Alice, "Kepler " + Kepler }, wrapper.GetAllUserKeys().Select(k => k.Name + " " + k.Guid));
            Assert.Equal(Kepler, wrapper.GetKeplerEncryptionKey().Guid);
            Assert.True(wrapper.IsKeyringAccessible());

            // With the key field empty, the Kepler key is still found by name, but the keyring
            // counts as not accessible.
            File.WriteAllLines(Path.Combine(dir, "keys.txt"), new[] { "Kepler\t" + Kepler + "\t2\t" });
            Assert.Equal("Kepler", wrapper.GetKeplerEncryptionKey().Name);
            Assert.False(wrapper.IsKeyringAccessible());

            File.Delete(Path.Combine(dir, "keys.txt"));
            // Without a key file, both lookups return null instead of throwing.
            Assert.Null(wrapper.GetAllUserKeys());
            Assert.Null(wrapper.GetKeplerEncryptionKey());
            Assert.False(wrapper.IsKeyringAccessible());
        }

        [Fact]
        public void FileEncryption_EncryptsUnderTheKeyAndDecryptsBack()
        {
            byte[] content = System.Text.Encoding.UTF8.GetBytes("quarterly figures");
            string path = Write("figures.txt", content);
            LANVANIAEncryptionKey key;
            Assert.False(wrapper.IsEncrypted(path, out key));

            // The file is encrypted in place under the Kepler key, and IsEncrypted then reports
            // that key.
            wrapper.Encrypt(path, wrapper.GetKeplerEncryptionKey());
            Assert.DoesNotContain("quarterly", File.ReadAllText(path));
            Assert.True(wrapper.IsEncrypted(path, out key));
            Assert.Equal("Kepler", key.Name);
            wrapper.Decrypt(path);
            Assert.Equal(content, File.ReadAllBytes(path));
        }

        [Fact]
        public void ClearIgnoreRules_KeepsThePersistentRulesUnlessAskedToClearThem()
        {
            // Rules are kept in rules.txt in the driver folder. A persistent rule is written as
            // "persistent", a tab, then the path.
            string rules = Path.Combine(dir, "driver", "rules.txt");
            wrapper.CreateIgnoreRule("/tmp/plugin", false);
            wrapper.CreateIgnoreRule("/tmp/kept", true);
            // false clears only the non-persistent rules; true clears them all.
            wrapper.ClearIgnoreRules(false);
            Assert.Equal(new[] { "persistent\t/tmp/kept" }, File.ReadAllLines(rules));
            wrapper.CreateIgnoreRule("/tmp/plugin", false);
            wrapper.ClearIgnoreRules(true);
            Assert.Empty(File.ReadAllLines(rules));
        }

        [Fact]
        public async Task SendUsageData_SendsOneEventOverTheTelemetryPipe()
        {
            // With no pipe server listening, the call must still return within 5 seconds.
            Stopwatch watch = Stopwatch.StartNew();
            wrapper.SendUsageData(1, 2, 3, 4);
            Assert.True(watch.ElapsedMilliseconds < 5000);

            // The server exists before the send starts. Task.Run lets the send connect while this
            // thread waits for it, and ReadToEnd finishes when the client closes the pipe.
            using (NamedPipeServerStream server = new NamedPipeServerStream("SGTelemetry", PipeDirection.In))
            {
                Task send = Task.Run(() => wrapper.SendUsageData(5, 0, 2, 1));
                server.WaitForConnection();
                string text = new StreamReader(server).ReadToEnd();
                await send;
                // The four arguments become the four metrics in order: EncryptedFiles,
                // EncryptedHtml5Files, DecryptedFiles and KeyMissingFiles.
                Assert.Equal("EVENT\tOutlookAddinUsage\nM\tEncryptedFiles\t5\nM\tEncryptedHtml5Files\t0\nM\tDecryptedFiles\t2\nM\tKeyMissingFiles\t1\nEND\n", text);
            }
        }

        [Fact]
        public void LogSentMail_LogsEscapedAndTruncatedFields()
        {
            // The 400-character field is logged as 299 characters, and <, > and & are written as
            // XML entities.
            wrapper.LogSentMail("Bob <bob@corp.example>", new string('r', 400), "Q3 & Q4", "a.txt (3)", "LANVANIAEncrypted");
            string[] lines = File.ReadAllLines(Path.Combine(dir, "log.txt"));
            // One call writes three log lines. Each line starts with an id followed by a tab.
            Assert.Equal(new[] { "1500", "1507", "1508" }, lines.Select(l => l.Split('\t')[0]));
            Assert.EndsWith("<DataRoot><ARG>Bob &lt;bob@corp.example&gt;</ARG><ARG>" + new string('r', 299) + "</ARG><ARG>Q3 &amp; Q4</ARG><ARG>a.txt (3)</ARG><ARG>LANVANIAEncrypted</ARG></DataRoot>", lines[2]);
        }
    }
}
