/*
 * Native helpers for an MFC-based window layer: small adapters for app start-up, locks, dialogs,
 * window creation and a thread entry point, plus the inline bodies of the tree, vector and deque
 * containers used by the view cache and command maps. Objects arrive as raw pointers and fields
 * are reached at fixed byte offsets, so each offset must match the native layout of its type. Each
 * tree keeps a head node pointer at offset 24 of its container; the head's field at 4 is the root
 * and at 8 the rightmost node, and node values start at offset 12. Iterators hold a container
 * proxy in their first word and a node or element pointer in their second. Where a node value
 * needs cleanup, it runs before delete frees the node.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Subtracts 1 before matching, so input 1 maps to 5, 2 to 4, 3 to 3 and 4 to 1. Every other
    /// value, including 0 (which becomes -1) and anything from 5 up, falls to the default of 2.
    /// </summary>
    internal static int ImageTypeConvert(ProviderDataType type) => ((int)type - 1) switch
    {
        0 => 5,
        1 => 4,
        2 => 3,
        3 => 1,
        _ => 2
    };
    /// <summary>
    /// Reinterprets the max-app object as the base app type and returns MxApplicationStart's result
    /// unchanged.
    /// </summary>
    unsafe internal static int MaxAppStart(CmxMaxApp* d, uint contextID) =>
        MxApplicationStart((CmxApp*)d, contextID);
    /// <summary>
    /// Ignores d and always reports flag value 3 with a zero result.
    /// </summary>
    unsafe internal static int MaxAppGetFlags(CmxMaxApp* d, uint* flags)
    {
        *flags = 3;
        return 0;
    }
    /// <summary>
    /// Ignores d and always reports 1 through isMaxUI with a zero result.
    /// </summary>
    unsafe internal static int MaxAppIsMaxUI(CmxMaxApp* d, int* isMaxUI)
    {
        *isMaxUI = 1;
        return 0;
    }
    /// <summary>
    /// Destroying the lock only releases it; no other teardown happens here.
    /// </summary>
    unsafe internal static void SingleLockDestroy(CSingleLock* d) =>
        SingleLockUnlock(d);
    /// <summary>
    /// Returns 1 after initializing the critical section, or 0 if initialization raises the one
    /// exception code the filter tests; any other code propagates.
    /// </summary>
    unsafe internal static int CriticalSectionInit(CCriticalSection* d)
    {
        try
        {
            // The native critical section sits 8 bytes into the object; Lock and Unlock use the
            // same offset, so all three must agree.
            InitializeCriticalSection((_RTL_CRITICAL_SECTION*)((nint)d + 8));
        }
        catch when (Marshal.GetExceptionCode() == unchecked((int)0xC0000017))
        {
            return 0;
        }
        return 1;
    }
    /// <summary>
    /// Unlike Init, a failure here is not turned into a return value, so reaching the return of 1
    /// means the section is held.
    /// </summary>
    unsafe internal static int CriticalSectionLock(CCriticalSection* d)
    {
        try
        {
            EnterCriticalSection((_RTL_CRITICAL_SECTION*)((nint)d + 8));
        }
        catch when (Marshal.GetExceptionCode() == unchecked((int)0xC0000017))
        {
            // Rethrows the tested exception code as an MFC memory exception instead of returning,
            // so callers never proceed as if they held the lock.
            AfxThrowMemoryException();
        }
        return 1;
    }
    /// <summary>
    /// Always returns 1; there is no failure path for leaving the section.
    /// </summary>
    unsafe internal static int CriticalSectionUnlock(CCriticalSection* d)
    {
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((nint)d + 8));
        return 1;
    }
    /// <summary>
    /// Thread entry for context updates: data must point to a CmxuContext, and the 0 return becomes
    /// the thread's exit code.
    /// </summary>
    unsafe internal static uint ContextUpdateThreadProc(void* data)
    {
        // OLE is set up for this thread before the worker runs and torn down after it returns, so
        // the worker can make OLE calls.
        OleInitialize(null);
        UpdateContextWorker((CmxuContext*)data);
        OleUninitialize();
        return 0u;
    }
    /// <summary>
    /// Runs the base window pre-create first; only when it succeeds is the class name replaced, and
    /// its 0 or non-zero result decides this method's return.
    /// </summary>
    unsafe internal static int WindowPreCreate(CmxuWnd* d, tagCREATESTRUCTW* cs)
    {
        if (WindowPreCreateWindow((CWnd*)d, cs) != 0)
        {
            *(int*)((nint)cs + 40) = (int)AfxRegisterWndClass(8u, LoadCursorW(null, 32512), null, null);
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Forwards every argument unchanged to the wide-character debug message routine.
    /// </summary>
    unsafe internal static void mxwDisplayDebugMsg(int traceLevel, char* fileName, int lineNumber, char* functionName, char* msg)
    {
        mxwDisplayDebugMsgW(traceLevel, fileName, lineNumber, functionName, msg);
    }
    /// <summary>
    /// The edit control object lives at offset 120 and the string holding its text at offset 116;
    /// RenameDialogInit reads the same two offsets.
    /// </summary>
    unsafe internal static void RenameDialogDataExchange(CmxuRenameItemDlg* d, CDataExchange* pDX)
    {
        // The control is bound to the dialog item first so that the following text exchange works
        // on a window that is already attached.
        DDX_Control(pDX, 11141, (CWnd*)((nint)d + 120));
        // Moves text both ways between the same dialog item and the string at offset 116,
        // depending on the exchange direction in pDX.
        DDX_Text(pDX, 11141, (ATL.AtlStringHandle*)((nint)d + 116));
    }
    /// <summary>
    /// Returns 1 after running base dialog initialization, filling the edit control and selecting
    /// its text.
    /// </summary>
    unsafe internal static int RenameDialogInit(CmxuRenameItemDlg* d)
    {
        DialogOnInitDialog((CDialog*)d);
        // Copies the stored string at offset 116 into the edit control at offset 120 before the
        // message below acts on the control's text.
        WindowSetTitle((CWnd*)((nint)d + 120), GetCharBufferData((ATL.AtlCharBuffer*)((nint)d + 116)));
        // Offset 152 is 120 plus 32, the same window-handle offset that ViewCacheGetWindow reads,
        // so the message goes to the edit control's own window with arguments 0 and -1.
        SendMessageW(*(HWND__**)((nint)d + 152), 177u, 0u, -1);
        return 1;
    }
    /// <summary>
    /// Returns true exactly when AtlStringSet reports a non-zero result after copying str2's
    /// character data into str1.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool AtlStringAssign(ATL.AtlStringHandle* str1, ATL.AtlStringHandle* str2)
    {
        int result;
        if (AtlStringSet(str1, GetCharBufferData((ATL.AtlCharBuffer*)str2)) == 0)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result != 0;
    }
    /// <summary>
    /// Ignores d and returns the class-wide message map.
    /// </summary>
    unsafe internal static AFX_MSGMAP* ViewCacheGetMessageMap(CmxuViewCache* d)
    {
        return GetThisMessageMap();
    }
    /// <summary>
    /// Reads the window handle stored at offset 32; a zero handle gives false and writes null, any
    /// other value is returned through win with true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool ViewCacheGetWindow(CmxuViewCache* d, HWND__** win)
    {
        // The handle is read as a 32-bit value, which matches the 32-bit pointer layout used
        // throughout this class.
        uint m_hWnd = (uint)(*(int*)((nint)d + 32));
        if (m_hWnd == 0)
        {
            *win = null;
            return false;
        }
        *win = (HWND__*)m_hWnd;
        return true;
    }
    /// <summary>
    /// Rebuilds a GCHandle from the 32-bit value held in the slot, frees it, then zeroes the slot
    /// so a later read finds no handle.
    /// </summary>
    [DebuggerStepThrough]
    unsafe internal static void ManagedHandleFree(ManagedHandle* d)
    {
        // The slot must hold a handle that has not already been freed, because the value is
        // converted and freed without any check.
        IntPtr ptr = new IntPtr(*(int*)d);
        GCHandle handle = (GCHandle)ptr;
        handle.Free();
        *(int*)d = 0;
    }
    /// <summary>
    /// Builds an end iterator in h: position is the head node pointer at offset 24 and the proxy is
    /// copied from the set's first word. The DataItemCache overload below works the same way.
    /// </summary>
    unsafe internal static std.CookieSet.iterator* End(std.CookieSet* d, std.CookieSet.iterator* h)
    {
        *(int*)((nint)h + 4) = *(int*)((nint)d + 24);
        *(int*)h = *(int*)d;
        return h;
    }
    unsafe internal static std.DataItemCache.iterator* End(std.DataItemCache* d, std.DataItemCache.iterator* h)
    {
        *(int*)((nint)h + 4) = *(int*)((nint)d + 24);
        *(int*)h = *(int*)d;
        return h;
    }
    /// <summary>
    /// Delegates to the const iterator overload; both iterator kinds share one layout.
    /// </summary>
    unsafe internal static CmxuViewCache.ViewInfo** Deref(std.ViewInfoIterator* d)
    {
        return Deref((std.ViewInfoConstIterator*)d);
    }
    /// <summary>
    /// Compares positions only after checking the proxies: a null proxy or proxies from different
    /// containers is reported through _invalid_parameter_noinfo before the node pointers at offset
    /// 4 are compared.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool NotEqual(std.ViewInfoConstIterator* d, std.ViewInfoConstIterator* _Right)
    {
        int container = *(int*)d;
        if (container == 0 || container != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        // Iterators are unequal when their node pointers at offset 4 differ; the NotEqual and
        // Equal overloads below repeat this check for their own iterator types.
        return *(int*)((nint)d + 4) != *(int*)((nint)_Right + 4);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool NotEqual(std.CookieSet.const_iterator* d, std.CookieSet.const_iterator* _Right)
    {
        int container = *(int*)d;
        if (container == 0 || container != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return *(int*)((nint)d + 4) != *(int*)((nint)_Right + 4);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool Equal(std.TreeIterator* d, std.TreeIterator* _Right)
    {
        int container = *(int*)d;
        if (container == 0 || container != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return *(int*)((nint)d + 4) == *(int*)((nint)_Right + 4);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool NotEqual(std.TreeIterator* d, std.TreeIterator* _Right)
    {
        int container = *(int*)d;
        if (container == 0 || container != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return *(int*)((nint)d + 4) != *(int*)((nint)_Right + 4);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool NotEqual(std.DataItemCache.const_iterator* d, std.DataItemCache.const_iterator* _Right)
    {
        int container = *(int*)d;
        if (container == 0 || container != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return *(int*)((nint)d + 4) != *(int*)((nint)_Right + 4);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool NotEqual(std.ViewInfoMap.const_iterator* d, std.ViewInfoMap.const_iterator* _Right)
    {
        int container = *(int*)d;
        if (container == 0 || container != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return *(int*)((nint)d + 4) != *(int*)((nint)_Right + 4);
    }
    /// <summary>
    /// Frees the proxy object the guard points to; each ReleaseGuard overload below does the same
    /// for its guard type.
    /// </summary>
    unsafe internal static void ReleaseGuard(std.ProxyGuard1* d)
    {
        delete(*(void**)d);
    }
    unsafe internal static void ReleaseGuard(std.ProxyGuard2* d)
    {
        delete(*(void**)d);
    }
    unsafe internal static void ReleaseGuard(std.ProxyGuard3* d)
    {
        delete(*(void**)d);
    }
    unsafe internal static void ReleaseGuard(std.ProxyGuard4* d)
    {
        delete(*(void**)d);
    }
    unsafe internal static void ReleaseGuard(std.ProxyGuard5* d)
    {
        delete(*(void**)d);
    }
    unsafe internal static void ReleaseGuard(std.ProxyGuard6* d)
    {
        delete(*(void**)d);
    }
    /// <summary>
    /// The color byte sits at offset 20 and the nil flag at 21, after the links and the 4-byte
    /// value at 12.
    /// </summary>
    unsafe internal static sbyte* NodeColor(std.CookieTreeVal._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 20);
    }
    unsafe internal static sbyte* NodeIsNil(std.CookieTreeVal._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 21);
    }
    /// <summary>
    /// The value is a CookieRecipe pointer stored at offset 12, right after the three link fields.
    /// </summary>
    unsafe internal static CmxuViewCache.CookieRecipe** NodeValue(std.CookieTreeVal._Node* _Pnode)
    {
        return (CmxuViewCache.CookieRecipe**)((nint)_Pnode + 12);
    }
    unsafe internal static std.CookieTreeVal._Node** NodeLeft(std.CookieTreeVal._Node* _Pnode)
    {
        return &_Pnode->_Left;
    }
    unsafe internal static std.CookieTreeVal._Node** NodeParent(std.CookieTreeVal._Node* _Pnode)
    {
        return &_Pnode->_Parent;
    }
    unsafe internal static std.CookieTreeVal._Node** NodeRight(std.CookieTreeVal._Node* _Pnode)
    {
        return &_Pnode->_Right;
    }
    /// <summary>
    /// The head node at offset 24 keeps the rightmost node in its field at offset 8; Root reads the
    /// field at offset 4.
    /// </summary>
    unsafe internal static std.CookieTreeVal._Node** Rightmost(std.CookieSet* d)
    {
        return (std.CookieTreeVal._Node**)(*(int*)((nint)d + 24) + 8);
    }
    unsafe internal static std.CookieTreeVal._Node** Root(std.CookieSet* d)
    {
        return (std.CookieTreeVal._Node**)(*(int*)((nint)d + 24) + 4);
    }
    /// <summary>
    /// Orders cookies by the unsigned address of the recipe, so two recipes compare equal only if
    /// they are the same object.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool Less(std.CookieLess* d, CmxuViewCache.CookieRecipe** _Left, CmxuViewCache.CookieRecipe** _Right)
    {
        return (uint)(*_Left) < (uint)(*_Right);
    }
    /// <summary>
    /// The count argument is ignored; one delete frees the single node.
    /// </summary>
    unsafe internal static void Deallocate(std.CookieNodeAllocator* d, std.CookieTreeVal._Node* _Ptr, uint count)
    {
        delete(_Ptr);
    }
    unsafe internal static sbyte* NodeColor(std.DataItemTreeVal._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 40);
    }
    unsafe internal static sbyte* NodeIsNil(std.DataItemTreeVal._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 41);
    }
    unsafe internal static DataItemValue* NodeValue(std.DataItemTreeVal._Node* _Pnode)
    {
        return (DataItemValue*)((nint)_Pnode + 12);
    }
    unsafe internal static std.DataItemTreeVal._Node** NodeLeft(std.DataItemTreeVal._Node* _Pnode)
    {
        return &_Pnode->_Left;
    }
    unsafe internal static std.DataItemTreeVal._Node** NodeParent(std.DataItemTreeVal._Node* _Pnode)
    {
        return &_Pnode->_Parent;
    }
    unsafe internal static std.DataItemTreeVal._Node** NodeRight(std.DataItemTreeVal._Node* _Pnode)
    {
        return &_Pnode->_Right;
    }
    unsafe internal static std.DataItemTreeVal._Node** Rightmost(std.DataItemCache* d)
    {
        return (std.DataItemTreeVal._Node**)(*(int*)((nint)d + 24) + 8);
    }
    unsafe internal static std.DataItemTreeVal._Node** Root(std.DataItemCache* d)
    {
        return (std.DataItemTreeVal._Node**)(*(int*)((nint)d + 24) + 4);
    }
    /// <summary>
    /// Orders data items by their first 32-bit word read as unsigned, so for example 1 sorts before
    /// 0x80000000.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool Less(std.DataItemLess* d, DataItemValue* _Left, DataItemValue* _Right)
    {
        return (uint)(*(int*)_Left) < (uint)(*(int*)_Right);
    }
    unsafe internal static void Deallocate(std.DataItemNodeAllocator* d, std.DataItemTreeVal._Node* _Ptr, uint count)
    {
        delete(_Ptr);
    }
    /// <summary>
    /// Moves the iterator forward in place and returns the same pointer so calls can be chained.
    /// </summary>
    unsafe internal static std.CookieSet.const_iterator* IncrementIterator(std.CookieSet.const_iterator* d)
    {
        AdvanceIterator(d);
        return d;
    }
    /// <summary>
    /// Iterators are equal when they share a non-null proxy and point at the same node.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool Equal(std.CookieSet.const_iterator* d, std.CookieSet.const_iterator* _Right)
    {
        int container = *(int*)d;
        if (container == 0 || container != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return *(int*)((nint)d + 4) == *(int*)((nint)_Right + 4);
    }
    /// <summary>
    /// Returns the node pointer kept in the iterator's second word without checking it.
    /// </summary>
    unsafe internal static std.CookieTreeVal._Node* IteratorNode(std.CookieSet.const_iterator* d)
    {
        return (std.CookieTreeVal._Node*)(*(int*)((nint)d + 4));
    }
    unsafe internal static sbyte* NodeIsNil(std.ViewInfoTreeVal._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 17);
    }
    unsafe internal static std.ViewInfoTreeVal._Node** NodeLeft(std.ViewInfoTreeVal._Node* _Pnode)
    {
        return &_Pnode->_Left;
    }
    unsafe internal static std.ViewInfoTreeVal._Node** NodeRight(std.ViewInfoTreeVal._Node* _Pnode)
    {
        return &_Pnode->_Right;
    }
    /// <summary>
    /// Frees every node below _Rootnode, including _Rootnode, and stops at nil nodes, so the head
    /// node survives. It recurses only into right children and walks left children in the loop,
    /// which keeps recursion depth to the number of right steps.
    /// </summary>
    unsafe internal static void EraseSubtree(std.ViewInfoMap* d, std.ViewInfoTreeVal._Node* _Rootnode)
    {
        std.ViewInfoTreeVal._Node* _Node = _Rootnode;
        if (_Rootnode->_Isnil == 0)
        {
            do
            {
                // The right subtree is cleared first, while the current node is still valid to
                // read.
                EraseSubtree(d, _Rootnode->_Right);
                // The left child is saved before the current node is deleted, since it cannot be
                // read afterwards.
                _Rootnode = _Rootnode->_Left;
                delete(_Node);
                _Node = _Rootnode;
            }
            while (_Rootnode->_Isnil == 0);
        }
    }
    unsafe internal static std.ViewInfoTreeVal._Node** Root(std.ViewInfoMap* d)
    {
        return (std.ViewInfoTreeVal._Node**)(*(int*)((nint)d + 24) + 4);
    }
    unsafe internal static std.DataItemCache.const_iterator* IncrementIterator(std.DataItemCache.const_iterator* d)
    {
        AdvanceIterator(d);
        return d;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool Equal(std.DataItemCache.const_iterator* d, std.DataItemCache.const_iterator* _Right)
    {
        int container = *(int*)d;
        if (container == 0 || container != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return *(int*)((nint)d + 4) == *(int*)((nint)_Right + 4);
    }
    unsafe internal static std.DataItemTreeVal._Node* IteratorNode(std.DataItemCache.const_iterator* d)
    {
        return (std.DataItemTreeVal._Node*)(*(int*)((nint)d + 4));
    }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool Equal(std.ViewInfoMap.const_iterator* d, std.ViewInfoMap.const_iterator* _Right)
    {
        int container = *(int*)d;
        if (container == 0 || container != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return *(int*)((nint)d + 4) == *(int*)((nint)_Right + 4);
    }
    unsafe internal static void ReleaseGuard(std.ProxyGuard7* d)
    {
        delete(*(void**)d);
    }
    unsafe internal static std.NiimTreeVal._Node** NodeLeft(std.NiimTreeVal._Node* _Pnode)
    {
        return &_Pnode->_Left;
    }
    unsafe internal static std.NiimTreeVal._Node** NodeParent(std.NiimTreeVal._Node* _Pnode)
    {
        return &_Pnode->_Parent;
    }
    unsafe internal static std.NiimTreeVal._Node** NodeRight(std.NiimTreeVal._Node* _Pnode)
    {
        return &_Pnode->_Right;
    }
    unsafe internal static void Deallocate(std.NiimNodeAllocator* d, std.NiimTreeVal._Node* _Ptr, uint count)
    {
        delete(_Ptr);
    }
    /// <summary>
    /// Removes the front element by advancing the start offset at 24 and lowering the size at 28;
    /// an empty deque is left untouched.
    /// </summary>
    unsafe internal static void PopFront(std.PointerDeque* d)
    {
        uint size = (uint)(*(int*)((nint)d + 28));
        if (size != 0)
        {
            *(int*)((nint)d + 24) = *(int*)((nint)d + 24) + 1;
            uint offset = (uint)(*(int*)((nint)d + 24));
            // The offset wraps to 0 once it reaches four times the map size at offset 20; with a
            // map size of 8, an offset that grows from 31 to 32 becomes 0.
            if ((uint)(*(int*)((nint)d + 20) << 2) <= offset)
            {
                *(int*)((nint)d + 24) = 0;
            }
            uint remaining = size - 1;
            *(int*)((nint)d + 28) = (int)remaining;
            // When the last element is removed the start offset resets to 0, so an empty deque
            // always starts from the beginning.
            if (remaining == 0)
            {
                *(int*)((nint)d + 24) = 0;
            }
        }
    }
    /// <summary>
    /// The node value and the stored recipe pointer share one address, so this is a plain
    /// reinterpretation; the DataItem overload below works the same way.
    /// </summary>
    unsafe internal static CmxuViewCache.CookieRecipe** GetValue(std.CookieNodeValue* _Val)
    {
        return (CmxuViewCache.CookieRecipe**)_Val;
    }
    unsafe internal static DataItemValue* GetValue(std.DataItemNodeValue* _Val)
    {
        return (DataItemValue*)_Val;
    }
    /// <summary>
    /// Steps the iterator back in place and returns it for chaining.
    /// </summary>
    unsafe internal static std.CookieSet.const_iterator* DecrementIterator(std.CookieSet.const_iterator* d)
    {
        RetreatIterator(d);
        return d;
    }
    unsafe internal static void Deallocate(std.ContainerProxyAllocator* d, ContainerProxy* _Ptr, uint count)
    {
        delete(_Ptr);
    }
    unsafe internal static sbyte* NodeColor(std.ViewInfoTreeVal._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 16);
    }
    unsafe internal static std.ViewInfoTreeVal._Node** NodeParent(std.ViewInfoTreeVal._Node* _Pnode)
    {
        return &_Pnode->_Parent;
    }
    unsafe internal static void Deallocate(std.ViewInfoNodeAllocator* d, std.ViewInfoTreeVal._Node* _Ptr, uint count)
    {
        delete(_Ptr);
    }
    unsafe internal static std.DataItemCache.const_iterator* DecrementIterator(std.DataItemCache.const_iterator* d)
    {
        RetreatIterator(d);
        return d;
    }
    /// <summary>
    /// Resets first, last and end pointers to null before anything else, so a zero request or a
    /// length error leaves an empty vector.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool Buy(std.HelpInfoVector* d, uint _Capacity)
    {
        *(int*)((nint)d + 12) = 0;
        *(int*)((nint)d + 16) = 0;
        *(int*)((nint)d + 20) = 0;

        // A zero capacity allocates nothing and reports false.
        if (_Capacity == 0)
        {
            return false;
        }
        // 51130563 times 84 bytes is 4294967292, the largest multiple of the element size that
        // fits in 32 bits, so a larger count throws a length error.
        if (51130563u < _Capacity)
        {
            ThrowLengthError();
        }
        // First and last both point to the new buffer, making it empty with room for _Capacity
        // elements.
        CmxuViewCache.HelpInfo* _Raw = Allocate((std.HelpInfoAllocator*)((nint)d + 8), _Capacity);
        *(CmxuViewCache.HelpInfo**)((nint)d + 12) = _Raw;
        *(CmxuViewCache.HelpInfo**)((nint)d + 16) = _Raw;
        *(int*)((nint)d + 20) = (int)((int)_Capacity * 84 + (nint)_Raw);
        return true;
    }
    /// <summary>
    /// Destroys the elements from first up to last, frees the buffer, then nulls all three
    /// pointers; an unallocated vector just gets its pointers nulled.
    /// </summary>
    unsafe internal static void Tidy(std.HelpInfoVector* d)
    {
        CmxuViewCache.HelpInfo* _First = *(CmxuViewCache.HelpInfo**)((nint)d + 12);
        if (_First != null)
        {
            DestroyRange(_First, *(CmxuViewCache.HelpInfo**)((nint)d + 16), (std.HelpInfoAllocator*)((nint)d + 8));
            delete(*(void**)((nint)d + 12));
        }
        *(int*)((nint)d + 12) = 0;
        *(int*)((nint)d + 16) = 0;
        *(int*)((nint)d + 20) = 0;
    }
    unsafe internal static sbyte* NodeIsNil(std.NiimTreeVal._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 85);
    }
    unsafe internal static std.NiimTreeVal._Node** Root(std.NiimMap* d)
    {
        return (std.NiimTreeVal._Node**)(*(int*)((nint)d + 24) + 4);
    }
    /// <summary>
    /// Returns an iterator at the first element, first checking that first does not lie past last;
    /// the proxy is copied from the vector's first word.
    /// </summary>
    unsafe internal static std.HelpInfoIterator* Begin(std.HelpInfoVector* d, std.HelpInfoIterator* h)
    {
        CmxuViewCache.HelpInfo* _First = *(CmxuViewCache.HelpInfo**)((nint)d + 12);
        *(int*)h = 0;
        if (!((uint)_First <= (uint)(*(int*)((nint)d + 16))))
        {
            _invalid_parameter_noinfo();
        }
        *(int*)h = *(int*)d;
        *(CmxuViewCache.HelpInfo**)((nint)h + 4) = _First;
        return h;
    }
    /// <summary>
    /// Returns an iterator at last, after the same first-not-past-last check that Begin makes.
    /// </summary>
    unsafe internal static std.HelpInfoIterator* End(std.HelpInfoVector* d, std.HelpInfoIterator* h)
    {
        CmxuViewCache.HelpInfo* _Mylast = *(CmxuViewCache.HelpInfo**)((nint)d + 16);
        *(int*)h = 0;
        if (!((uint)(*(int*)((nint)d + 12)) <= (uint)_Mylast))
        {
            _invalid_parameter_noinfo();
        }
        *(int*)h = *(int*)d;
        *(CmxuViewCache.HelpInfo**)((nint)h + 4) = _Mylast;
        return h;
    }
    /// <summary>
    /// Destroys the elements in [_First, _Last) without freeing the storage.
    /// </summary>
    unsafe internal static void Destroy(std.HelpInfoVector* d, CmxuViewCache.HelpInfo* _First, CmxuViewCache.HelpInfo* _Last)
    {
        DestroyRange(_First, _Last, (std.HelpInfoAllocator*)((nint)d + 8));
    }
    unsafe internal static void Deallocate(std.HelpInfoAllocator* d, CmxuViewCache.HelpInfo* _Ptr, uint count)
    {
        delete(_Ptr);
    }
    unsafe internal static sbyte* NodeColor(std.NiimTreeVal._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 84);
    }
    /// <summary>
    /// Same traversal as the ViewInfo overload, but each node's value at offset 12 is cleaned up
    /// with NIIMCleanup before the node is deleted.
    /// </summary>
    unsafe internal static void EraseSubtree(std.NiimMap* d, std.NiimTreeVal._Node* _Rootnode)
    {
        std.NiimTreeVal._Node* _Node = _Rootnode;
        if (_Rootnode->_Isnil == 0)
        {
            do
            {
                EraseSubtree(d, _Rootnode->_Right);
                _Rootnode = _Rootnode->_Left;
                std.NiimPair* _Vals = (std.NiimPair*)((nint)_Node + 12);
                // The value must be released before delete, because it is read from inside the
                // node being freed.
                NIIMCleanup((NiimGuid*)_Vals);
                delete(_Node);
                _Node = _Rootnode;
            }
            while (_Rootnode->_Isnil == 0);
        }
    }
    /// <summary>
    /// Cleans up only the node's value and frees nothing; the node memory is released separately by
    /// Deallocate.
    /// </summary>
    unsafe internal static void Destroy(std.NiimNodeAllocator* d, std.NiimTreeVal._Node* _Ptr)
    {
        std.NiimPair* _Vals = (std.NiimPair*)((nint)_Ptr + 12);
        NIIMCleanup((NiimGuid*)_Vals);
    }
    /// <summary>
    /// Same right-recursive, left-iterative erase as the ViewInfo overload; cookie values need no
    /// cleanup.
    /// </summary>
    unsafe internal static void EraseSubtree(std.CookieSet* d, std.CookieTreeVal._Node* _Rootnode)
    {
        std.CookieTreeVal._Node* _Node = _Rootnode;
        if (_Rootnode->_Isnil == 0)
        {
            do
            {
                EraseSubtree(d, _Rootnode->_Right);
                _Rootnode = _Rootnode->_Left;
                delete(_Node);
                _Node = _Rootnode;
            }
            while (_Rootnode->_Isnil == 0);
        }
    }
    /// <summary>
    /// Copies pointer elements in one block move and returns the end of the written range; the copy
    /// works even if source and destination overlap.
    /// </summary>
    unsafe internal static CmxuViewCache.ViewInfo*** CopyPointers(CmxuViewCache.ViewInfo*** _First, CmxuViewCache.ViewInfo*** _Last, CmxuViewCache.ViewInfo*** _Dest, std.ViewInfoPtrAllocator* _Al)
    {
        // Count is the byte distance divided by 4, the size of each stored pointer; first at 100
        // and last at 112 give 3 elements, 12 bytes, and a result of _Dest plus 12.
        uint _Count = (uint)(int)(((nint)_Last - (nint)_First) >> 2);
        int _Count_bytes = (int)_Count * 4;
        nint _Ans = _Count_bytes + (nint)_Dest;

        // An empty range copies nothing but still returns _Dest.
        if (_Count > 0)
        {
            memmove_s(_Dest, (uint)_Count_bytes, _First, (uint)_Count_bytes);
        }
        return (CmxuViewCache.ViewInfo***)_Ans;
    }
    unsafe internal static int EstablishLogging(DebugLogHost* d,
        uint establishLoggingFlag,
        char** subsystem,
        uint* debugFlags)
    {
        return 0;
    }
    /// <summary>
    /// Copy-constructs *_Val into _Ptr when _Ptr is non-null; a null _Ptr is skipped without error.
    /// </summary>
    unsafe internal static void Construct(std.HelpInfoAllocator* d, CmxuViewCache.HelpInfo* _Ptr, CmxuViewCache.HelpInfo* _Val)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                CopyConstruct(_Ptr, _Val);
            }
            constructed = true;
        }
        finally
        {
            // The flag stays false only when the copy throws, and then the two-argument delete
            // runs on the storage before the exception propagates.
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }
    unsafe internal static int EnumUndoActions(CmxuActionStack* d, ImxEnumActions** enumerator) => HResultNotImplemented;
    unsafe internal static int EnumRedoActions(CmxuActionStack* d, ImxEnumActions** enumerator) => HResultNotImplemented;
    /// <summary>
    /// Same proxy check and position comparison as the iterator NotEqual overloads, applied to tree
    /// insert data.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool NotEqual(std.NiimTree.InsertCommitData* d, std.NiimTree.InsertCommitData* _Right)
    {
        int container = *(int*)d;
        if (container == 0 || container != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return *(int*)((nint)d + 4) != *(int*)((nint)_Right + 4);
    }
    unsafe internal static void ReleaseGuard(std.AuxProxyGuard* d)
    {
        delete(*(void**)d);
    }
    /// <summary>
    /// Allocates a 4-byte proxy that records the guard's own address and stores the proxy in the
    /// guard's first word, so guard and proxy point at each other. A failed allocation leaves the
    /// guard holding null.
    /// </summary>
    unsafe internal static std.AuxProxyGuard* CreateAuxProxy(std.AuxProxyGuard* d, std.AuxAllocator* _Al)
    {
        void* _Myptr = @new(4u);
        std._Aux_cont* _Ptr;
        bool constructed = false;
        try
        {
            if (_Myptr != null)
            {
                *(int*)_Myptr = (int)d;
                _Ptr = (std._Aux_cont*)_Myptr;
            }
            else
            {
                _Ptr = null;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Myptr, _Myptr);
            }
        }
        *(std._Aux_cont**)d = _Ptr;
        return d;
    }
    unsafe internal static void Deallocate(std.AuxNodeAllocator* d, std.AuxTreeVal._Node* _Ptr, uint count)
    {
        delete(_Ptr);
    }
    /// <summary>
    /// Two command IDs match only when their 16-byte GUIDs are equal and the 32-bit values at
    /// offset 16, just past the GUID, are also equal.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool CommandIdEquals(CmxCmdID* d, _mxCmdID* other)
    {
        return IsEqualGUID((_GUID*)d, (_GUID*)other) != 0 && *(int*)((nint)d + 16) == *(int*)((nint)other + 16);
    }
    /// <summary>
    /// The item command sits 4 bytes into the pair; only it is destroyed here, not the pair's
    /// storage.
    /// </summary>
    unsafe internal static void Destroy(std.CommandPair* d)
    {
        DestroyItemCommand((CmxuItemCommand*)((nint)d + 4));
    }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool NotEqual(std.CommandMap.const_iterator* d, std.CommandMap.const_iterator* _Right)
    {
        int container = *(int*)d;
        if (container == 0 || container != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return *(int*)((nint)d + 4) != *(int*)((nint)_Right + 4);
    }
    unsafe internal static void ReleaseGuard(std.ProxyGuard8* d)
    {
        delete(*(void**)d);
    }
    unsafe internal static void ReleaseGuard(std.ProxyGuard9* d)
    {
        delete(*(void**)d);
    }
    /// <summary>
    /// Command nodes carry a larger value, so the color byte is at 132 and the nil flag at 133.
    /// </summary>
    unsafe internal static sbyte* NodeColor(std.CommandTreeVal._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 132);
    }
    unsafe internal static sbyte* NodeIsNil(std.CommandTreeVal._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 133);
    }
    unsafe internal static std.CommandTreeVal._Node** NodeLeft(std.CommandTreeVal._Node* _Pnode)
    {
        return &_Pnode->_Left;
    }
    unsafe internal static std.CommandTreeVal._Node** NodeParent(std.CommandTreeVal._Node* _Pnode)
    {
        return &_Pnode->_Parent;
    }
    unsafe internal static std.CommandTreeVal._Node** NodeRight(std.CommandTreeVal._Node* _Pnode)
    {
        return &_Pnode->_Right;
    }
    unsafe internal static std.CommandTreeVal._Node** Root(std.CommandMap* d)
    {
        return (std.CommandTreeVal._Node**)(*(int*)((nint)d + 24) + 4);
    }
    unsafe internal static void Deallocate(std.CommandNodeAllocator* d, std.CommandTreeVal._Node* _Ptr, uint count)
    {
        delete(_Ptr);
    }
    /// <summary>
    /// Destroys the item command inside the node's pair without freeing the node; Deallocate does
    /// that separately.
    /// </summary>
    unsafe internal static void Destroy(std.CommandNodeAllocator* d, std.CommandTreeVal._Node* _Ptr)
    {
        std.CommandPair* _Vals = (std.CommandPair*)((nint)_Ptr + 12);
        DestroyItemCommand((CmxuItemCommand*)((nint)_Vals + 4));
    }
    unsafe internal static sbyte* NodeIsNil(std.IdTreeVal._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 21);
    }
    unsafe internal static std.IdTreeVal._Node** NodeLeft(std.IdTreeVal._Node* _Pnode)
    {
        return &_Pnode->_Left;
    }
    unsafe internal static std.IdTreeVal._Node** NodeParent(std.IdTreeVal._Node* _Pnode)
    {
        return &_Pnode->_Parent;
    }
    unsafe internal static std.IdTreeVal._Node** NodeRight(std.IdTreeVal._Node* _Pnode)
    {
        return &_Pnode->_Right;
    }
    unsafe internal static std.IdTreeVal._Node** Root(std.IdSet* d)
    {
        return (std.IdTreeVal._Node**)(*(int*)((nint)d + 24) + 4);
    }
    unsafe internal static void Deallocate(std.IdNodeAllocator* d, std.IdTreeVal._Node* _Ptr, uint count)
    {
        delete(_Ptr);
    }
    unsafe internal static sbyte* NodeColor(std.IdTreeVal._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 20);
    }
    unsafe internal static void EraseSubtree(std.IdSet* d, std.IdTreeVal._Node* _Rootnode)
    {
        std.IdTreeVal._Node* _Node = _Rootnode;
        if (_Rootnode->_Isnil == 0)
        {
            do
            {
                EraseSubtree(d, _Rootnode->_Right);
                _Rootnode = _Rootnode->_Left;
                delete(_Node);
                _Node = _Rootnode;
            }
            while (_Rootnode->_Isnil == 0);
        }
    }
    /// <summary>
    /// Erases command nodes with the same traversal as the other trees, destroying each pair's item
    /// command before deleting its node.
    /// </summary>
    unsafe internal static void EraseSubtree(std.CommandMap* d, std.CommandTreeVal._Node* _Rootnode)
    {
        std.CommandTreeVal._Node* _Node = _Rootnode;
        if (_Rootnode->_Isnil == 0)
        {
            do
            {
                EraseSubtree(d, _Rootnode->_Right);
                _Rootnode = _Rootnode->_Left;
                std.CommandPair* _Vals = (std.CommandPair*)((nint)_Node + 12);
                // The pair at offset 12 holds its item command 4 bytes further in, which matches
                // Destroy for command pairs.
                DestroyItemCommand((CmxuItemCommand*)((nint)_Vals + 4));
                delete(_Node);
                _Node = _Rootnode;
            }
            while (_Rootnode->_Isnil == 0);
        }
    }
    /// <summary>
    /// Same release as ManagedHandleFree: converts the stored value back to a GCHandle, frees it
    /// and zeroes the slot.
    /// </summary>
    [DebuggerStepThrough]
    unsafe internal static void ManagedHandleSlotFree(ManagedHandleSlot* d)
    {
        IntPtr ptr = new IntPtr(*(int*)d);
        GCHandle handle = (GCHandle)ptr;
        handle.Free();
        *(int*)d = 0;
    }
    /// <summary>
    /// Indexes a vector of 28-byte elements with a bounds check against its current size.
    /// </summary>
    unsafe internal static std.ElementType* ElementAt(std.WStringVector* d, uint _Pos)
    {
        // Size is (last minus first) divided by 28; with first at 1000 and last at 1084 the size
        // is 3, so positions 0 to 2 pass and 3 is reported.
        if (_Pos >= (uint)((*(int*)((nint)d + 16) - *(int*)((nint)d + 12)) / 28))
        {
            _invalid_parameter_noinfo();
        }
        // The element address is first plus position times 28; position 2 in the example gives
        // 1056.
        return (std.ElementType*)((int)(_Pos * 28u) + *(int*)((nint)d + 12));
    }
    unsafe internal static void ReleaseGuard(std.ProxyGuard10* d)
    {
        delete(*(void**)d);
    }
    unsafe internal static void ReleaseGuard(std.ProxyGuard11* d)
    {
        delete(*(void**)d);
    }
    /// <summary>
    /// Destroys each 28-byte string element from first up to last, frees the buffer, then nulls the
    /// three pointers; an unallocated vector only gets its pointers nulled.
    /// </summary>
    unsafe internal static void Tidy(std.WStringVector* d)
    {
        std.ElementType* _First = (std.ElementType*)*(int*)((nint)d + 12);
        if (_First != null)
        {
            std.ElementType* _Last = (std.ElementType*)*(int*)((nint)d + 16);
            std.ElementType* destroy = _First;
            if (destroy != _Last)
            {
                // The walk steps exactly 28 bytes at a time and must land on last, so last has to
                // sit a whole number of elements past first.
                do
                {
                    DestroyStdWString(destroy);
                    destroy = (std.ElementType*)((nint)destroy + 28);
                } while (destroy != _Last);
            }
            delete((void*)*(int*)((nint)d + 12));
        }
        *(int*)((nint)d + 12) = 0;
        *(int*)((nint)d + 16) = 0;
        *(int*)((nint)d + 20) = 0;
    }
    /// <summary>
    /// Destroys the strings in [_First, _Last) in 28-byte steps but keeps the buffer; an empty
    /// range does nothing.
    /// </summary>
    unsafe internal static void Destroy(std.WStringVector* d, std.ElementType* _First, std.ElementType* _Last)
    {
        if (_First != _Last)
        {
            do
            {
                DestroyStdWString(_First);
                _First = (std.ElementType*)((nint)_First + 28);
            }
            while (_First != _Last);
        }
    }
}
