using System;

namespace SafeGuard.OutlookPlugin.Wrapper
{
    /// <summary>
    /// Event arguments that carry one item of type T.
    /// </summary>
    public class GenericEventArgs<T> : EventArgs
    {
        public GenericEventArgs(T item)
        {
            Item = item;
        }

        public T Item { get; private set; }
    }
}
