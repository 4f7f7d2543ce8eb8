/*
 * Keeps a list of TpmWrapper objects built from a WMI instance collection and exposes it for
 * enumeration and as a read-only view. Load replaces the contents, and Release clears the list and
 * drops the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;

partial class TpmObjectCollection : IEnumerable, IDisposable {
  readonly List<TpmWrapper> items = new List<TpmWrapper>();
  ReadOnlyCollection<TpmWrapper> readOnlyItems = null;

  public TpmObjectCollection() {
    // The read-only view wraps the live list, so it shows every later Load or Clear without being
    // rebuilt.
    this.readOnlyItems = new ReadOnlyCollection<TpmWrapper>(this.items);
  }
  void Destroy() {
    this.Clear();
    IDisposable disposable = this.readOnlyItems as IDisposable;
    if (disposable != null) {
      disposable.Dispose();
    }
    this.readOnlyItems = null;
  }

  public void Load(ICollection instances) {
    this.Clear();
    // A null collection leaves the list empty after Clear.
    if (instances != null) {
      IEnumerator enumerator = instances.GetEnumerator();
      if (enumerator.MoveNext()) {
        do {
          // Each element must be a ManagementObject; any other type makes the cast throw.
          this.items.Add(new TpmWrapper((System.Management.ManagementObject)(enumerator.Current)));
        }
        while (enumerator.MoveNext());
      }
      Debug.Assert(this.items.Count == instances.Count);
    }
  }

  public ReadOnlyCollection<TpmWrapper> Items {
    get {
      return this.readOnlyItems;
    }
  }

  public int Count {
    get {
      return this.items.Count;
    }
  }

  virtual public IEnumerator GetEnumerator() {
    return this.items.GetEnumerator();
  }

  virtual protected void Release(bool disposing) {
    if (disposing) {
      this.Clear();
      IDisposable disposable = this.readOnlyItems as IDisposable;
      if (disposable != null) {
        disposable.Dispose();
      }
      // After release, Items returns null.
      this.readOnlyItems = null;
    }
  }

  public void Dispose() {
    this.Release(true);
    GC.SuppressFinalize(this);
  }
}
