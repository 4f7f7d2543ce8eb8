using System;
using System.Collections;
using System.Collections.Generic;

namespace SafeGuard.OutlookPlugin
{
    /// <summary>
    /// Enumerable over a COM collection whose enumerator releases each element and, at the end, the collection's enumerator.
    /// </summary>
    /// <typeparam name="T">The data type of the contained elements. Typically a COM object</typeparam>
    internal sealed class ComCleanupWrapper<T> : IEnumerable<T>
        where T : class
    {
        private readonly IEnumerable source;
        private readonly Action<T> cleanup;
        private readonly Action<IEnumerator> cleanupEnumerator;

        public ComCleanupWrapper(IEnumerable source, Action<T> cleanup, Action<IEnumerator> cleanupEnumerator)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            this.source = source;
            this.cleanup = cleanup;
            this.cleanupEnumerator = cleanupEnumerator;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return new ComCleanupEnumerator<T>(source.GetEnumerator(), cleanup, cleanupEnumerator);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
