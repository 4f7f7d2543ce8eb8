/*
 * Provides in-place helpers over raw memory layouts. The first layout is a wide-character string
 * record: length sits at offset 16, and the capacity field at offset 20 decides where the
 * characters live. Below 8 they are inline in the record itself; at 8 or more a heap pointer sits
 * at offset 0. The second layout is a three-pointer vector with first, last and end of storage at
 * offsets 0, 4 and 8 and an allocator at 12; the third is a set of tree nodes reached through a
 * head node. Constructors write the empty state, and push-back methods grow through EnsureCapacity
 * before constructing the new element at last. Tidy and Destroy methods tear down each element,
 * hand the buffer to delete and zero all three pointers. A few event entry points forward to
 * policy and credential routines, some gated by isMasterAppPluginRunning, and every pointer is
 * read and written as a 4-byte int, so the layouts assume 32-bit addresses.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
  /// <summary>
  /// Has an empty body, so a call has no effect on self.
  /// </summary>
  internal static unsafe void bhe(std._Bool_struct* self)
  {
  }

  /// <summary>
  /// This two-argument overload has an empty body; the cleanup paths in PushBackString that call it
  /// therefore do nothing.
  /// </summary>
  internal static unsafe void delete(void* first, void* second)
  {
  }

  /// <summary>
  /// Walks both buffers for exactly _Count characters, comparing them as unsigned 16-bit values,
  /// and stops at the first difference without treating a zero character as an end. Returns -1 or 1
  /// by that first differing pair and 0 when all match or _Count is 0; for example, "ab" against
  /// "ac" with count 2 returns -1 at the second position.
  /// </summary>
  internal static unsafe int CompareChars(char* _First1, char* _First2, uint _Count)
  {
    char* left;
    char* right;
    uint remaining = _Count;
    right = _First2;
    left = _First1;
    if (0U < _Count)
    {
      do
      {
        if (*(ushort*) left != *(ushort*) right)
        {
          int num = -1;
          // The characters are already known to differ, so "greater or equal" here means strictly
          // greater and flips the result to 1.
          if ((int) *(ushort*) left >= (int) *(ushort*) right)
            num = -num;
          return num;
        }
        // Each step advances two bytes, one UTF-16 unit.
        left = (char*) ((IntPtr) left + 2);
        right = (char*) ((IntPtr) right + 2);
        remaining = remaining - 1U;
      }
      while (0U < remaining);
    }
    return 0;
  }

  internal static unsafe char* MoveChars(char* _First1, char* _First2, uint _Count)
  {
    // The shift turns a character count into a byte count (5 characters become 10 bytes); memmove
    // is used so overlapping source and destination are copied correctly.
    return (char*) Module1.memmove(_First1, _First2, _Count << 1);
  }

  internal static unsafe void bhj(std.locale.facet* self)
  {
    Module1.dfo(self);
  }

  internal static unsafe void bhy(boost.io.format_error* self)
  {
    // This handler and the three below it all upcast their boost.io error object to std.exception
    // and pass it to the same routine, so they behave identically.
    Module1.djs((std.exception*) self);
  }

  internal static unsafe void bic(boost.io.bad_format_string* self)
  {
    Module1.djs((std.exception*) self);
  }

  internal static unsafe void bif(boost.io.too_few_args* self)
  {
    Module1.djs((std.exception*) self);
  }

  internal static unsafe void bii(boost.io.too_many_args* self)
  {
    Module1.djs((std.exception*) self);
  }

  internal static void LANVANIA_MC_Report(BelreFen.SerNotiEnums.Reports ActionTaken, int Err)
  {
    // Passes null as the middle argument, so only the action and the error code reach cte.
    Module1.cte(ActionTaken, null, Err);
  }

  internal static unsafe int HandleUserKeystoreEstablished(
    std.dt* unusedName,
    void* unusedContext)
  {
    // Both parameters are ignored; the policy is re-applied with the keystore-rearmed event only
    // while the plugin flag is set, otherwise the handler reports 0.
    if (Module1.isMasterAppPluginRunning)
      return Module1.RunPolicyApply(BelreFen.Events.Enum.SES_KEYSTORE_REARMED);
    return 0;
  }

  internal static unsafe int EvtChangeCredentials(
    std.dt* unusedName,
    void* unusedContext)
  {
    // Both parameters are ignored; the reset is always requested with false.
    return Module1.RequestCredentialsReset(false);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsPluginOn()
  {
    // MarshalAs U1 returns the flag as a single byte to native callers.
    return Module1.isMasterAppPluginRunning;
  }

  internal static void SuspendEventReceived() => Module1.ckt();

  internal static unsafe i.cq* biz(i.cq* self, BelreFen.DiskPolicyApplier* _Applier)
  {
    *(int*) self = (int) _Applier;
    // Stores the pointer argument as a 4-byte int in the first field of self and returns self for
    // chaining; bja below does the same with a bool pointer.
    return self;
  }

  internal static unsafe i.cs* bja(i.cs* self, bool* _IsAutoUnlockAllowed)
  {
    *(int*) self = (int) _IsAutoUnlockAllowed;
    return self;
  }

  internal static unsafe void bjd(GpoConfig* self)
  {
    // Both this method and bje reinterpret their argument as std.em and share bjo.
    Module1.bjo((std.em*) self);
  }

  internal static unsafe void bje(std.eg* self)
  {
    Module1.bjo((std.em*) self);
  }

  /// <summary>
  /// Writes the empty inline state first (capacity 7, length 0, terminator at offset 0), because
  /// Assign reads self's capacity and length before copying; the copy then starts at offset 0 with
  /// uint.MaxValue as its count.
  /// </summary>
  [SpecialName]
  internal static unsafe std.dt* ConstructString(std.dt* self, std.dt* _Right)
  {
    *(int*) ((IntPtr) self + 20) = 7;
    *(int*) ((IntPtr) self + 16) = 0;
    *(short*) self = (short) 0;
    Module1.Assign(self, _Right, 0U, uint.MaxValue);
    return self;
  }

  internal static unsafe std.dt* ConstructString(std.dt* self)
  {
    *(int*) ((IntPtr) self + 20) = 7;
    *(int*) ((IntPtr) self + 16) = 0;
    *(short*) self = (short) 0;
    return self;
  }

  /// <summary>
  /// Counts characters up to the terminating zero and assigns exactly that many; for "abc" the scan
  /// pointer ends 6 bytes past _Ptr, and 6 shifted right by 1 gives 3.
  /// </summary>
  internal static unsafe std.dt* ConstructString(std.dt* self, char* _Ptr)
  {
    *(int*) ((IntPtr) self + 20) = 7;
    *(int*) ((IntPtr) self + 16) = 0;
    *(short*) self = (short) 0;
    char* charPtr = _Ptr;
    // The check before the do-while keeps an empty input from stepping past its terminator, since
    // the loop body advances before it tests.
    if ((int) *(short*) _Ptr != 0)
    {
      do
      {
        charPtr = (char*) ((IntPtr) charPtr + 2);
      }
      while ((int) *(short*) charPtr != 0);
    }
    uint _Count = (uint) ((nint) charPtr - (nint) _Ptr >> 1);
    Module1.Assign(self, _Ptr, _Count);
    return self;
  }

  internal static unsafe std.dt* AssignString(std.dt* self, std.dt* _Right)
  {
    // The two-argument Assign moves rather than copies, so after this call _Right is left empty
    // and any heap buffer it owned belongs to self.
    return Module1.Assign(self, _Right);
  }

  internal static unsafe void DestroyString(std.dt* self)
  {
    // Only a capacity of 8 or more means a heap buffer exists to release; the reset afterwards
    // leaves the record empty, so destroying it again frees nothing.
    if (8U <= (uint) *(int*) ((IntPtr) self + 20))
      Module1.delete((void*) *(int*) self);
    *(int*) ((IntPtr) self + 20) = 7;
    *(int*) ((IntPtr) self + 16) = 0;
    *(short*) self = (short) 0;
  }

  internal static unsafe std.dt* CopyAssignString(std.dt* self, std.dt* _Right)
  {
    // Unlike the two-argument AssignString, this copies from offset 0 and leaves _Right intact.
    return Module1.Assign(self, _Right, 0U, uint.MaxValue);
  }

  internal static unsafe std.dt* AssignString(std.dt* self, char* _Ptr)
  {
    char* charPtr = _Ptr;
    if ((int) *(short*) _Ptr != 0)
    {
      do
      {
        charPtr = (char*) ((IntPtr) charPtr + 2);
      }
      while ((int) *(short*) charPtr != 0);
    }
    uint _Count = (uint) ((nint) charPtr - (nint) _Ptr >> 1);
    return Module1.Assign(self, _Ptr, _Count);
  }

  /// <summary>
  /// Picks the inline or heap base by capacity and adds two bytes per index (index 3 lands 6 bytes
  /// in); _Off is not checked against the length at offset 16.
  /// </summary>
  internal static unsafe char* CharAt(std.dt* self, uint _Off)
  {
    char* offset;
    if (8U <= (uint) *(int*) ((IntPtr) self + 20))
      offset = (char*) *(int*) self;
    else
      offset = (char*) self;
    return (char*) ((int) (_Off * 2U) + (nint) offset);
  }

  internal static unsafe int CompareString(std.dt* self, std.dt* _Right)
  {
    // Despite its name, this variable holds _Right's length, not a position.
    uint offset = (uint) *(int*) ((IntPtr) _Right + 16);
    char* _Ptr;
    if (8U <= (uint) *(int*) ((IntPtr) _Right + 20))
      _Ptr = (char*) *(int*) _Right;
    else
      _Ptr = (char*) _Right;
    // Compares the whole of self (from 0 for its full length) with the whole of _Right through the
    // five-argument overload.
    return Module1.CompareString(self, 0U, (uint) *(int*) ((IntPtr) self + 16), _Ptr, offset);
  }

  internal static unsafe int CompareString(std.dt* self, char* _Ptr)
  {
    char* charPtr = _Ptr;
    if ((int) *(short*) _Ptr != 0)
    {
      do
      {
        charPtr = (char*) ((IntPtr) charPtr + 2);
      }
      while ((int) *(short*) charPtr != 0);
    }
    uint offset = (uint) ((nint) charPtr - (nint) _Ptr >> 1);
    // The scanned length of the zero-terminated input stands in for the right-hand length.
    return Module1.CompareString(self, 0U, (uint) *(int*) ((IntPtr) self + 16), _Ptr, offset);
  }

  /// <summary>
  /// Releases only the buffer and does no per-element teardown, unlike the Tidy methods; the three
  /// pointers are zeroed even when the vector was already empty.
  /// </summary>
  internal static unsafe void DestroyVector(std.el* self)
  {
    if (*(int*) self != 0)
    {
      Module1.OrphanAll((std._Container_base0*) self);
      Module1.delete((void*) *(int*) self);
    }
    int num1 = 0;
    *(int*) self = num1;
    *(int*) ((IntPtr) self + 4) = num1;
    *(int*) ((IntPtr) self + 8) = num1;
  }

  /// <summary>
  /// All three pointers zero is the empty state that every Tidy method here restores.
  /// </summary>
  internal static unsafe std.ec* ConstructVolumeInfoVector(std.ec* self)
  {
    int num = 0;
    *(int*) self = num;
    *(int*) ((IntPtr) self + 4) = num;
    *(int*) ((IntPtr) self + 8) = num;
    return self;
  }

  internal static unsafe void DestroyVolumeInfoVector(std.ec* self)
  {
    Module1.TidyVolumeInfoVector(self);
  }

  internal static unsafe std.bt* BeginVolumeInfos(std.ec* self, std.bt* result)
  {
    *(int*) result = *(int*) self;
    return result;
  }

  internal static unsafe std.bt* EndVolumeInfos(std.ec* self, std.bt* result)
  {
    *(int*) result = *(int*) ((IntPtr) self + 4);
    return result;
  }

  internal static unsafe uint VolumeInfoCount(std.ec* self)
  {
    // Elements are 8 bytes, so a 24-byte span between first and last counts as 3.
    return (uint) (*(int*) ((IntPtr) self + 4) - *(int*) self >> 3);
  }

  internal static unsafe boost.dw* VolumeInfoAt(std.ec* self, uint _Pos)
  {
    // Indexes in 8-byte steps from first with no check against the element count.
    return (boost.dw*) ((int) (_Pos * 8U) + *(int*) self);
  }

  internal static unsafe void PushBackVolumeInfo(std.ec* self, boost.dw* _Val)
  {
    uint num = (uint) *(int*) ((IntPtr) self + 4);
    // The flag is set only when _Val points into the live range from first up to last, meaning the
    // value comes from this vector itself.
    int flag = (uint) _Val >= num || (uint) *(int*) self > (uint) _Val ? 0 : 1;
    if (flag != 0)
    {
      // The index is recorded before EnsureCapacity may move the buffer; afterwards the source is
      // found again from the new first, so an element at first plus 16 becomes index 2 and is read
      // from the new first plus 16.
      uint offset = (uint) ((nint) _Val - *(int*) self >> 3);
      // Growth happens only when last has reached end of storage.
      if ((int) num == *(int*) ((IntPtr) self + 8))
        Module1.EnsureCapacity(self, 1U);
      // The allocator at offset 12 constructs a copy at last, and last then moves forward one
      // 8-byte element.
      Module1.ConstructCopy((std.fa*) ((IntPtr) self + 12), *(int*) ((IntPtr) self + 4), (int) (offset * 8U) + *(int*) self);
      *(int*) ((IntPtr) self + 4) = *(int*) ((IntPtr) self + 4) + 8;
    }
    else
    {
      if ((int) num == *(int*) ((IntPtr) self + 8))
        Module1.EnsureCapacity(self, 1U);
      // _Val lies outside the buffer here, so it remains valid even if the storage moves.
      Module1.Construct((std.fa*) ((IntPtr) self + 12), *(int*) ((IntPtr) self + 4), _Val);
      *(int*) ((IntPtr) self + 4) = *(int*) ((IntPtr) self + 4) + 8;
    }
  }

  /// <summary>
  /// Both 4-byte words are zeroed; the overload below ignores its second argument and does the
  /// same.
  /// </summary>
  internal static unsafe boost.dw* ConstructEmptyVolumeInfoPointer(boost.dw* self)
  {
    int num = 0;
    *(int*) self = num;
    *(int*) ((IntPtr) self + 4) = num;
    return self;
  }

  internal static unsafe boost.dw* ConstructEmptyVolumeInfoPointer(boost.dw* self, void* placeholder)
  {
    int num = 0;
    *(int*) self = num;
    *(int*) ((IntPtr) self + 4) = num;
    return self;
  }

  internal static unsafe IVolumeInfo* GetVolumeInfo(boost.dw* self)
  {
    // Returns the first word of the 8-byte element as the stored object pointer.
    return (IVolumeInfo*) *(int*) self;
  }

  internal static unsafe void DestroyVector(std.en* self)
  {
    if (*(int*) self != 0)
    {
      Module1.OrphanAll((std._Container_base0*) self);
      Module1.delete((void*) *(int*) self);
    }
    int num1 = 0;
    *(int*) self = num1;
    *(int*) ((IntPtr) self + 4) = num1;
    *(int*) ((IntPtr) self + 8) = num1;
  }

  /// <summary>
  /// Copies 2-byte elements from _Right into self, choosing the cheapest of three paths by
  /// comparing _Right's count with self's size and capacity; assigning a vector to itself does
  /// nothing.
  /// </summary>
  internal static unsafe std.en* AssignVector(std.en* self, std.en* _Right)
  {
    if (self != _Right)
    {
      Module1.OrphanAll((std._Container_base0*) self);
      int rightEnd = *(int*) ((IntPtr) _Right + 4);
      char* charPtr1 = (char*) *(int*) _Right;
      int num1 = rightEnd - (int) charPtr1 >> 1;
      // An empty source is handed to blo instead of any copy path.
      if (num1 == 0)
      {
        Module1.blo(self);
      }
      else
      {
        int num2 = *(int*) self;
        int num3 = (*(int*) ((IntPtr) self + 4) - num2 >> 1);
        // The source fits within the current size: copy it over the front and pull last back to
        // first plus count times 2.
        if ((uint) num1 <= (uint) num3)
        {
          char* p = charPtr1;
          // Shifting right then left by 1 rounds the span down to whole 2-byte elements.
          Module1.memmove((void*) num2, (void*) p, (uint) (rightEnd - (int) p >> 1 << 1));
          *(int*) ((IntPtr) self + 4) = (*(int*) ((IntPtr) _Right + 4) - *(int*) _Right >> 1) * 2 + *(int*) self;
        }
        else if ((uint) num1 <= (uint) (*(int*) ((IntPtr) self + 8) - num2 >> 1))
        {
          // The source still fits in capacity, so it is split at self's current size; for example,
          // with self holding 3 of 5 slots and _Right holding 4, bpr overwrites the 3 existing
          // elements and memmove appends the fourth.
          char* charPtr2 = (char*) (num3 * 2 + (int) charPtr1);
          Module1.bpr(charPtr1, charPtr2, (char*) num2);
          IntPtr x = (IntPtr) *(int*) ((IntPtr) self + 4);
          uint _Count = (uint) ((*(int*) ((IntPtr) _Right + 4) - (int) charPtr2 >> 1) * 2);
          *(int*) ((IntPtr) self + 4) = (int) ((IntPtr) Module1.memmove((void*) x, (void*) charPtr2, _Count) + (int) _Count);
        }
        else
        {
          // The source exceeds capacity, so the old buffer goes to delete before blp is asked for
          // space for num4 elements; last is updated from bps only when blp returns true.
          if (num2 != 0)
            Module1.delete((void*) num2);
          uint num4 = (uint) (*(int*) ((IntPtr) _Right + 4) - *(int*) _Right >> 1);
          if (Module1.blp(self, num4))
            *(int*) ((IntPtr) self + 4) = Module1.bps(self, *(int*) _Right, *(int*) ((IntPtr) _Right + 4), *(int*) self);
        }
      }
    }
    return self;
  }

  internal static unsafe std.ed* ConstructVector(std.ed* self)
  {
    int num = 0;
    *(int*) self = num;
    *(int*) ((IntPtr) self + 4) = num;
    *(int*) ((IntPtr) self + 8) = num;
    return self;
  }

  internal static unsafe void DestroyVector(std.ed* self)
  {
    Module1.TidyVector(self);
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe void FreeConfigurationHandle(eo* self)
  {
    // The stored int is reinterpreted as a GCHandle and freed; zeroing the field afterwards marks
    // it released, and calling GCHandle.Free again on an unallocated handle raises
    // InvalidOperationException.
    IntPtr handle = new IntPtr(*(int*) self);
    ((GCHandle) handle).Free();
    *(int*) self = 0;
  }

  internal static unsafe void DestroyVector(std.ef* self)
  {
    Module1.TidyVector(self);
  }

  internal static unsafe uint Count(std.ef* self)
  {
    // Counts 8-byte elements between first and last.
    return (uint) (*(int*) ((IntPtr) self + 4) - *(int*) self >> 3);
  }

  internal static unsafe void bki(msclr.interop.details.es* self)
  {
    Module1.dis(*(int*) self);
  }

  internal static unsafe int WriteTrace(TypeSafeTracer.et* self, int errorCode, int line, char* pwcText)
  {
    // Reorders self's four fields around the call arguments: the words at offsets 8, 0 and 4 go
    // first, then the line, the word at offset 12, the error code and the text.
    return Module1.SGMTraceLog(*(int*) ((IntPtr) self + 8), *(int*) self, *(int*) ((IntPtr) self + 4), (uint) line, (uint) *(int*) ((IntPtr) self + 12), (uint) errorCode, pwcText);
  }

  internal static unsafe std.ea* ConstructVector(std.ea* self)
  {
    int num = 0;
    *(int*) self = num;
    *(int*) ((IntPtr) self + 4) = num;
    *(int*) ((IntPtr) self + 8) = num;
    return self;
  }

  internal static unsafe void DestroyVector(std.ea* self)
  {
    Module1.TidyVector(self);
  }

  /// <summary>
  /// Follows the same aliasing and growth rules as PushBackVolumeInfo, with its allocator at offset
  /// 12 and 8-byte elements.
  /// </summary>
  internal static unsafe void PushBack(std.ea* self, boost.dv* _Val)
  {
    uint num = (uint) *(int*) ((IntPtr) self + 4);
    int flag = (uint) _Val >= num || (uint) *(int*) self > (uint) _Val ? 0 : 1;
    if (flag != 0)
    {
      uint offset = (uint) ((nint) _Val - *(int*) self >> 3);
      if ((int) num == *(int*) ((IntPtr) self + 8))
        Module1.EnsureCapacity(self, 1U);
      Module1.ConstructCopy((std.fd*) ((IntPtr) self + 12), *(int*) ((IntPtr) self + 4), (int) (offset * 8U) + *(int*) self);
      *(int*) ((IntPtr) self + 4) = *(int*) ((IntPtr) self + 4) + 8;
    }
    else
    {
      if ((int) num == *(int*) ((IntPtr) self + 8))
        Module1.EnsureCapacity(self, 1U);
      Module1.Construct((std.fd*) ((IntPtr) self + 12), *(int*) ((IntPtr) self + 4), _Val);
      *(int*) ((IntPtr) self + 4) = *(int*) ((IntPtr) self + 4) + 8;
    }
  }

  internal static unsafe boost.dw* Dereference(std.cg* self)
  {
    // Returns the iterator's stored address as the element pointer.
    return (boost.dw*) *(int*) self;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IteratorsDiffer(std.cg* self, std.cg* _Right)
  {
    // Two iterators differ exactly when their stored addresses differ.
    return (*(int*) self == *(int*) _Right ? 1 : 0) == 0;
  }

  internal static unsafe std.eu* ConstructStringVector(std.eu* self)
  {
    int num = 0;
    *(int*) self = num;
    *(int*) ((IntPtr) self + 4) = num;
    *(int*) ((IntPtr) self + 8) = num;
    return self;
  }

  internal static unsafe void DestroyStringVector(std.eu* self)
  {
    Module1.TidyStringVector(self);
  }

  /// <summary>
  /// Appends a copy of _Val to a vector of 28-byte string records, handling the case where _Val is
  /// one of the vector's own elements.
  /// </summary>
  internal static unsafe void PushBackString(std.eu* self, std.dt* _Val)
  {
    void* ptr;
    uint num = (uint) *(int*) ((IntPtr) self + 4);
    int flag = (uint) _Val >= num || (uint) *(int*) self > (uint) _Val ? 0 : 1;
    if (flag != 0)
    {
      // The index is taken by dividing by the 28-byte stride before growth can move storage; a
      // value at first plus 56 is index 2 and is re-addressed at the new first plus 56.
      nint num1 = ((nint) _Val - *(int*) self) / 28;
      if ((int) num == *(int*) ((IntPtr) self + 8))
        Module1.EnsureCapacity(self, 1U);
      std.dt* pdtEntry2 = (std.dt*) (num1 * 28 + *(int*) self);
      std.dt* pdtEntry3 = (std.dt*) *(int*) ((IntPtr) self + 4);
      void* pVoid1 = (void*) pdtEntry3;
      bool flag2 = false;
      try
      {
        // A null destination skips construction but still counts as success.
        if (pdtEntry3 == null)
        {
          flag2 = true;
        }
        else
        {
          *(int*) ((IntPtr) pdtEntry3 + 20) = 7;
          *(int*) ((IntPtr) pdtEntry3 + 16) = 0;
          *(short*) pdtEntry3 = (short) 0;
          Module1.Assign(pdtEntry3, pdtEntry2, 0U, uint.MaxValue);
          flag2 = true;
        }
      }
      finally
      {
        // The flag stays false only if Assign throws, in which case the two-argument delete runs
        // and the exception continues upward.
        if (!flag2)
          Module1.delete(pVoid1, (void*) pdtEntry3);
      }
      *(int*) ((IntPtr) self + 4) = *(int*) ((IntPtr) self + 4) + 28;
    }
    else
    {
      if ((int) num == *(int*) ((IntPtr) self + 8))
        Module1.EnsureCapacity(self, 1U);
      // _Val lies outside the buffer here, so it is copied directly into the slot at last after
      // any growth.
      ptr = (void*) *(int*) ((IntPtr) self + 4);
      std.dt* pVoid2 = (std.dt*) ptr;
      bool flag3 = false;
      try
      {
        if (ptr == null)
        {
          flag3 = true;
        }
        else
        {
          *(int*) ((IntPtr) ptr + 20) = 7;
          *(int*) ((IntPtr) ptr + 16) = 0;
          *(short*) ptr = (short) 0;
          Module1.Assign((std.dt*) ptr, _Val, 0U, uint.MaxValue);
          flag3 = true;
        }
      }
      finally
      {
        if (!flag3)
          Module1.delete((void*) pVoid2, ptr);
      }
      *(int*) ((IntPtr) self + 4) = *(int*) ((IntPtr) self + 4) + 28;
    }
  }

  internal static unsafe boost.ee* ConstructEmptyDiskInfoPointer(boost.ee* self, void* placeholder)
  {
    int num = 0;
    *(int*) self = num;
    *(int*) ((IntPtr) self + 4) = num;
    // Zeroing both words gives the empty pointer state; the second argument is ignored.
    return self;
  }

  internal static unsafe BelreFen.PolicyDiskInfo* GetPolicyDiskInfo(boost.ee* self)
  {
    // Returns the first word of the element as the disk-info pointer.
    return (BelreFen.PolicyDiskInfo*) *(int*) self;
  }

  internal static unsafe void DestroyDiskInfoVector(std.ex* self)
  {
    Module1.TidyDiskInfoVector(self);
  }

  internal static unsafe std.cr* BeginDiskInfos(std.ex* self, std.cr* result)
  {
    *(int*) result = *(int*) self;
    return result;
  }

  internal static unsafe std.cr* EndDiskInfos(std.ex* self, std.cr* result)
  {
    *(int*) result = *(int*) ((IntPtr) self + 4);
    return result;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsDiskInfoVectorEmpty(std.ex* self)
  {
    // The vector is empty when first equals last, including the all-zero initial state.
    return *(int*) self == *(int*) ((IntPtr) self + 4);
  }

  /// <summary>
  /// Moves _Right into self and leaves _Right empty; nothing happens if both are the same object.
  /// </summary>
  internal static unsafe std.dt* Assign(std.dt* self, std.dt* _Right)
  {
    if (self != _Right)
    {
      // Any heap buffer self owns is released and self reset to empty before it takes over
      // _Right's contents.
      if (8U <= (uint) *(int*) ((IntPtr) self + 20))
        Module1.delete((void*) *(int*) self);
      *(int*) ((IntPtr) self + 20) = 7;
      *(int*) ((IntPtr) self + 16) = 0;
      *(short*) self = (short) 0;
      if ((uint) *(int*) ((IntPtr) _Right + 20) < 8U)
      {
        // An inline source (capacity below 8) is copied byte for byte including its terminator, so
        // "hi" copies 2 times 2 plus 2, or 6 bytes.
        Module1.memmove(self, _Right, (uint) (*(int*) ((IntPtr) _Right + 16) * 2 + 2));
      }
      else
      {
        *(int*) self = *(int*) _Right;
        *(int*) _Right = 0;
      }
      *(int*) ((IntPtr) self + 16) = *(int*) ((IntPtr) _Right + 16);
      *(int*) ((IntPtr) self + 20) = *(int*) ((IntPtr) _Right + 20);
      *(int*) ((IntPtr) _Right + 20) = 7;
      *(int*) ((IntPtr) _Right + 16) = 0;
      *(short*) _Right = (short) 0;
    }
    return self;
  }

  /// <summary>
  /// Computes the same address as CharAt: the base is chosen by capacity, two bytes are added per
  /// index, and no bounds check is made.
  /// </summary>
  internal static unsafe char* dox(std.dt* self, uint _Off)
  {
    char* offset;
    if (8U <= (uint) *(int*) ((IntPtr) self + 20))
      offset = (char*) *(int*) self;
    else
      offset = (char*) self;
    return (char*) ((int) (_Off * 2U) + (nint) offset);
  }

  /// <summary>
  /// A length of 5 resized to 3 erases from index 3 to the end; resized to 8 it appends 3 zero
  /// characters.
  /// </summary>
  internal static unsafe void Resize(std.dt* self, uint _Newsize)
  {
    uint num = (uint) *(int*) ((IntPtr) self + 16);
    if (_Newsize <= num)
      Module1.Erase(self, _Newsize, uint.MaxValue);
    else
      Module1.Append(self, _Newsize - num, '\0');
  }

  internal static unsafe void Deallocate(std.ez* self, char* _Ptr, uint count)
  {
    Module1.delete((void*) _Ptr);
  }

  /// <summary>
  /// Passes the word at offset 4 (the head-node pointer) to delete.
  /// </summary>
  internal static unsafe void FreeHeadNode(std.fj* self)
  {
    Module1.delete((void*) *(int*) ((IntPtr) self + 4));
  }

  /// <summary>
  /// Runs DestroySharedPointer on each 8-byte element from first to last, hands the buffer to
  /// delete, then zeroes the pointers.
  /// </summary>
  internal static unsafe void TidyVolumeInfoVector(std.ec* self)
  {
    if (*(int*) self != 0)
    {
      Module1.OrphanAll((std._Container_base0*) self);
      boost.dw* entryPtr = (boost.dw*) *(int*) self;
      boost.dw* endPtr = (boost.dw*) *(int*) ((IntPtr) self + 4);
      if (entryPtr != endPtr)
      {
        do
        {
          // Elements are torn down before the buffer they live in is released.
          Module1.DestroySharedPointer(entryPtr);
          entryPtr = (boost.dw*) ((IntPtr) entryPtr + 8);
        }
        while (entryPtr != endPtr);
      }
      Module1.delete((void*) *(int*) self);
    }
    int num1 = 0;
    *(int*) self = num1;
    *(int*) ((IntPtr) self + 4) = num1;
    *(int*) ((IntPtr) self + 8) = num1;
  }

  internal static unsafe void TidyVector(std.en* self)
  {
    if (*(int*) self != 0)
    {
      Module1.OrphanAll((std._Container_base0*) self);
      Module1.delete((void*) *(int*) self);
    }
    int num1 = 0;
    *(int*) self = num1;
    *(int*) ((IntPtr) self + 4) = num1;
    *(int*) ((IntPtr) self + 8) = num1;
  }

  /// <summary>
  /// Runs bsh on each 8-byte element before releasing the buffer.
  /// </summary>
  internal static unsafe void TidyVector(std.ed* self)
  {
    if (*(int*) self != 0)
    {
      Module1.OrphanAll((std._Container_base0*) self);
      boost.fq* fqPtr1 = (boost.fq*) *(int*) self;
      boost.fq* fqPtr2 = (boost.fq*) *(int*) ((IntPtr) self + 4);
      if (fqPtr1 != fqPtr2)
      {
        do
        {
          Module1.bsh(fqPtr1);
          fqPtr1 = (boost.fq*) ((IntPtr) fqPtr1 + 8);
        }
        while (fqPtr1 != fqPtr2);
      }
      Module1.delete((void*) *(int*) self);
    }
    int num1 = 0;
    *(int*) self = num1;
    *(int*) ((IntPtr) self + 4) = num1;
    *(int*) ((IntPtr) self + 8) = num1;
  }

  /// <summary>
  /// Runs bvs on each 8-byte element before releasing the buffer.
  /// </summary>
  internal static unsafe void TidyVector(std.ef* self)
  {
    if (*(int*) self != 0)
    {
      Module1.OrphanAll((std._Container_base0*) self);
      boost.fz* fzPtr1 = (boost.fz*) *(int*) self;
      boost.fz* fzPtr2 = (boost.fz*) *(int*) ((IntPtr) self + 4);
      if (fzPtr1 != fzPtr2)
      {
        do
        {
          Module1.bvs(fzPtr1);
          fzPtr1 = (boost.fz*) ((IntPtr) fzPtr1 + 8);
        }
        while (fzPtr1 != fzPtr2);
      }
      Module1.delete((void*) *(int*) self);
    }
    int num1 = 0;
    *(int*) self = num1;
    *(int*) ((IntPtr) self + 4) = num1;
    *(int*) ((IntPtr) self + 8) = num1;
  }

  internal static unsafe void FreeBuffer(std.fl* self)
  {
    Module1.delete((void*) *(int*) self);
  }

  internal static unsafe std.fm* Begin(std.ea* self, std.fm* result)
  {
    *(int*) result = *(int*) self;
    return result;
  }

  internal static unsafe std.fm* End(std.ea* self, std.fm* result)
  {
    *(int*) result = *(int*) ((IntPtr) self + 4);
    return result;
  }

  /// <summary>
  /// Runs biu on each 8-byte element before releasing the buffer.
  /// </summary>
  internal static unsafe void TidyVector(std.ea* self)
  {
    if (*(int*) self != 0)
    {
      Module1.OrphanAll((std._Container_base0*) self);
      boost.dv* entryPtr = (boost.dv*) *(int*) self;
      boost.dv* endPtr = (boost.dv*) *(int*) ((IntPtr) self + 4);
      if (entryPtr != endPtr)
      {
        do
        {
          Module1.biu(entryPtr);
          entryPtr = (boost.dv*) ((IntPtr) entryPtr + 8);
        }
        while (entryPtr != endPtr);
      }
      Module1.delete((void*) *(int*) self);
    }
    int num1 = 0;
    *(int*) self = num1;
    *(int*) ((IntPtr) self + 4) = num1;
    *(int*) ((IntPtr) self + 8) = num1;
  }

  /// <summary>
  /// Destroys each 28-byte string record in place, freeing a heap buffer only when capacity is at
  /// least 8, before releasing the vector's own buffer.
  /// </summary>
  internal static unsafe void TidyStringVector(std.eu* self)
  {
    if (*(int*) self != 0)
    {
      Module1.OrphanAll((std._Container_base0*) self);
      std.dt* dtPtr1 = (std.dt*) *(int*) self;
      std.dt* dtPtr2 = (std.dt*) *(int*) ((IntPtr) self + 4);
      if (dtPtr1 != dtPtr2)
      {
        do
        {
          if (8U <= (uint) *(int*) ((IntPtr) dtPtr1 + 20))
            Module1.delete((void*) *(int*) dtPtr1);
          *(int*) ((IntPtr) dtPtr1 + 20) = 7;
          *(int*) ((IntPtr) dtPtr1 + 16) = 0;
          *(short*) dtPtr1 = (short) 0;
          dtPtr1 = (std.dt*) ((IntPtr) dtPtr1 + 28);
        }
        while (dtPtr1 != dtPtr2);
      }
      Module1.delete((void*) *(int*) self);
    }
    int num1 = 0;
    *(int*) self = num1;
    *(int*) ((IntPtr) self + 4) = num1;
    *(int*) ((IntPtr) self + 8) = num1;
  }

  /// <summary>
  /// Has an empty body.
  /// </summary>
  internal static unsafe void bmf(boost.eb*** self)
  {
  }

  /// <summary>
  /// Runs DestroySharedPointer on each 8-byte disk-info element, then releases the buffer and
  /// zeroes the pointers.
  /// </summary>
  internal static unsafe void TidyDiskInfoVector(std.ex* self)
  {
    if (*(int*) self != 0)
    {
      Module1.OrphanAll((std._Container_base0*) self);
      boost.ee* entryPtr = (boost.ee*) *(int*) self;
      boost.ee* endPtr = (boost.ee*) *(int*) ((IntPtr) self + 4);
      if (entryPtr != endPtr)
      {
        do
        {
          Module1.DestroySharedPointer(entryPtr);
          entryPtr = (boost.ee*) ((IntPtr) entryPtr + 8);
        }
        while (entryPtr != endPtr);
      }
      Module1.delete((void*) *(int*) self);
    }
    int num1 = 0;
    *(int*) self = num1;
    *(int*) ((IntPtr) self + 4) = num1;
    *(int*) ((IntPtr) self + 8) = num1;
  }

  internal static unsafe void Deallocate(std.ey* self, sbyte* _Ptr, uint count)
  {
    Module1.delete((void*) _Ptr);
  }

  /// <summary>
  /// Writes _Ch into _Count consecutive positions starting at _Off without changing the length or
  /// terminator; a count of 1 takes a direct store and a count of 0 writes nothing.
  /// </summary>
  internal static unsafe void FillChars(
    std.dt* self,
    uint _Off,
    uint _Count,
    [MarshalAs(UnmanagedType.U2)] char _Ch)
  {
    if (_Count == 1U)
    {
      char* charPtr1 = (char*) (8U <= (uint) *(int*) ((IntPtr) self + 20) ? (void*) *(int*) self : (void*) self);
      *(short*) ((int) (_Off * 2U) + (nint) charPtr1) = (short) _Ch;
    }
    else
    {
      char* charPtr2 = (char*) (8U <= (uint) *(int*) ((IntPtr) self + 20) ? (void*) *(int*) self : (void*) self);
      uint num = _Count;
      char* charPtr3 = (char*) ((int) (_Off * 2U) + (nint) charPtr2);
      if (0U < _Count)
      {
        do
        {
          *charPtr3 = (char) _Ch;
          charPtr3 = (char*) ((IntPtr) charPtr3 + 2);
          --num;
        }
        while (num > 0U);
      }
    }
  }

  /// <summary>
  /// Records the new length and writes a zero right after it, so setting length 4 puts the
  /// terminator 8 bytes past the base; the capacity must already cover that position.
  /// </summary>
  internal static unsafe void SetLength(std.dt* self, uint _Newsize)
  {
    *(int*) ((IntPtr) self + 16) = (int) _Newsize;
    char* charPtr = (char*) (8U <= (uint) *(int*) ((IntPtr) self + 20) ? (void*) *(int*) self : (void*) self);
    *(short*) ((int) (_Newsize * 2U) + (nint) charPtr) = (short) 0;
  }

  /// <summary>
  /// Reports whether _Ptr falls within the live characters, from the base inclusive to base plus
  /// length times 2 exclusive.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool PointsIntoString(std.dt* self, char* _Ptr)
  {
    if ((IntPtr) _Ptr != IntPtr.Zero)
    {
      uint num = (uint) *(int*) ((IntPtr) self + 20);
      char* charPtr1 = (char*) (8U <= num ? (void*) *(int*) self : (void*) self);
      if ((ulong) _Ptr >= (ulong) charPtr1)
      {
        char* charPtr2 = (char*) (8U <= num ? (void*) *(int*) self : (void*) self);
        // With length 3, the bytes at offsets 0 to 5 count as inside; a pointer to the terminator
        // at offset 6 yields false.
        if ((ulong) (*(int*) ((IntPtr) self + 16) * 2 + (nint) charPtr2) > (ulong) _Ptr)
          return true;
      }
    }
    return false;
  }

  /// <summary>
  /// This deallocator and those below ignore the count and pass the pointer straight to delete.
  /// </summary>
  internal static unsafe void DeallocateStrings(std.fh* self, std.dt* _Ptr, uint count)
  {
    Module1.delete((void*) _Ptr);
  }

  internal static unsafe std.fv* End(std.em* self, std.fv* result)
  {
    *(int*) result = *(int*) ((IntPtr) self + 4);
    return result;
  }

  internal static unsafe void DeallocateNode(std.fw* self, std.fx._Node* _Ptr, uint count)
  {
    Module1.delete((void*) _Ptr);
  }

  internal static unsafe void DeallocateVolumeInfos(std.fa* self, boost.dw* _Ptr, uint count)
  {
    Module1.delete((void*) _Ptr);
  }

  internal static unsafe void Deallocate(std.fb* self, boost.fq* _Ptr, uint count)
  {
    Module1.delete((void*) _Ptr);
  }

  internal static unsafe char* Dereference(std.da* self)
  {
    return (char*) *(int*) self;
  }

  /// <summary>
  /// Steps the character iterator forward one 2-byte unit.
  /// </summary>
  internal static unsafe std.da* Increment(std.da* self)
  {
    *(int*) self += 2;
    return self;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IteratorsDiffer(std.da* self, std.da* _Right)
  {
    return (*(int*) self == *(int*) _Right ? 1 : 0) == 0;
  }

  internal static unsafe void Deallocate(std.fd* self, boost.dv* _Ptr, uint count)
  {
    Module1.delete((void*) _Ptr);
  }

  internal static unsafe void DeallocateNode(std.gb* self, std.ga._Node* _Ptr, uint count)
  {
    Module1.delete((void*) _Ptr);
  }

  /// <summary>
  /// Resets each 28-byte string record from _First up to _Last in place; the vector's buffer itself
  /// is left alone.
  /// </summary>
  internal static unsafe void DestroyStrings(std.eu* self, std.dt* _First, std.dt* _Last)
  {
    std.dt* dtPtr = _First;
    if (_First != _Last)
    {
      do
      {
        if (8U <= (uint) *(int*) ((IntPtr) dtPtr + 20))
          Module1.delete((void*) *(int*) dtPtr);
        *(int*) ((IntPtr) dtPtr + 20) = 7;
        *(int*) ((IntPtr) dtPtr + 16) = 0;
        *(short*) dtPtr = (short) 0;
        dtPtr = (std.dt*) ((IntPtr) dtPtr + 28);
      }
      while (dtPtr != _Last);
    }
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IteratorsDiffer(std.cj* self, std.cj* _Right)
  {
    return (*(int*) self == *(int*) _Right ? 1 : 0) == 0;
  }

  internal static unsafe void DeallocateDiskInfos(std.gc* self, boost.ee* _Ptr, uint count)
  {
    Module1.delete((void*) _Ptr);
  }

  internal static unsafe std.fx._Node** GetRightmostReference(std.em* self)
  {
    // The head node sits at offset 4 of the container; its right slot at offset 8 holds the
    // rightmost node.
    return (std.fx._Node**) (*(int*) ((IntPtr) self + 4) + 8);
  }

  internal static unsafe std.fx._Node** GetRootReference(std.em* self)
  {
    // The root is kept in the head node's parent slot at offset 4.
    return (std.fx._Node**) (*(int*) ((IntPtr) self + 4) + 4);
  }

  internal static unsafe sbyte* GetColor(std.fx._Node* _Pnode)
  {
    // Nodes store left, parent and right at offsets 0, 4 and 8, the value from offset 12, the
    // color byte at 44 and the nil marker byte at 45.
    return (sbyte*) ((IntPtr) _Pnode + 44);
  }

  internal static unsafe sbyte* GetIsNil(std.fx._Node* _Pnode)
  {
    return (sbyte*) ((IntPtr) _Pnode + 45);
  }

  internal static unsafe std.fx._Node** GetLeft(std.fx._Node* _Pnode)
  {
    return (std.fx._Node**) _Pnode;
  }

  internal static unsafe std.fx._Node** GetParent(std.fx._Node* _Pnode)
  {
    return (std.fx._Node**) ((IntPtr) _Pnode + 4);
  }

  internal static unsafe std.fx._Node** GetRight(std.fx._Node* _Pnode)
  {
    return (std.fx._Node**) ((IntPtr) _Pnode + 8);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IteratorsDiffer(std.cw* self, std.cw* _Right)
  {
    return (*(int*) self == *(int*) _Right ? 1 : 0) == 0;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IteratorsEqual(std.cz* self, std.cz* _Right)
  {
    return *(int*) self == *(int*) _Right;
  }

  /// <summary>
  /// Frees a subtree by recursing into each right child and looping down the left spine, stopping
  /// at a node whose nil byte is nonzero, so the head node is never freed.
  /// </summary>
  internal static unsafe void EraseSubtree(std.em* self, std.fx._Node* _Rootnode)
  {
    if (*(sbyte*) ((IntPtr) _Rootnode + 45) == (sbyte) 0)
    {
      std.fx._Node* pnode = _Rootnode;
      do
      {
        Module1.EraseSubtree(self, (std.fx._Node*) *(int*) ((IntPtr) pnode + 8));
        // The left child is read before the current node is released, since it cannot be reached
        // afterwards.
        pnode = (std.fx._Node*) *(int*) pnode;
        // Inside the node's value, which starts at offset 12, a string record at offset 4 gets the
        // same release and reset that DestroyString performs.
        std.dt* dtPtr = (std.dt*) ((IntPtr) ((std.gd*) ((IntPtr) _Rootnode + 12)) + 4);
        if (8U <= (uint) *(int*) ((IntPtr) dtPtr + 20))
          Module1.delete((void*) *(int*) dtPtr);
        *(int*) ((IntPtr) dtPtr + 20) = 7;
        *(int*) ((IntPtr) dtPtr + 16) = 0;
        *(short*) dtPtr = (short) 0;
        Module1.delete((void*) _Rootnode);
        _Rootnode = pnode;
      }
      while (*(sbyte*) ((IntPtr) pnode + 45) == (sbyte) 0);
    }
  }

  internal static unsafe std.gd* GetNodeValue(std.fx._Node* _Pnode)
  {
    return (std.gd*) ((IntPtr) _Pnode + 12);
  }

  internal static unsafe std.cz* Increment(std.cz* self)
  {
    // Advancing goes through boi on the same object viewed as std.ge, and self is returned for
    // chaining.
    Module1.boi((std.ge*) self);
    return self;
  }

  internal static unsafe std.fx._Node* GetNode(std.ge* self)
  {
    return (std.fx._Node*) *(int*) self;
  }

  internal static unsafe std.bx* bot(std.bx* self, std.ec* _Cont)
  {
    *(int*) self = (int) _Cont;
    return self;
  }

  internal static unsafe boost.lambda.fo* bou(
    boost.lambda.fo* self,
    boost.lambda.gh* arg1,
    boost.lambda.ep* arg2)
  {
    // Returns self without reading or storing either argument; the lambda helpers below do the
    // same.
    return self;
  }

  internal static unsafe boost.lambda.dy* bov(
    boost.lambda.dy* self,
    boost.lambda.gi* arg1,
    boost.lambda.fo* arg2)
  {
    return self;
  }

  internal static unsafe std.bz* box(std.bz* self, std.ed* _Cont)
  {
    *(int*) self = (int) _Cont;
    return self;
  }

  internal static unsafe boost.lambda.fp* boy(
    boost.lambda.fp* self,
    boost.lambda.gj* arg1,
    boost.lambda.ep* arg2,
    boost.lambda.eq* arg3)
  {
    return self;
  }

  internal static unsafe boost.lambda.dz* boz(
    boost.lambda.dz* self,
    boost.lambda.gk* arg1,
    boost.lambda.fp* arg2)
  {
    return self;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool HasVolumeInfo(boost.dw* p, void* unused)
  {
    // True when the first word of the element is nonzero; the second argument is ignored.
    int num = *(int*) p != 0 ? 1 : 0;
    return num != 0;
  }
}
