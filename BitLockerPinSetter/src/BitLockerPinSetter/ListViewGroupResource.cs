/*
 * A list-view group as USBForm's resources hold it (name and header), read back as the group
 * itself. Mono cannot read back a serialized ListViewGroup that has no items.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace BitLockerPinSetter
{
    [Serializable]
    internal sealed class ListViewGroupResource : IObjectReference
    {
        private string name;
        private string header;

        public object GetRealObject(StreamingContext context)
        {
            return new ListViewGroup(name, header);
        }
    }
}
