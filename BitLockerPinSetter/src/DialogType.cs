/*
 * What the BitLocker client asks for, as the host passes it to the screens: the kind of dialog and
 * its flavour. A flavour is plain encryption (0), a change to this protector (1), a reset the user
 * chose (2) or a reset because the old protector can no longer be used (3); each form names these
 * in its own words, and USBForm reads them as the numbers.
 */
public class DialogType
{
    public enum Enum
    {
        Pin,
        Password,
        TpmInitialization,
        Tpm
    }
}

public class DialogFlavor
{
    public enum Enum
    {
        Normal = 1,
        ModifyToTpm = 1,
        NormalHideCancel = 2,
        ModifyToResetTpmManual = 2,
        Reset = 3,
        ModifyToResetTpm = 3
    }
}
