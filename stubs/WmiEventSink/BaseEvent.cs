/*
 * Stands in for WMI event firing (System.Management.Instrumentation.BaseEvent.Fire of System.Management):
 * WMI is a Windows host, so this plain sink writes each fired event as one line
 * "<event class><TAB><name>=<value><TAB>..." (its public fields and properties) to the file named by the
 * environment variable WMI_EVENT_FILE, by default WmiEvents.log in the temporary folder.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace System.Management.Instrumentation
{
    public abstract class BaseEvent
    {
        private static readonly object fileLock = new object();

        public void Fire()
        {
            StringBuilder line = new StringBuilder(GetType().Name);
            foreach (MemberInfo member in GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m is FieldInfo || m is PropertyInfo).OrderBy(m => m.MetadataToken))
            {
                object value = member is FieldInfo ? ((FieldInfo)member).GetValue(this) : ((PropertyInfo)member).GetValue(this);
                string text = Convert.ToString(value, CultureInfo.InvariantCulture).Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
                line.Append('\t').Append(member.Name).Append('=').Append(text);
            }
            string file = Environment.GetEnvironmentVariable("WMI_EVENT_FILE");
            lock (fileLock)
            {
                File.AppendAllText(string.IsNullOrEmpty(file) ? Path.Combine(Path.GetTempPath(), "WmiEvents.log") : file, line + Environment.NewLine);
            }
        }
    }
}
