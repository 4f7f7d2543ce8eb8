/*
 * Pairs a WMI class with a TpmObjectCollection. Refresh reloads the collection from the class's
 * current instances, enumeration reads that collection, and release disposes the collection and
 * then the class.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Management;
using System.Runtime.ExceptionServices;

class TpmObjectSearcher : IEnumerable, IDisposable {
  readonly ManagementClass managementClass;
  readonly TpmObjectCollection collection;

  void Refresh() {
    try {
      this.collection.Clear();
      this.collection.Load(this.managementClass.GetInstances());
    } catch (ManagementException) {
      this.collection.Clear();
    }
  }
  void Destroy() {
  }

  virtual public IEnumerator GetEnumerator() {
    return (this.collection.GetEnumerator());
  }

  virtual public ReadOnlyCollection<TpmWrapper> Items {
    get;
  }

  [HandleProcessCorruptedStateExceptions]
  virtual protected void Release(bool disposing) {
    if (disposing) {
      try {
      } finally {
        // The nested finally blocks make sure the class is disposed even if disposing the
        // collection throws.
        try {
          this.collection.Dispose();
        } finally {
          try {
            ((IDisposable)(this.managementClass)).Dispose();
          } finally {
          }
        }
      }
    }
  }

  public void Dispose() {
    this.Release(true);
    GC.SuppressFinalize(this);
  }
}
