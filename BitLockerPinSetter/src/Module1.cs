/*
 * The native half of the PIN dialog: its memory helpers, the BitLocker group-policy values it
 * checks a PIN or password against, and the user32 import of mouse_event. The policy is read from
 * HKLM\SOFTWARE\Policies\Microsoft\FVE; a value that is not set takes the default Windows applies
 * (a PIN of 6 to 20 digits, a password of 8 to 256 characters, no enhanced PIN).
 */
using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct GpoConfig
{
    internal uint MinimumPin;
    internal uint PassphraseMinLength;
    internal uint UseEnhancedPin;
}

internal static unsafe class Module1
{
    private const string FveKey = @"SOFTWARE\Policies\Microsoft\FVE";

    internal static void* @new(uint size) => (void*) Marshal.AllocHGlobal((int) size);

    internal static void delete(void* p) => Marshal.FreeHGlobal((IntPtr) p);

    internal static GpoConfig* initGpoConfig(GpoConfig* self)
    {
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(FveKey))
        {
            self->MinimumPin = ReadDword(key, "MinimumPIN", 6);
            self->PassphraseMinLength = ReadDword(key, "OSPassphraseLength", 8);
            self->UseEnhancedPin = ReadDword(key, "UseEnhancedPin", 0);
        }
        return self;
    }

    internal static void deleteGpoConfig(GpoConfig* self) => *self = default(GpoConfig);

    internal static uint getPinPolicyMinLength(GpoConfig* self) => self->MinimumPin;

    internal static uint getPinPolicyMaxLength(GpoConfig* self) => 20;

    internal static uint getPwPolicyMinLength(GpoConfig* self) => self->PassphraseMinLength;

    internal static uint getPwPolicyMaxLength(GpoConfig* self) => 256;

    internal static bool isEnhancedPinEnabled(GpoConfig* self) => self->UseEnhancedPin == 1;

    [DllImport("user32.dll")]
    internal static extern void mouse_event(uint dwFlags, uint dx, uint dy, uint dwData, uint dwExtraInfo);

    private static uint ReadDword(RegistryKey key, string name, uint fallback)
    {
        object value = key?.GetValue(name);
        return value is int dword ? (uint) dword : fallback;
    }
}
