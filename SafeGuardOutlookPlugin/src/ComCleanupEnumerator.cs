/*
 * Wraps a non-generic enumerator so that each element is passed to a release callback as soon as
 * the caller moves past it, and the source enumerator is passed to a second callback when
 * enumeration ends. MoveNext releases the previous Current before fetching the next element and
 * silently skips elements that are not of type T. Reset releases the current element and rewinds
 * the source. Dispose disposes the source, releases the last element and then runs the enumerator
 * callback. It then clears the source, and Reset checks that before doing anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SafeGuard.OutlookPlugin
{
    /// <summary>
    /// Maintains and generic based enumerator wrapper that can call an action during MoveNext, Dispose and Reset that will release a given COM object through a callback.
    /// To successfully release a COM object, the GetEnumertor method of the collection object must be called exactly one time.
    /// </summary>
    /// <typeparam name="T">The data type managed by the enumerator. Typically a COM object</typeparam>
    internal sealed class ComCleanupEnumerator<T> : IEnumerator<T>
        where T : class
    {
        /// <summary>
        /// Called with the outgoing element on every MoveNext and Reset, including the first
        /// MoveNext when Current is still null, so it must accept null.
        /// </summary>
        private readonly Action<T> cleanup;
        /// <summary>
        /// Receives the source enumerator at the end of Dispose; the two-argument constructor
        /// supplies a lambda that does nothing.
        /// </summary>
        private readonly Action<IEnumerator> cleanupEnumerator;
        private IEnumerator source;

        /// <summary>Initializes a new instance of the ComCleanupEnumerator class.</summary>
        /// <param name="source">The source enumerator.</param>
        /// <param name="cleanup">The action invoked during MoveNext, Dispose and Reset to dispose the COM object.</param>
        public ComCleanupEnumerator(IEnumerator source, Action<T> cleanup)
            : this(source, cleanup, (c) => { })
        {
        }

        /// <summary>Initializes a new instance of the ComCleanupEnumerator class.</summary>
        /// <param name="source">The source enumerator.</param>
        /// <param name="cleanup">The action invoked during MoveNext, Dispose and Reset to dispose the COM object.</param>
        /// <param name="cleanupEnumerator">The action invoked during Dispose that cleans up the source enumerator</param>
        public ComCleanupEnumerator(IEnumerator source, Action<T> cleanup, Action<IEnumerator> cleanupEnumerator)
        {
            this.source = source;
            this.cleanup = cleanup;
            this.cleanupEnumerator = cleanupEnumerator;
        }

        #region IEnumerator<T> Members

        /// <summary>Gets the current element in the collection</summary>
        /// <value>The current element in the collection</value>
        public T Current { get; private set; }

        #endregion

        #region IEnumerator Members

        /// <summary>Gets the current element in the collection.</summary>
        /// <value>The current element in the collection.</value>
        object IEnumerator.Current
        {
            get { return Current; }
        }

        /// <summary>Advances the enumerator to the next element of the collection.</summary>
        /// <returns>true if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.</returns>
        /// <exception cref="InvalidOperationException">The collection was modified after the enumerator was created.</exception>
        public bool MoveNext()
        {
            if (source != null)
            {
                // dispose of the former value
                cleanup(Current);

                // Cleared right after release, so a released object is never left as Current once
                // the source is exhausted.
                Current = null;

                if (!source.MoveNext())
                {
                    return false;
                }

                // The as cast yields null both for elements of another type and for null elements,
                // and the recursive call below skips both.
                T current = source.Current as T;

                if (current == null)
                {
                    // Recursion continues until a T element is found or the source ends; for a
                    // source holding a, 5, b with T a reference type, the 5 fails the cast and
                    // this call returns true with b as Current.
                    return MoveNext();
                }

                Current = current;
            }

            return true;
        }

        /// <summary>Sets the enumerator to its initial position, which is before the first element in the collection.</summary>
        /// <exception cref="InvalidOperationException">The collection was modified after the enumerator was created.</exception>
        public void Reset()
        {
            if (source == null)
            {
                // Dispose has already cleared the source, so a rewind after disposal is refused.
                throw new ObjectDisposedException("ComCleanupEnumerator");
            }

            // The element at the old position is released before rewinding, because Current is
            // cleared just after.
            cleanup(Current);
            source.Reset();
            Current = null;
        }

        /// <summary>Releases the resources associated with this enumerator</summary>
        public void Dispose()
        {
            // Order on Dispose: the source itself, then the last element, then the cleanup
            // callback for the source.
            IDisposable disposable = source as IDisposable;

            if (disposable != null)
            {
                disposable.Dispose();
            }

            // Here only a non-null element is passed, unlike in MoveNext and Reset.
            if (Current != null)
            {
                cleanup(Current);
            }

            if (cleanupEnumerator != null)
            {
                cleanupEnumerator(source);
            }

            // After this, Reset throws ObjectDisposedException.
            source = null;
        }

        #endregion
    }
}
