/*
 * Gives COM objects a disposable wrapper so that a using block releases them, and gives COM
 * collections an enumerable whose elements and enumerator are released as enumeration proceeds.
 * Both paths end in ReleaseComObject, which ignores null and non-COM values, so wrapping a lookup
 * that returned null still disposes without error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SafeGuard.OutlookPlugin
{
    /// <summary>
    /// A mechanism that encapsulates a COM object and provides .NET Disposable pattern wrapper around the COM object that will release the COM object when disposed.
    /// </summary>
    /// <typeparam name="T">Data type managed by the COM wrapper. Typically a COM object</typeparam>
    public sealed class ComObjectWrapper<T> : IDisposable
        where T : class
    {
        /// <summary>Initializes a new instance of the ComObjectWrapper class.</summary>
        /// <param name="resource">The COM object</param>
        public ComObjectWrapper(T resource)
        {
            // Stored as given, including null; the wrapper takes ownership and releases it on
            // Dispose.
            this.Resource = resource;
        }

        /// <summary>Gets the resource.</summary>
        /// <value>The resource.</value>
        public T Resource { get; private set; }

        /// <summary>Releases the resource associated with this instance</summary>
        public void Dispose()
        {
            // Each call performs one more release, so a wrapper is meant to be disposed once.
            Resource.ReleaseComObject();
        }
    }

    /// <summary>Extension methods used to wrap and release COM objects and COM collections</summary>
    public static class ComCleanupExtensions
    {
        /// <summary>
        /// Encapsulates a COM object with a .NET object that maintains the Disposable pattern enabling usage of the COM object in a using directive and safely disposing
        /// of the COM object. Disposing will call ReleaseComObject.
        /// </summary>
        /// <typeparam name="T">The data type of the COM object</typeparam>
        /// <param name="resource">The COM object</param>
        /// <returns>Returns an object that encapsulates the COM object using the Disposable pattern.</returns>
        public static ComObjectWrapper<T> WithComCleanup<T>(this T resource)
            where T : class
        {
            // The wrapper releases the object itself, so the caller must not use that object after
            // the using block ends.
            return new ComObjectWrapper<T>(resource);
        }

        /// <summary>Linq extensions (method style) for COM collection type objects.</summary>
        /// <typeparam name="T">The data type of the contained elements in the collection. Typically a COM object.</typeparam>
        /// <param name="comCollection">The collection to enumerate</param>
        /// <returns>The enumerated elements of the collection.</returns>
        /// <exception cref="ArgumentNullException">Thrown if the comCollection is null</exception>
        public static IEnumerable<T> ComLinq<T>(this IEnumerable comCollection)
            where T : class
        {
            // The same ReleaseComObject method serves as both callbacks: bound to T for each
            // element and bound to IEnumerator for the collection's enumerator.
            return new ComCleanupWrapper<T>(comCollection, ReleaseComObject, ReleaseComObject);
        }

        /// <summary>Releases a COM object.</summary>
        /// <typeparam name="T">The data type of the COM object.</typeparam>
        /// <param name="resource">The object to release. Objects that are not COM objects are ignored.</param>
        public static void ReleaseComObject<T>(this T resource)
            where T : class
        {
            // Marshal.IsComObject is false for ordinary managed objects, so those pass through
            // untouched.
            if (resource != null && Marshal.IsComObject(resource))
            {
                // Decrements the runtime callable wrapper's reference count by one; the underlying
                // COM object is freed when the count reaches zero.
                Marshal.ReleaseComObject(resource);
            }
        }
    }
}
