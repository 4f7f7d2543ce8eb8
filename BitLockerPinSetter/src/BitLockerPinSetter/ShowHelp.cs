/*
 * F1 help of the BitLocker screens: opens the help file that lies beside the program at the
 * screen's keyword. Without the help file it returns false and leaves the request unhandled.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace BitLockerPinSetter
{
    public static class ShowHelp
    {
        private const string HelpFileName = "BitLockerPinSetter.chm";

        public static bool Show(Control parent, string topic)
        {
            string helpFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, HelpFileName);
            if (!File.Exists(helpFile))
            {
                return false;
            }
            Help.ShowHelp(parent, helpFile, HelpNavigator.KeywordIndex, topic);
            return true;
        }
    }
}
