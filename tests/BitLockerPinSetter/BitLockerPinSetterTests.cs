/*
 * Tests for the PIN setter's screens and rules. TpmForm and USBForm are opened modally through
 * Show, which acts from the Shown event: it records the visible control texts, runs optional
 * steps, clicks a named button and restores the thread cultures afterwards. Tests then compare
 * those texts with the Messages resources and check the dialog result and GetSecureInput. The
 * policy test writes registry values through TestSettings and reads them back by reflection
 * through the non-public Module1 functions. The last test checks MySecurePassword's comparison,
 * length and character rules.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using BitLockerPinSetter;
using Xunit;
using static Tests.TestSettings;

namespace Tests.BitLockerPinSetterTests
{
    // The screens set the thread culture, and the policy tests write the BitLocker policy key: one collection.
    [Collection("BitLockerPinSetter")]
    public class BitLockerPinSetterTests
    {
        /// <summary>
        /// GetString looks strings up in the thread's current UI culture. Show restores that
        /// culture before returning, so the expected texts are read in the test's own culture.
        /// </summary>
        private static readonly ResourceManager Messages = new ResourceManager("BitLockerPinSetter.Messages", typeof(TpmForm).Assembly);

        // Shows the form as the launcher does; on Shown records the visible controls (name -> text), runs the steps and
        // clicks the button. A form that the click leaves open is ended with Abort, and a failure is rethrown after the dialog.
        private static Dictionary<string, string> Show(Form form, string button, Action<Form> steps = null)
        {
            // Both cultures are saved before the dialog opens because the screens change them.
            // They are put back in the finally block, so later tests and the Messages lookups are
            // unaffected.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture, uiCulture = Thread.CurrentThread.CurrentUICulture;
            // Maps each visible control's Name to its Text. If two controls share a name, the
            // later one visited overwrites the earlier.
            var seen = new Dictionary<string, string>();
            Exception failure = null;
            // The handler runs inside ShowDialog's modal loop, once the form is on screen.
            // ShowDialog returns only after this handler, or the click it makes, sets a
            // DialogResult.
            form.Shown += (s, e) =>
            {
                try
                {
                    Collect(form, seen);
                    steps?.Invoke(form);
                    // Find throws if no control has that name or if the control is not a Button.
                    // The catch below stores that exception, so the form still gets closed.
                    Find(form, button).PerformClick();
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                // A click that leaves DialogResult at None would keep the modal loop running and
                // the test would hang. Any other value ends ShowDialog, so Abort means the form
                // did not close itself.
                if (form.DialogResult == DialogResult.None)
                {
                    form.DialogResult = DialogResult.Abort;
                }
            };
            try
            {
                // Blocks until the Shown handler or the button's own result closes the form.
                form.ShowDialog();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
            // The stored failure is thrown only after the dialog has ended and the cultures are
            // back. The test then reports the step's own exception rather than hanging.
            if (failure != null)
            {
                throw failure;
            }
            return seen;
        }

        /// <summary>
        /// Walks the controls depth-first. A hidden control and all of its children are skipped, so
        /// a missing key in seen means the control was not visible when the screen opened.
        /// </summary>
        private static void Collect(Control parent, Dictionary<string, string> seen)
        {
            foreach (Control control in parent.Controls)
            {
                if (control.Visible)
                {
                    // Visible is read while the form is shown, so it reflects what the user
                    // actually sees.
                    seen[control.Name] = control.Text;
                    Collect(control, seen);
                }
            }
        }

        /// <summary>
        /// The search includes nested containers, and the first match is used.
        /// </summary>
        private static Button Find(Form form, string name) => (Button) form.Controls.Find(name, true)[0];

        [Fact]
        public void TpmInitializationScreenShowsItsTextsAndOkGivesOk()
        {
            // The initialization screen takes no entry, so GetSecureInput is expected to be empty.
            // Its OK button is labelled with the Restart text but still returns DialogResult.OK.
            var form = new TpmForm("C:", 0, 1033, DialogType.Enum.TpmInitialization, default(DialogFlavor.Enum), true, true);
            Dictionary<string, string> seen = Show(form, "OkButton");

            Assert.Equal(Messages.GetString("InfoTpmActivationFailed"), seen["InfoLabel"]);
            Assert.Equal(Messages.GetString("InitializeTpm"), seen["EncryptionLabel"]);
            // The paragraph label is two resource strings joined by a blank line ("\n\n").
            Assert.Equal(Messages.GetString("TpmInfoText") + "\n\n" + Messages.GetString("TpmRestartText"), seen["EncryptionParagraphInfoLabel"]);
            Assert.Equal(Messages.GetString("Restart"), seen["OkButton"]);
            // The list label is hidden on this screen, so Collect never records it.
            Assert.False(seen.ContainsKey("EncryptionListInfoLabel"));
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.Equal(0, form.GetSecureInput().Length);
        }

        [Fact]
        public void TpmResetAndEncryptionScreensFormatTheDrivesAndShowErrorsOnlyForNegativeCodes()
        {
            // unchecked lets the hex literal, which is larger than int.MaxValue, be reinterpreted
            // as a negative int. Only negative codes make the error label appear; the code 5 at
            // the next screen leaves it hidden.
            var reset = new TpmForm("C: D:", unchecked((int) 0x80070005), 1033, DialogType.Enum.Tpm, DialogFlavor.Enum.ModifyToResetTpm, false, false);
            Dictionary<string, string> seen = Show(reset, "PostponeButton");
            Assert.Equal(string.Format(Messages.GetString("ModifyToResetTpm"), "C: D:"), seen["EncryptionLabel"]);
            Assert.Equal(Messages.GetString("NoLongerAccessibleTpm"), seen["InfoLabel"]);
            Assert.Equal(Messages.GetString("ModifyToResetOKButton"), seen["OkButton"]);
            // The expected text comes from Win32Exception's message for the same code, so the
            // assertion holds whatever message language the system uses.
            Assert.Equal(new System.ComponentModel.Win32Exception(unchecked((int) 0x80070005)).Message, seen["ErrLabel"]);
            Assert.Equal(DialogResult.Cancel, reset.DialogResult);

            // The default flavour gives the plain encryption screen. Its paragraph label, error
            // label and info panel are all hidden, which one combined assertion checks.
            seen = Show(new TpmForm("E:", 5, 1033, DialogType.Enum.Tpm, default(DialogFlavor.Enum), false, false), "PostponeButton");
            Assert.Equal(string.Format(Messages.GetString("DriveEncryptionText"), "E:"), seen["EncryptionLabel"]);
            Assert.Equal(Messages.GetString("EncryptionInfoList"), seen["EncryptionListInfoLabel"]);
            Assert.Equal(Messages.GetString("Encrypt"), seen["OkButton"]);
            Assert.False(seen.ContainsKey("EncryptionParagraphInfoLabel") || seen.ContainsKey("ErrLabel") || seen.ContainsKey("InfoPanel"));
        }

        [Fact]
        public unsafe void UsbScreenListsTheDrivesAndReturnsTheSelectedValidTarget()
        {
            // The list is looked up before Show so the step lambda can use it while the form is
            // open.
            var form = new USBForm(null, "C:", 1033, default(DialogFlavor.Enum), false, false, false);
            ListView list = (ListView) form.Controls.Find("listViewDrives", true)[0];
            // Each flag starts opposite to its expected value, so every assertion fails unless the
            // step really ran and set it.
            bool okAtStart = true, okOnSystemDrive = true, okOnValidTarget = false, okAfterRefresh = true;
            string systemGroup = null;
            int selectedAfterRefresh = -1;
            Show(form, "OkButton", f =>
            {
                okAtStart = Find(f, "OkButton").Enabled;
                // Items are looked up by their Name. The item "/" is also the value expected back
                // from GetSecureInput at the end.
                ListViewItem system = list.Items["/"];
                systemGroup = system.Group.Name;
                system.Selected = true;
                okOnSystemDrive = Find(f, "OkButton").Enabled;
                // A drive that passes the rule (the test machine may have none) is picked the same way.
                system.Group = list.Groups[0];
                system.Selected = false;
                system.Selected = true;
                okOnValidTarget = Find(f, "OkButton").Enabled;
                // Refresh rebuilds the list, which leaves nothing selected and OK disabled. The
                // item is therefore regrouped and reselected afterwards, before Show clicks OK.
                Find(f, "RefreshButton").PerformClick();
                selectedAfterRefresh = list.SelectedItems.Count;
                okAfterRefresh = Find(f, "OkButton").Enabled;
                list.Items["/"].Group = list.Groups[0];
                list.Items["/"].Selected = true;
            });

            Assert.Equal(DriveInfo.GetDrives().Length, list.Items.Count);
            Assert.False(okAtStart);
            Assert.Equal("listViewGroupInvalid", systemGroup);
            Assert.False(okOnSystemDrive);
            Assert.True(okOnValidTarget);
            Assert.Equal(0, selectedAfterRefresh);
            Assert.False(okAfterRefresh);
            Assert.Equal(DialogResult.OK, form.DialogResult);
            // Building a NetworkCredential from the SecureString gives access to its plain text
            // through Password.
            Assert.Equal("/", new NetworkCredential("", form.GetSecureInput()).Password);
        }

        [Fact]
        public unsafe void UsbScreenRequiringInputHidesPostponeAndRefusesToCloseUnlessTheFlavourIsAReset()
        {
            // The last argument is true here, so the screen requires input. The step's Close is
            // refused and the form stays visible. Because the Postpone button is hidden, its click
            // leaves the result at None and Show ends the form with Abort.
            var form = new USBForm(null, "C:", 1033, default(DialogFlavor.Enum), false, false, true);
            bool stillOpen = false;
            Dictionary<string, string> seen = Show(form, "PostponeButton", f =>
            {
                f.Close();
                stillOpen = f.Visible;
            });
            Assert.True(stillOpen);
            Assert.False(seen.ContainsKey("PostponeButton"));
            Assert.Equal(Messages.GetString("NoLongerAccessibleStartupKey"), seen["InfoLabel"]);
            Assert.Equal(DialogResult.Abort, form.DialogResult);

            // With the Reset flavour the Postpone button is shown and closes the screen with
            // Cancel.
            form = new USBForm(null, "C:", 1033, DialogFlavor.Enum.Reset, false, true, true);
            seen = Show(form, "PostponeButton");
            Assert.Equal(string.Format(Messages.GetString("ModifyToResetStartupKey"), "C:"), seen["EncryptionLabel"]);
            Assert.Equal(Messages.GetString("SaveAndRestart"), seen["OkButton"]);
            Assert.Equal(DialogResult.Cancel, form.DialogResult);
        }

        /// <summary>
        /// Looks up the non-public static Module1 function by name. A missing type or method gives
        /// a null and then a NullReferenceException. Exceptions thrown inside the function arrive
        /// wrapped in TargetInvocationException.
        /// </summary>
        private static object Call(string name, params object[] args)
        {
            MethodInfo method = typeof(TpmForm).Assembly.GetType("Module1").GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic);
            return method.Invoke(null, args);
        }

        // The PIN dialog's policy, read as PINForm reads it: Module1.@new, initGpoConfig, the getters, deleteGpoConfig, delete.
        private static unsafe object[] ReadPolicy()
        {
            // Pointer results come back boxed as System.Reflection.Pointer. Pointer.Unbox and the
            // cast to IntPtr turn them into values that can be passed to the next call.
            object config = (IntPtr) Pointer.Unbox(Call("initGpoConfig", (IntPtr) Pointer.Unbox(Call("new", 16u))));
            object[] values = { Call("getPinPolicyMinLength", config), Call("getPwPolicyMinLength", config), Call("isEnhancedPinEnabled", config) };
            // The config is released before any comparison, so a failing assertion does not skip
            // the release.
            Call("deleteGpoConfig", config);
            Call("delete", config);
            return values;
        }

        [Fact]
        public void PinPolicyComesFromTheBitLockerGroupPolicyWithWindowsDefaults()
        {
            // With the three values unset, the getters give 6, 8 and false. The expected arrays
            // use 6u and similar values because Assert.Equal compares the boxed objects, and a
            // boxed 6 int would not equal a boxed uint 6.
            const string key = @"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\FVE";
            using (var settings = new TestSettings())
            {
                settings.Set(key, "MinimumPIN", null);
                settings.Set(key, "OSPassphraseLength", null);
                settings.Set(key, "UseEnhancedPin", null);
                Assert.Equal(new object[] { 6u, 8u, false }, ReadPolicy());

                settings.Set(key, "MinimumPIN", 4);
                settings.Set(key, "OSPassphraseLength", 12);
                settings.Set(key, "UseEnhancedPin", 1);
                Assert.Equal(new object[] { 4u, 12u, true }, ReadPolicy());
            }
        }

        [Fact]
        public void PinRulesCheckBothEntriesCharactersAndLength()
        {
            // Secure comes from TestSettings through the using static directive.
            using (var pin = new MySecurePassword(Secure("123456")))
            {
                Assert.True(pin.CompareTo(Secure("123456")));
                Assert.False(pin.CompareTo(Secure("123457")));
                // The longer entry starts with the same six digits, so the comparison must also
                // check length.
                Assert.False(pin.CompareTo(Secure("1234567")));
                Assert.True(pin.IsOnlyDigits());
                // The bounds are inclusive: length 6 passes (6, 20), fails with minimum 7 and
                // fails with maximum 5.
                Assert.True(pin.MinMaxLen(6, 20));
                Assert.False(pin.MinMaxLen(7, 20));
                Assert.False(pin.MinMaxLen(4, 5));
            }
            using (var enhanced = new MySecurePassword(Secure("Pa ss-\u00e9")))
            {
                Assert.False(enhanced.IsOnlyDigits());
                // "é" (U+00E9) is accepted by HasAsciiCharactersOnly, while "ā" (U+0101) below is
                // not.
                Assert.True(enhanced.HasAsciiCharactersOnly());
            }
            using (var wide = new MySecurePassword(Secure("pass\u0101word")))
            {
                Assert.False(wide.HasAsciiCharactersOnly());
                // After Clear, comparing with the former value fails, so Clear erases the held
                // characters.
                wide.Clear();
                Assert.False(wide.CompareTo(Secure("pass\u0101word")));
            }
        }
    }
}
