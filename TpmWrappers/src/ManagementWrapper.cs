/*
 * Wraps one WMI ManagementObject and lets callers read string properties and call its methods with
 * zero, one or two in/out parameters of type bool, uint or string. Each Invoke method turns a
 * zero-terminated byte name into a string, puts the ref arguments into an object array, calls
 * InvokeMethod and casts the return value to a uint status code. Disposing the wrapper disposes
 * the wrapped object.
 */
using System;
using System.Management;

abstract class ManagementWrapper : IDisposable {
  private ManagementObject managementObject;
  /// <summary>
  /// The copy shares the same ManagementObject instead of cloning it, so disposing either wrapper
  /// disposes the object both of them use.
  /// </summary>
  public ManagementWrapper(ManagementWrapper other) {
    this.managementObject = other.managementObject;
  }

  public ManagementWrapper(ManagementObject managementObject) {
    this.managementObject = managementObject;
  }
  void Destroy() {
  }

  /// <summary>
  /// The raw WMI value is cast to string, so a property that holds a non-string value throws
  /// InvalidCastException.
  /// </summary>
  public string GetProperty(string propertyName) {
    return (string)this.managementObject.GetPropertyValue(propertyName);
  }

  /// <summary>
  /// When disposing is false, nothing is released.
  /// </summary>
  virtual protected void Release(bool disposing) {
    if (disposing) {
      this.managementObject.Dispose();
    }
  }

  public void Dispose() {
    this.Release(true);
    GC.SuppressFinalize(this);
  }

  public unsafe uint InvokeBoolUintPair(sbyte* methodName, ref bool first, ref uint second) {
    string name = new string(methodName);
    object[] args = new object[2] {
      first,
      second
    };
    // InvokeMethod writes output parameters back into args, which is why the same array is read
    // after the call.
    uint result = (uint)this.managementObject.InvokeMethod(name, args);
    // Any nonzero status is returned as-is and both ref arguments keep the caller's values; they
    // are overwritten only when the status is 0.
    if (result != 0) {
      return result;
    }
    first = (bool)args[0];
    second = (uint)args[1];
    return 0;
  }

  public unsafe uint InvokeStringPair(sbyte* methodName, ref string first, ref string second) {
    string name = new string(methodName);
    object[] args = new object[2] {
      first,
      second
    };
    uint result = (uint)this.managementObject.InvokeMethod(name, args);
    if (result != 0) {
      return result;
    }
    first = (string)args[0];
    second = (string)args[1];
    return 0;
  }

  public unsafe uint InvokeUintPair(sbyte* methodName, ref uint first, ref uint second) {
    string name = new string(methodName);
    object[] args = new object[2] {
      first,
      second
    };
    uint result = (uint)this.managementObject.InvokeMethod(name, args);
    if (result != 0) {
      return result;
    }
    first = (uint)args[0];
    second = (uint)args[1];
    return 0;
  }

  public unsafe uint InvokeBool(sbyte* methodName, ref bool value) {
    string name = new string(methodName);
    object[] args = new object[1] {
      value
    };
    uint result = (uint)this.managementObject.InvokeMethod(name, args);
    if (result != 0) {
      return result;
    }
    value = (bool)args[0];
    return 0;
  }

  public unsafe uint InvokeString(sbyte* methodName, ref string value) {
    string name = new string(methodName);
    object[] args = new object[1] {
      value
    };
    uint result = (uint)this.managementObject.InvokeMethod(name, args);
    if (result != 0) {
      return result;
    }
    value = (string)args[0];
    return 0;
  }

  public unsafe uint InvokeUint(sbyte* methodName, ref uint value) {
    string name = new string(methodName);
    object[] args = new object[1] {
      value
    };
    uint result = (uint)this.managementObject.InvokeMethod(name, args);
    if (result != 0) {
      return result;
    }
    value = (uint)args[0];
    return 0;
  }

  /// <summary>
  /// The status code is returned directly because there are no arguments to copy back.
  /// </summary>
  public unsafe uint InvokeNoArgs(sbyte* methodName) {
    string name = new string(methodName);
    object[] args = new object[0] {
    };
    return (uint)this.managementObject.InvokeMethod(name, args);
  }
}
