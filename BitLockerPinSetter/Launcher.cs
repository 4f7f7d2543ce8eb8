/*
 * Start of the BitLocker screens: does the part of the native BitLocker client that shows them.
 *   BitLockerPinSetter.exe pin|password|tpm|tpminitialization|usb [drives] [error] [lcid] [flavour] [askAgain] [reboot] [requireInput]
 * Shows the screen, prints its DialogResult and, after OK, what GetSecureInput returned (of a PIN or
 * password only its length).
 */
using System;
using System.Net;
using System.Windows.Forms;
using BitLockerPinSetter;

internal static class Launcher
{
    [STAThread]
    private static unsafe void Main(string[] args)
    {
        string drives = Arg(args, 1, "C:");
        int error = int.Parse(Arg(args, 2, "0"));
        int lang = int.Parse(Arg(args, 3, "1033"));
        var flavor = (DialogFlavor.Enum) Enum.Parse(typeof(DialogFlavor.Enum), Arg(args, 4, "0"), true);
        bool askAgain = bool.Parse(Arg(args, 5, "false")), reboot = bool.Parse(Arg(args, 6, "false")), requireInput = bool.Parse(Arg(args, 7, "false"));
        Application.EnableVisualStyles();
        DialogType.Enum type = args[0] == "usb" ? DialogType.Enum.Tpm : (DialogType.Enum) Enum.Parse(typeof(DialogType.Enum), args[0], true);
        Form form = args[0] == "usb" ? new USBForm(null, drives, lang, flavor, askAgain, reboot, requireInput)
            : type <= DialogType.Enum.Password ? NewPinForm(drives, error, lang, type, flavor, askAgain, reboot, requireInput)
            : new TpmForm(drives, error, lang, type, flavor, askAgain, reboot);
        DialogResult result = form.ShowDialog();
        Console.WriteLine("DialogResult: " + result);
        if (result == DialogResult.OK)
        {
            string input = new NetworkCredential("", ((ISecureInput) form).GetSecureInput()).Password;
            Console.WriteLine(type <= DialogType.Enum.Password ? "Input length: " + input.Length : "Input: " + input);
        }
        form.Dispose();
    }

    // Kept apart so that the TPM and USB screens start where WPF, which PINForm hosts, is missing.
    private static Form NewPinForm(string drives, int error, int lang, DialogType.Enum type, DialogFlavor.Enum flavor, bool askAgain, bool reboot, bool requireInput)
    {
        return new PINForm(drives, error, lang, type, flavor, askAgain, reboot, requireInput);
    }

    private static string Arg(string[] args, int index, string fallback) => args.Length > index ? args[index] : fallback;
}
