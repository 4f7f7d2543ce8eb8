partial class TpmObjectCollection {
  /// <summary>
  /// Removes every item from the underlying list; the collection object itself stays in use.
  /// </summary>
  public void Clear() {
    this.items.Clear();
  }
}
