/*
 * Helpers that work on native objects by fixed byte offsets: query and notification entry points
 * that only return a status, a reference-counted BSTR wrapper, the node accessors and recursive
 * teardown of several balanced trees, and routines that clone queued notification dispatch
 * objects. Most methods take the object as a raw self pointer and read or write 32-bit words at
 * offsets. Those offsets must stay in step with each other, for example between the clone routines
 * and the invoke routines for the same dispatch type. Allocation goes through @new and delete, and
 * every clone or construct step frees its block if the constructor throws.
 */
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Frees the element block with delete; the count argument is not used, so any number of
    /// elements is freed as one block.
    /// </summary>
    internal static unsafe void FreeElement(std.ElementAllocator* self, std.ElementType* _Ptr, uint count)
    {
        delete(_Ptr);
    }

    internal static unsafe void FreeCommandId(std.CommandIdAllocator* self, _mxCmdID* _Ptr, uint count)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Copies the range [_First, _Last) backward so that it ends at _Dest, one 28-byte element at a
    /// time, using StdWStringAssign for each element. It returns the start of the destination
    /// range.
    /// </summary>
    internal static unsafe std.ElementType* CopyBackward(std.ElementType* _First, std.ElementType* _Last, std.ElementType* _Dest)
    {
        std.ElementType* result;
        std.ElementType* source;
        std.ElementType* offset;
        std.ElementType* target;

        // The start of the destination is _Dest minus the byte length of the range, rounded down
        // to whole 28-byte elements. Example: _First = 100, _Last = 156 and _Dest = 300 give (156
        // - 100) / 28 = 2 elements, so the result is 300 - 56 = 244.
        result = (std.ElementType*)((int)_Dest - ((int)_Last - (int)_First) / 28 * 28);
        source = _Last;
        // An empty range skips the loop, so nothing is assigned and the result equals _Dest.
        if (_First != _Last)
        {
            // The fixed distance between source and destination. Adding it to each source pointer
            // gives the matching target. Walking from the end keeps overlapping ranges correct
            // when the destination lies above the source.
            offset = (std.ElementType*)((int)_Dest - (int)_Last);
            do
            {
                source = (std.ElementType*)((int)source - 28);
                target = (std.ElementType*)((int)offset + (int)source);
                // Copies the earlier elements last, so an overlapping source is not overwritten
                // before it has been read.
                StdWStringAssign(target, source);
            }
            while (source != _First);
        }
        return result;
    }

    /// <summary>
    /// Answers every query with 0 and leaves text and size unwritten, so callers must not rely on
    /// the out values.
    /// </summary>
    internal static unsafe int NoOpQuery(PrimaryWrapper* self, uint value, char** text, uint* size)
    {
        return 0;
    }

    /// <summary>
    /// The wrapper sits 8 bytes into the containing item toolbar object, so self is moved back by 8
    /// before the query is forwarded.
    /// </summary>
    internal static unsafe int QueryToolBarInterface(ToolBarWrapper* self, _GUID* iid, void** ppvObject)
    {
        return ItemToolBarQueryInterface((CmxuItemToolBar*)((int)self - 8), iid, ppvObject);
    }

    internal static unsafe int NoOpQueryToolBar(ToolBarWrapper* self, uint value, char** text, uint* size)
    {
        return 0;
    }

    internal static unsafe int NoOpQuerySecondary(SecondaryWrapper* self, uint value, char** text, uint* size)
    {
        return 0;
    }

    /// <summary>
    /// Copy-constructs an element in place. A null _Ptr counts as done and nothing is assigned.
    /// </summary>
    internal static unsafe void ConstructElementAt(std.ElementAllocator* self, std.ElementType* _Ptr, std.ElementType* _Val)
    {
        std.ElementType* target;
        std.ElementType* place;

        target = _Ptr;
        place = _Ptr;
        bool constructed = false;
        // The constructed flag is set only after the assignment returns. If AssignStdWString
        // throws, the finally block runs the paired delete on the target storage.
        try
        {
            if (_Ptr == null)
            {
                constructed = true;
            }
            else
            {
                AssignStdWString(_Ptr, _Val);
                constructed = true;
            }
        }
        finally
        {
            if (!constructed)
            {
                delete(target, place);
            }
        }
    }

    /// <summary>
    /// Builds the BSTR wrapper's 12-byte shared data block. Word 0 holds the BSTR converted from
    /// the narrow string s, word 1 holds 0, and word 2 is the reference count, starting at 1.
    /// ReleaseBstrData uses the same layout.
    /// </summary>
    internal static unsafe _bstr_t* CreateBstrFromString(_bstr_t* self, sbyte* s)
    {
        _bstr_t.Data_t* data;
        int result;
        _bstr_t.Data_t* created;

        data = (_bstr_t.Data_t*)@new(12u);
        bool done = false;
        // The done flag marks a normal finish. If ConvertStringToBSTR throws, the finally block
        // deletes the half-built block and the exception propagates.
        try
        {
            if (data != null)
            {
                *((int*)data + 1) = 0;
                *((int*)data + 2) = 1;
                *(int*)data = ConvertStringToBSTR(s);
                created = data;
                done = true;
                result = (int)created;
            }
            else
            {
                result = 0;
                done = true;
            }
        }
        finally
        {
            if (!done)
            {
                delete(data);
            }
        }
        *(int*)self = result;
        // A failed allocation leaves result at 0. The zero pointer is stored in self first, and
        // then the fixed error code is raised through _com_issue_error.
        if (result == default(int))
        {
            _com_issue_error(-2147024882);
        }
        return self;
    }

    /// <summary>
    /// Drops this wrapper's reference to its data block and clears the pointer. A wrapper that
    /// already holds 0 is left as it is, so calling this twice is harmless.
    /// </summary>
    internal static unsafe void FreeBstr(_bstr_t* self)
    {
        _bstr_t* bstr;

        bstr = self;
        int data = *(int*)self;
        if (data != 0)
        {
            ReleaseBstrData((_bstr_t.Data_t*)data);
            *(int*)bstr = 0;
        }
    }

    /// <summary>
    /// Decrements the reference count at byte 8 atomically and returns the new count. When it
    /// reaches 0, the block frees its BSTR (word 0) and its buffer (word 1), each only if nonzero,
    /// and then deletes itself.
    /// </summary>
    internal static unsafe uint ReleaseBstrData(_bstr_t.Data_t* self)
    {
        _bstr_t.Data_t* data;
        uint refCount;
        uint text;
        int buffer;

        data = self;
        refCount = (uint)InterlockedDecrement((int*)((int)self + 8));
        if (refCount == 0 && data != null)
        {
            text = *(uint*)self;
            if (*(uint*)self != 0)
            {
                SysFreeString(text);
            }
            buffer = *((int*)data + 1);
            if (buffer != 0)
            {
                ReleaseBuffer((void*)buffer);
            }
            delete(data);
        }
        return refCount;
    }

    /// <summary>
    /// Inverts AreEqual: XOR with true turns equal into false and different into true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AreDifferent(CNIIM* self, NiimGuid* other)
    {
        return AreEqual(self, other) ^ true;
    }

    /// <summary>
    /// The observer callbacks below only return HResultNotImplemented or HResultFailed; none of
    /// them reads its arguments or writes an out parameter.
    /// </summary>
    internal static unsafe int HandleWizardCommand(CmxuMaxObserver* self, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0032 wizard, char* systemContext, char* miscParams)
    {
        return HResultNotImplemented;
    }

    internal static unsafe int HandleQueuedJob(CmxuMaxObserver* self, ImxQueueableJob* job)
    {
        return HResultNotImplemented;
    }

    internal static unsafe int HandleObjectChanged(CmxuMaxObserver* self, NiimGuid* objectID, int activeViewsOnly, int asynchronous, uint msg, uint param1, uint param2)
    {
        return HResultNotImplemented;
    }

    /// <summary>
    /// One of the module's per-process initializers, run by InitializeDefaultDomain. It adds OnExit
    /// to the managed process exit list through _atexit_m. OnExit has an empty body, so the exit
    /// list calls it and nothing happens.
    /// </summary>
    internal static unsafe void RegisterExitHandler()
    {
        _atexit_m(&OnExit);
    }

    internal static void OnExit()
    {
    }

    internal static unsafe int GetItemText(CmxuMaxObserver* self, _GUID id, uint index, char* text)
    {
        return HResultNotImplemented;
    }

    internal static unsafe int GetStatusBarSite(CmxuMaxObserver* self, _GUID id, ImxStatusbarSite** statusBar)
    {
        return HResultNotImplemented;
    }

    internal static unsafe int RemoveObjects(CmxuMaxObserver* self, _GUID* objectIDs, uint numIDs)
    {
        return HResultFailed;
    }

    internal static unsafe int EnumerateObjects(CmxuMaxObserver* self, IEnumNIIM* enumerator)
    {
        return HResultFailed;
    }

    internal static unsafe int GetToolbarWindow(CmxuMaxObserver* self, ImxToolbar* toolbar, HWND__** wnd)
    {
        return HResultFailed;
    }

    /// <summary>
    /// Compares two const iterators. Both must belong to the same container, which is the first
    /// word of each. If self has no container or the containers differ, the CRT invalid-parameter
    /// handler is called. Otherwise the result compares the node pointers in the second word.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSameIterator(std.ListStorage.const_iterator* self, std.ListStorage.const_iterator* _Right)
    {
        std.ListStorage.const_iterator* valid;
        std.TreeNode._Node* container;

        container = *(std.TreeNode._Node**)self;
        // The 0-or-1 pointer stands in for "self has a container". It only feeds the check below.
        if ((int)container == 0)
        {
            valid = (std.ListStorage.const_iterator*)0;
        }
        else
        {
            valid = (std.ListStorage.const_iterator*)1;
        }
        if (valid == null || (int)container != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return *((int*)self + 1) == *((int*)_Right + 1);
    }

    /// <summary>
    /// Same container check as IsSameIterator, for list iterators. The node comparison is inverted,
    /// so the method returns true when the positions differ.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotSameIterator(std.ListContainer.ListIterator* self, std.ListContainer.ListIterator* _Right)
    {
        std.ListContainer.ListIterator* valid;
        std.DispatchTreeNode._Node* container;

        container = *(std.DispatchTreeNode._Node**)self;
        if ((int)container == 0)
        {
            valid = (std.ListContainer.ListIterator*)0;
        }
        else
        {
            valid = (std.ListContainer.ListIterator*)1;
        }
        if (valid == null || (int)container != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return (*((int*)self + 1) == *((int*)_Right + 1)) ^ true;
    }

    /// <summary>
    /// Deletes the block whose pointer is stored in the first word of the storage object. The
    /// pointer itself is not cleared.
    /// </summary>
    internal static unsafe void ReleaseMapStorage(std.MapStorage* self)
    {
        delete(*(void**)self);
    }

    internal static unsafe void ReleaseListStorage(std.ListStorageHandle* self)
    {
        delete(*(void**)self);
    }

    /// <summary>
    /// Orders the two pointed-to values as unsigned integers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsLessThanPointer(std.PointerComparer* self, uint* _Left, uint* _Right)
    {
        return *_Left < *_Right;
    }

    /// <summary>
    /// Allocates a 4-byte proxy that points back at self and stores the proxy's address in self's
    /// first word. If allocation returns null, self's first word becomes 0 and no error is raised.
    /// </summary>
    internal static unsafe std.MapStorage* CreateAuxContainer(std.MapStorage* self, std.CopyBlock* _Al)
    {
        int block;
        std.MapStorage* container;
        std.MapStorage* created;

        block = (int)@new(4u);
        bool done = false;
        try
        {
            if (block != 0)
            {
                *(int*)block = (int)self;
                created = (std.MapStorage*)block;
                done = true;
                container = created;
            }
            else
            {
                container = (std.MapStorage*)0;
                done = true;
            }
        }
        finally
        {
            // Reached only if something between allocation and done = true throws. In that case
            // the block is released with the two-argument delete.
            if (!done)
            {
                delete((void*)block, (void*)block);
            }
        }
        *(std.MapStorage**)self = container;
        return self;
    }

    internal static unsafe void FreeTreeNode(std.TreeAllocator* self, std.TreeNodeSlot._Node* _Ptr, uint count)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// The tree node layout used by these accessors: left link at byte 0, parent at 4, right at 8,
    /// a color byte at 24 and an is-nil (sentinel) byte at 25.
    /// </summary>
    internal static unsafe sbyte* GetNodeColor(std.TreeNode._Node* _Pnode)
    {
        return (sbyte*)((int)_Pnode + 24);
    }

    internal static unsafe sbyte* GetNodeIsNil(std.TreeNode._Node* _Pnode)
    {
        return (sbyte*)((int)_Pnode + 25);
    }

    internal static unsafe std.TreeNode._Node** GetNodeLeftLink(std.TreeNode._Node* _Pnode)
    {
        return (std.TreeNode._Node**)_Pnode;
    }

    internal static unsafe std.TreeNode._Node** GetNodeParentLink(std.TreeNode._Node* _Pnode)
    {
        return (std.TreeNode._Node**)((int)_Pnode + 4);
    }

    internal static unsafe std.TreeNode._Node** GetNodeRightLink(std.TreeNode._Node* _Pnode)
    {
        return (std.TreeNode._Node**)((int)_Pnode + 8);
    }

    /// <summary>
    /// The container keeps its head node pointer in word 6 (byte 24). This returns the address of
    /// that head node's parent field at offset 4, the same field GetNodeParentLink returns for any
    /// node.
    /// </summary>
    internal static unsafe std.TreeNode._Node** GetHeadLink(std.ListStorage* self)
    {
        return (std.TreeNode._Node**)(*((int*)self + 6) + 4);
    }

    internal static unsafe void FreeMapNode(std.MapNodeAllocator* self, std.TreeNode._Node* _Ptr, uint count)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Deletes a subtree without rebalancing. For each node on the left spine it first recurses
    /// into the right subtree, then steps left, then deletes the node just left behind. It stops at
    /// a node whose is-nil byte is set, so the sentinel is never deleted.
    /// </summary>
    internal static unsafe void DestroyTree(std.ListStorage* self, std.TreeNode._Node* _Rootnode)
    {
        std.TreeNode._Node* next;
        std.TreeNode._Node* current;

        next = _Rootnode;
        current = _Rootnode;
        sbyte* isNil = GetNodeIsNil(_Rootnode);
        // A nil root means an empty subtree, and nothing is freed.
        if (*isNil == 0)
        {
            do
            {
                DestroyTree(self, *GetNodeRightLink(next));
                next = *GetNodeLeftLink(next);
                delete(current);
                current = next;
            }
            while (*GetNodeIsNil(next) == 0);
        }
    }

    /// <summary>
    /// Passes a forward_iterator_tag so the call takes the forward-iterator path of
    /// InsertRangeForward; the tag carries no data.
    /// </summary>
    internal static unsafe void InsertRange(std.ListContainer* self, std.ListContainer.ListIterator _Where, std.ListContainer.ListIterator _First, std.ListContainer.ListIterator _Last)
    {
        std.forward_iterator_tag tag = default(std.forward_iterator_tag);
        InsertRangeForward(self, _Where, _First, _Last, tag);
    }

    /// <summary>
    /// Unlike QueryToolBarInterface, this wrapper is passed on without a pointer adjustment, so it
    /// must sit at offset 0 of its observer.
    /// </summary>
    internal static unsafe int QueryObserverInterface(ObserverWrapper* self, _GUID* iid, void** ppvObject)
    {
        return ObserverQueryInterface((CmxuMaxObserver*)self, iid, ppvObject);
    }

    internal static unsafe int NoOpQueryObserver(ObserverWrapper* self, uint value, char** text, uint* size)
    {
        return 0;
    }

    internal static unsafe int QueryAppInterface(AppWrapper* self, _GUID* iid, void** ppvObject)
    {
        return AppQueryInterface((CmxApp*)self, iid, ppvObject);
    }

    internal static unsafe int NoOpQueryApp(AppWrapper* self, uint value, char** text, uint* size)
    {
        return 0;
    }

    internal static unsafe int NoOpQueryGeneric(GenericWrapper* self, uint value, char** text, uint* size)
    {
        return 0;
    }

    /// <summary>
    /// Stops the application through the CmxApp part of self.
    /// </summary>
    internal static unsafe void ShutdownApp(CmxMaxApp* self)
    {
        MxApplicationStop((CmxApp*)self);
    }

    /// <summary>
    /// Ignores self and returns the message map for this class.
    /// </summary>
    internal static unsafe AFX_MSGMAP* GetMessageMap(CmxuDispatchWnd* self)
    {
        return GetThisMessageMap();
    }

    /// <summary>
    /// Word 31 (byte 124) of the dispatch window is its reference count. It is changed atomically
    /// here and in ReleaseDispatchWnd.
    /// </summary>
    internal static unsafe void AddRefDispatchWnd(CmxuDispatchWnd* self)
    {
        InterlockedIncrement((int*)((int)self + 124));
    }

    internal static unsafe void ReleaseDispatchWnd(CmxuDispatchWnd* self)
    {
        // When the count reaches 0, ReleaseDispatchMessage is sent with SendMessageW to the window
        // handle in word 8. SendMessageW waits until the window has handled the message before
        // returning.
        if (InterlockedDecrement((int*)((int)self + 124)) == 0)
        {
            SendMessageW((HWND__*)*((int*)self + 8), ReleaseDispatchMessage, 0u, 0);
        }
    }

    internal static unsafe void NoOpDispatchWnd(CmxuDispatchWnd* self)
    {}

    /// <summary>
    /// Cleans up the NiimGuid at the start of the selected-info record.
    /// </summary>
    internal static unsafe void CleanupSelectedInfo(CmxuNotifyTarget.NotifySelectedInfo* self)
    {
        NIIMCleanup((NiimGuid*)self);
    }

    /// <summary>
    /// Each notification handler from here through NotifyViewHelpRequested has an empty body. Every
    /// event delivered to a CmxuNotifyTarget through them is dropped.
    /// </summary>
    internal static unsafe void OnTargetInit(CmxuNotifyTarget* self)
    {}

    internal static unsafe void OnTargetShutdown(CmxuNotifyTarget* self)
    {}

    internal static unsafe void NotifyItemChanged(CmxuNotifyTarget* self, NiimGuid* id)
    {}

    internal static unsafe void NotifyItemUI(CmxuNotifyTarget* self, ImxItemUI* item)
    {}

    internal static unsafe void NotifyItemAdded(CmxuNotifyTarget* self, NiimGuid* id)
    {}

    internal static unsafe void NotifyItemRemoved(CmxuNotifyTarget* self, NiimGuid* id)
    {}

    internal static unsafe void NotifyItemAttributesChanged(CmxuNotifyTarget* self, NiimGuid* id, uint attrCount, uint* attributes)
    {}

    internal static unsafe void NotifyItemAttributesRemoving(CmxuNotifyTarget* self, NiimGuid* id, uint numAttributes, uint* attributeIDs)
    {}

    internal static unsafe void NotifySelectionDelayed(CmxuNotifyTarget* self, NiimGuid* currentItem, HWND__* context, [MarshalAs(UnmanagedType.U1)] bool immediateDelay)
    {}

    internal static unsafe void NotifyItemSelected(CmxuNotifyTarget* self, NiimGuid* currentItem, HWND__* context)
    {}

    internal static unsafe void NotifySelectionChanged(CmxuNotifyTarget* self, HWND__* context, SelectedItemList* prevSelectedItem, SelectedItemSet* prevSelected, SelectedItemList* newlySelectedItem, SelectedItemSet* newlySelected)
    {}

    internal static unsafe void NotifyItemActivated(CmxuNotifyTarget* self, NiimGuid* item, HWND__* context)
    {}

    internal static unsafe void NotifyWindowActivated(CmxuNotifyTarget* self, HWND__* context)
    {}

    internal static unsafe void NotifyItemAction(CmxuNotifyTarget* self, NiimGuid* id, uint action, _GUID* extraData, uint data)
    {}

    internal static unsafe void NotifyItemFocusChanged(CmxuNotifyTarget* self, NiimGuid* id, HWND__* context, HWND__* sibling, uint msg, uint param1, uint param2)
    {}

    internal static unsafe void NotifyHelpRequested(CmxuNotifyTarget* self, NiimGuid* id, HWND__* context, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016 type, std.ElementType* helpPath, uint helpContextID)
    {}

    internal static unsafe void NotifyViewHelpRequested(CmxuNotifyTarget* self, NiimGuid* id, _mxViewID viewID, HWND__* context, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016 type, std.ElementType* helpPath, uint helpContextID)
    {}

    /// <summary>
    /// Clones a queued add-item dispatch into a new 64-byte block, copying the item id found at
    /// byte 12 of self. A null allocation returns null without an error. If the constructor throws,
    /// the finally block deletes the block.
    /// </summary>
    internal static unsafe CmxuNotifyTarget.BaseDispatch* CreateAddItemDispatch(CmxuNotifyTarget.NotifyAddItemDispatch* self)
    {
        CmxuNotifyTarget.NotifyAddItemDispatch* block;
        CmxuNotifyTarget.NotifyAddItemDispatch* clone;
        CmxuNotifyTarget.NotifyAddItemDispatch* constructed;

        block = (CmxuNotifyTarget.NotifyAddItemDispatch*)@new(64u);
        bool done = false;
        try
        {
            if (block != null)
            {
                constructed = ConstructAddItemDispatch(block, (NiimGuid*)((int)self + 12));
                done = true;
                clone = constructed;
            }
            else
            {
                clone = (CmxuNotifyTarget.NotifyAddItemDispatch*)0;
                done = true;
            }
        }
        finally
        {
            if (!done)
            {
                delete(block);
            }
        }
        return (CmxuNotifyTarget.BaseDispatch*)clone;
    }

    /// <summary>
    /// Same clone pattern as CreateAddItemDispatch for the remove-item dispatch: a 64-byte block
    /// built from the id at byte 12.
    /// </summary>
    internal static unsafe CmxuNotifyTarget.BaseDispatch* CreateRemoveItemDispatch(CmxuNotifyTarget.NotifyRemoveItemDispatch* self)
    {
        CmxuNotifyTarget.NotifyRemoveItemDispatch* block;
        CmxuNotifyTarget.NotifyRemoveItemDispatch* clone;
        CmxuNotifyTarget.NotifyRemoveItemDispatch* constructed;

        block = (CmxuNotifyTarget.NotifyRemoveItemDispatch*)@new(64u);
        bool done = false;
        try
        {
            if (block != null)
            {
                constructed = ConstructRemoveItemDispatch(block, (NiimGuid*)((int)self + 12));
                done = true;
                clone = constructed;
            }
            else
            {
                clone = (CmxuNotifyTarget.NotifyRemoveItemDispatch*)0;
                done = true;
            }
        }
        finally
        {
            if (!done)
            {
                delete(block);
            }
        }
        return (CmxuNotifyTarget.BaseDispatch*)clone;
    }

    /// <summary>
    /// Same clone pattern for the removing-item dispatch: a 64-byte block built from the id at byte
    /// 12.
    /// </summary>
    internal static unsafe CmxuNotifyTarget.BaseDispatch* CreateRemovingItemDispatch(CmxuNotifyTarget.NotifyRemovingItemDispatch* self)
    {
        CmxuNotifyTarget.NotifyRemovingItemDispatch* block;
        CmxuNotifyTarget.NotifyRemovingItemDispatch* clone;
        CmxuNotifyTarget.NotifyRemovingItemDispatch* constructed;

        block = (CmxuNotifyTarget.NotifyRemovingItemDispatch*)@new(64u);
        bool done = false;
        try
        {
            if (block != null)
            {
                constructed = ConstructRemovingItemDispatch(block, (NiimGuid*)((int)self + 12));
                done = true;
                clone = constructed;
            }
            else
            {
                clone = (CmxuNotifyTarget.NotifyRemovingItemDispatch*)0;
                done = true;
            }
        }
        finally
        {
            if (!done)
            {
                delete(block);
            }
        }
        return (CmxuNotifyTarget.BaseDispatch*)clone;
    }

    /// <summary>
    /// Clones into a 72-byte block, passing the id at byte 12, word 16 as the attribute count and
    /// word 17 as the second value.
    /// </summary>
    internal static unsafe CmxuNotifyTarget.BaseDispatch* CreateItemAttributeChangeDispatch(CmxuNotifyTarget.NotifyItemAttributeChangeDispatch* self)
    {
        CmxuNotifyTarget.NotifyItemAttributeChangeDispatch* block;
        CmxuNotifyTarget.NotifyItemAttributeChangeDispatch* clone;
        CmxuNotifyTarget.NotifyItemAttributeChangeDispatch* constructed;

        block = (CmxuNotifyTarget.NotifyItemAttributeChangeDispatch*)@new(72u);
        bool done = false;
        try
        {
            if (block != null)
            {
                constructed = ConstructItemAttributeChangeDispatch(block, (NiimGuid*)((int)self + 12), (uint)(*((int*)self + 16)), *((int*)self + 17));
                done = true;
                clone = constructed;
            }
            else
            {
                clone = (CmxuNotifyTarget.NotifyItemAttributeChangeDispatch*)0;
                done = true;
            }
        }
        finally
        {
            if (!done)
            {
                delete(block);
            }
        }
        return (CmxuNotifyTarget.BaseDispatch*)clone;
    }

    /// <summary>
    /// Replays a selection on the owning target. The target is read from word 1, the item id from
    /// byte 12, the window from word 16 and the delay flag from byte 68. CreateItemSelectedDispatch
    /// copies exactly these offsets.
    /// </summary>
    internal static unsafe void InvokeItemSelectedDispatch(CmxuNotifyTarget.NotifyItemSelectedDispatch* self)
    {
        DispatchItemSelected((CmxuNotifyTarget*)*((int*)self + 1), (NiimGuid*)((int)self + 12), (HWND__*)*((int*)self + 16), *((sbyte*)self + 68) != 0);
    }

    internal static unsafe CmxuNotifyTarget.BaseDispatch* CreateItemSelectedDispatch(CmxuNotifyTarget.NotifyItemSelectedDispatch* self)
    {
        CmxuNotifyTarget.NotifyItemSelectedDispatch* block;
        CmxuNotifyTarget.NotifyItemSelectedDispatch* clone;
        CmxuNotifyTarget.NotifyItemSelectedDispatch* constructed;

        block = (CmxuNotifyTarget.NotifyItemSelectedDispatch*)@new(72u);
        bool done = false;
        try
        {
            if (block != null)
            {
                // The flag byte at 68 is turned into a bool (any nonzero value counts as true)
                // before it reaches the constructor.
                constructed = ConstructItemSelectedDispatch(block, (NiimGuid*)((int)self + 12), *((int*)self + 16), *((sbyte*)self + 68) != 0);
                done = true;
                clone = constructed;
            }
            else
            {
                clone = (CmxuNotifyTarget.NotifyItemSelectedDispatch*)0;
                done = true;
            }
        }
        finally
        {
            if (!done)
            {
                delete(block);
            }
        }
        return (CmxuNotifyTarget.BaseDispatch*)clone;
    }

    /// <summary>
    /// Runs the dispatch only when the target window (word 8) and the window stored in the dispatch
    /// (word 16) belong to the same thread, as reported by GetWindowThreadProcessId. Otherwise the
    /// dispatch is silently skipped.
    /// </summary>
    internal static unsafe void InvokeDelayedSelectedDispatch(CmxuNotifyTarget.NotifyDelayedSelectedDispatch* self, CmxuDispatchWnd* targetWnd)
    {
        if (GetWindowThreadProcessId((HWND__*)*((int*)targetWnd + 8), null) == GetWindowThreadProcessId((HWND__*)*((int*)self + 16), null))
        {
            InvokeDispatch((CmxuNotifyTarget.BaseDispatch*)self, targetWnd);
        }
    }

    internal static unsafe CmxuNotifyTarget.BaseDispatch* CreateDelayedSelectedDispatch(CmxuNotifyTarget.NotifyDelayedSelectedDispatch* self)
    {
        CmxuNotifyTarget.NotifyDelayedSelectedDispatch* block;
        CmxuNotifyTarget.NotifyDelayedSelectedDispatch* clone;
        CmxuNotifyTarget.NotifyDelayedSelectedDispatch* constructed;

        // A 68-byte block built from the id at byte 12 and the window word at 16.
        block = (CmxuNotifyTarget.NotifyDelayedSelectedDispatch*)@new(68u);
        bool done = false;
        try
        {
            if (block != null)
            {
                constructed = ConstructDelayedSelectedDispatch(block, (NiimGuid*)((int)self + 12), *((int*)self + 16));
                done = true;
                clone = constructed;
            }
            else
            {
                clone = (CmxuNotifyTarget.NotifyDelayedSelectedDispatch*)0;
                done = true;
            }
        }
        finally
        {
            if (!done)
            {
                delete(block);
            }
        }
        return (CmxuNotifyTarget.BaseDispatch*)clone;
    }

    internal static unsafe CmxuNotifyTarget.BaseDispatch* CreateUpdateUIDispatch(CmxuNotifyTarget.NotifyUpdateUIDispatch* self)
    {
        CmxuNotifyTarget.NotifyUpdateUIDispatch* block;
        CmxuNotifyTarget.NotifyUpdateUIDispatch* clone;
        CmxuNotifyTarget.NotifyUpdateUIDispatch* constructed;

        block = (CmxuNotifyTarget.NotifyUpdateUIDispatch*)@new(76u);
        bool done = false;
        try
        {
            if (block != null)
            {
                // The constructor takes word 16, then word 18, then word 17, in that order.
                // Changing the layout means keeping this argument order in step with
                // ConstructUpdateUIDispatch.
                constructed = ConstructUpdateUIDispatch(block, (NiimGuid*)((int)self + 12), (uint)(*((int*)self + 16)), *((int*)self + 18), (uint)(*((int*)self + 17)));
                done = true;
                clone = constructed;
            }
            else
            {
                clone = (CmxuNotifyTarget.NotifyUpdateUIDispatch*)0;
                done = true;
            }
        }
        finally
        {
            if (!done)
            {
                delete(block);
            }
        }
        return (CmxuNotifyTarget.BaseDispatch*)clone;
    }

    internal static unsafe CmxuNotifyTarget.BaseDispatch* CreateUpdateItemViewsDispatch(CmxuNotifyTarget.NotifyUpdateItemViewsDispatch* self)
    {
        CmxuNotifyTarget.NotifyUpdateItemViewsDispatch* block;
        CmxuNotifyTarget.NotifyUpdateItemViewsDispatch* clone;
        CmxuNotifyTarget.NotifyUpdateItemViewsDispatch* constructed;

        block = (CmxuNotifyTarget.NotifyUpdateItemViewsDispatch*)@new(84u);
        bool done = false;
        try
        {
            if (block != null)
            {
                // An 84-byte clone passing the id at byte 12 and words 16 to 20 in order.
                constructed = ConstructUpdateItemViewsDispatch(block, (NiimGuid*)((int)self + 12), *((int*)self + 16), *((int*)self + 17), (uint)(*((int*)self + 18)), (uint)(*((int*)self + 19)), (uint)(*((int*)self + 20)));
                done = true;
                clone = constructed;
            }
            else
            {
                clone = (CmxuNotifyTarget.NotifyUpdateItemViewsDispatch*)0;
                done = true;
            }
        }
        finally
        {
            if (!done)
            {
                delete(block);
            }
        }
        return (CmxuNotifyTarget.BaseDispatch*)clone;
    }

    internal static unsafe CmxuNotifyTarget.BaseDispatch* CreateSetActiveHelpDispatch(CmxuNotifyTarget.NotifySetActiveHelpDispatch* self)
    {
        CmxuNotifyTarget.NotifySetActiveHelpDispatch* block;
        CmxuNotifyTarget.NotifySetActiveHelpDispatch* clone;
        CmxuNotifyTarget.NotifySetActiveHelpDispatch* constructed;

        block = (CmxuNotifyTarget.NotifySetActiveHelpDispatch*)@new(104u);
        bool done = false;
        try
        {
            if (block != null)
            {
                // A 104-byte clone. The help path string at byte 72 is passed by address, so the
                // constructor copies it; the help context ID is word 25 (byte 100).
                constructed = ConstructSetActiveHelpDispatch(block, (NiimGuid*)((int)self + 12), *((int*)self + 16), (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)(*((int*)self + 17)), (std.ElementType*)((int)self + 72), (uint)(*((int*)self + 25)));
                done = true;
                clone = constructed;
            }
            else
            {
                clone = (CmxuNotifyTarget.NotifySetActiveHelpDispatch*)0;
                done = true;
            }
        }
        finally
        {
            if (!done)
            {
                delete(block);
            }
        }
        return (CmxuNotifyTarget.BaseDispatch*)clone;
    }

    internal static unsafe CmxuNotifyTarget.BaseDispatch* CreateSetActiveViewHelpDispatch(CmxuNotifyTarget.NotifySetActiveViewHelpDispatch* self)
    {
        CmxuNotifyTarget.NotifySetActiveViewHelpDispatch* block;
        CmxuNotifyTarget.NotifySetActiveViewHelpDispatch* clone;
        CmxuNotifyTarget.NotifySetActiveViewHelpDispatch* constructed;

        block = (CmxuNotifyTarget.NotifySetActiveViewHelpDispatch*)@new(124u);
        bool done = false;
        try
        {
            if (block != null)
            {
                // A 124-byte clone. The view ID at byte 64 is copied by value, the window is word
                // 21, the help type word 22, the help path string is at byte 92, and the context
                // ID is word 30 (byte 120).
                constructed = ConstructSetActiveViewHelpDispatch(block, (NiimGuid*)((int)self + 12), *(_mxViewID*)((int)self + 64), (HWND__*)*((int*)self + 21), (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)(*((int*)self + 22)), (std.ElementType*)((int)self + 92), (uint)(*((int*)self + 30)));
                done = true;
                clone = constructed;
            }
            else
            {
                clone = (CmxuNotifyTarget.NotifySetActiveViewHelpDispatch*)0;
                done = true;
            }
        }
        finally
        {
            if (!done)
            {
                delete(block);
            }
        }
        return (CmxuNotifyTarget.BaseDispatch*)clone;
    }

    /// <summary>
    /// Builds a (container, position) pair for the first slot. The first pointer is word 3 and the
    /// last pointer word 4 of self. A first beyond last calls the CRT invalid-parameter handler
    /// before the pair is filled in.
    /// </summary>
    internal static unsafe std.RangePair* GetRangeFirst(std.RangeContainer* self, std.RangePair* result)
    {
        CmxuNotifyTarget.BaseDispatch** first;
        int container;
        int position;

        first = *((CmxuNotifyTarget.BaseDispatch***)self + 3);
        *(int*)result = 0;
        if ((uint)(first) > *((uint*)self + 4))
        {
            _invalid_parameter_noinfo();
        }
        container = *(int*)self;
        position = (int)first;
        *(int*)result = container;
        *((int*)result + 1) = position;
        return result;
    }

    /// <summary>
    /// Same as GetRangeFirst but for the last pointer (word 4), with the same first-not-beyond-last
    /// check.
    /// </summary>
    internal static unsafe std.RangePair* GetRangeLast(std.RangeContainer* self, std.RangePair* result)
    {
        CmxuNotifyTarget.BaseDispatch** last;
        int container;
        int position;

        last = *((CmxuNotifyTarget.BaseDispatch***)self + 4);
        *(int*)result = 0;
        if ((uint)(*((int*)self + 3)) > (uint)last)
        {
            _invalid_parameter_noinfo();
        }
        container = *(int*)self;
        position = (int)last;
        *(int*)result = container;
        *((int*)result + 1) = position;
        return result;
    }

    /// <summary>
    /// Fills the iterator from self: word 1 gets the node pointer in self's word 6, and word 0 gets
    /// self's first word, the owner that iterator comparisons check.
    /// </summary>
    internal static unsafe std.NotifyList.iterator* GetListBeginIterator(std.NotifyList* self, std.NotifyList.iterator* result)
    {
        *((std.HandleTreeNode._Node**)result + 1) = *((std.HandleTreeNode._Node**)self + 6);
        *(std.HandleTreeNode._Node**)result = *(std.HandleTreeNode._Node**)self;
        return result;
    }

    internal static unsafe std.NotifyTree.iterator* GetTreeBeginIterator(std.NotifyTree* self, std.NotifyTree.iterator* result)
    {
        *((std.HandleTree._Node**)result + 1) = *((std.HandleTree._Node**)self + 6);
        *(std.HandleTree._Node**)result = *(std.HandleTree._Node**)self;
        return result;
    }

    /// <summary>
    /// Drops one entry from the front. Word 7 is the count, word 6 the front offset, and word 5
    /// times 4 the wrap limit. An empty buffer is left unchanged.
    /// </summary>
    internal static unsafe void ShrinkRingBuffer(std.RingBuffer* self)
    {
        uint count;
        uint remaining;

        count = *((uint*)self + 7);
        if (count != 0u)
        {
            *((int*)self + 6) = *((int*)self + 6) + 1;
            uint offset = *((uint*)self + 6);
            // Wraps the offset to 0 when it reaches the limit. Example: word 5 = 2 gives a limit
            // of 8, so an offset of 7 becomes 8 and then 0.
            if ((uint)(*((int*)self + 5) << 2) <= offset)
            {
                *((int*)self + 6) = 0;
            }
            remaining = count - 1;
            *((int*)self + 7) = (int)remaining;
            // Once the last entry is gone, the offset is reset to 0 whatever it was.
            if (remaining == 0)
            {
                *((int*)self + 6) = 0;
            }
        }
    }

    internal static unsafe void ReleaseBufferOb(std.BufferOb* self)
    {
        delete(*(void**)self);
    }

    internal static unsafe void ReleaseBufferOc(std.BufferOc* self)
    {
        delete(*(void**)self);
    }

    /// <summary>
    /// The slot's NiimGuid starts at byte 4, after a 4-byte leading field.
    /// </summary>
    internal static unsafe void CleanupSelectedInfoAt(std.SelectedInfoSlot* self)
    {
        NIIMCleanup((NiimGuid*)((int)self + 4));
    }

    internal static unsafe void ReleaseBufferOd(std.BufferOd* self)
    {
        delete(*(void**)self);
    }

    internal static unsafe void CleanupNiimAt4(std.NiimSlot* self)
    {
        NIIMCleanup((NiimGuid*)((int)self + 4));
    }

    internal static unsafe void ReleaseBufferOe(std.BufferOe* self)
    {
        delete(*(void**)self);
    }

    internal static unsafe void ReleaseBufferOg(std.BufferOg* self)
    {
        delete(*(void**)self);
    }

    internal static unsafe void ReleaseBufferOh(std.BufferOh* self)
    {
        delete(*(void**)self);
    }

    /// <summary>
    /// Fills _Count consecutive 4-byte slots with the single pointer *_Val and returns the address
    /// just past the last slot. Example: _Count = 3 writes three slots and returns _Ptr plus 12
    /// bytes. A _Count of 0 writes nothing and returns _Ptr.
    /// </summary>
    internal static unsafe CmxuNotifyTarget.BaseDispatch** CopyPointers(std.RangeContainer* self, CmxuNotifyTarget.BaseDispatch** _Ptr, uint _Count, CmxuNotifyTarget.BaseDispatch** _Val)
    {
        int target;
        uint remaining;

        target = (int)_Ptr;
        remaining = _Count;
        if (0 < _Count)
        {
            do
            {
                *(int*)target = *(int*)_Val;
                remaining = remaining - 1;
                target = target + 4;
            }
            while (remaining > 0);
        }
        return (CmxuNotifyTarget.BaseDispatch**)((int)(_Count << 2) + (int)_Ptr);
    }

    internal static unsafe void FreeDispatchArray(std.CopyHandle* self, CmxuNotifyTarget.BaseDispatch** _Ptr, uint count)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// These dispatch tree nodes use the same offsets as the other tree: left 0, parent 4, right 8,
    /// color byte 24, is-nil byte 25.
    /// </summary>
    internal static unsafe sbyte* GetTreeNodeColor(std.DispatchTreeNode._Node* _Pnode)
    {
        return (sbyte*)((int)_Pnode + 24);
    }

    internal static unsafe sbyte* GetTreeNodeIsNil(std.DispatchTreeNode._Node* _Pnode)
    {
        return (sbyte*)((int)_Pnode + 25);
    }

    internal static unsafe std.DispatchTreeNode._Node** GetTreeNodeLeftLink(std.DispatchTreeNode._Node* _Pnode)
    {
        return (std.DispatchTreeNode._Node**)_Pnode;
    }

    internal static unsafe std.DispatchTreeNode._Node** GetTreeNodeParentLink(std.DispatchTreeNode._Node* _Pnode)
    {
        return (std.DispatchTreeNode._Node**)((int)_Pnode + 4);
    }

    internal static unsafe std.DispatchTreeNode._Node** GetTreeNodeRightLink(std.DispatchTreeNode._Node* _Pnode)
    {
        return (std.DispatchTreeNode._Node**)((int)_Pnode + 8);
    }

    internal static unsafe std.DispatchTreeNode._Node** GetTreeHeadLink(std.DispatchTree* self)
    {
        return (std.DispatchTreeNode._Node**)(*((int*)self + 6) + 4);
    }

    internal static unsafe void FreeTreeNodeStorage(std.DispatchTreeAllocator* self, std.DispatchTreeNode._Node* _Ptr, uint count)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// The node's value starts at byte 12, after the three links, and its first word is the window
    /// handle.
    /// </summary>
    internal static unsafe HWND__** GetNodeValueHandle(std.HandleTreeNode._Node* _Pnode)
    {
        return (HWND__**)((int)_Pnode + 12);
    }

    /// <summary>
    /// Same spine-and-recurse teardown as DestroyTree for nodes whose is-nil byte is at 73. Before
    /// each node is deleted, the NiimGuid inside its value is cleaned up.
    /// </summary>
    internal static unsafe void DestroyNotifyTree(std.NotifyList* self, std.HandleTreeNode._Node* _Rootnode)
    {
        std.HandleTreeNode._Node* next;

        next = _Rootnode;
        if (*((sbyte*)_Rootnode + 73) == 0)
        {
            do
            {
                DestroyNotifyTree(self, *(std.HandleTreeNode._Node**)((int)next + 8));
                next = *(std.HandleTreeNode._Node**)next;
                // The value starts at byte 12 and its NiimGuid at 4 more, so byte 16 of the node
                // is cleaned up.
                std.SelectedInfoSlot* slot = (std.SelectedInfoSlot*)((int)_Rootnode + 12);
                NIIMCleanup((NiimGuid*)((int)slot + 4));
                delete(_Rootnode);
                _Rootnode = next;
            }
            while (*((sbyte*)next + 73) == 0);
        }
    }

    /// <summary>
    /// Address of the head node's right link (offset 8), reached through the head pointer in word
    /// 6.
    /// </summary>
    internal static unsafe std.HandleTreeNode._Node** GetTreeEndLink(std.NotifyList* self)
    {
        return (std.HandleTreeNode._Node**)(*((int*)self + 6) + 8);
    }

    internal static unsafe std.HandleTreeNode._Node** GetTreeRootLink(std.NotifyList* self)
    {
        return (std.HandleTreeNode._Node**)(*((int*)self + 6) + 4);
    }

    /// <summary>
    /// Orders window handles by their numeric value as unsigned integers, which gives the
    /// handle-keyed tree a strict ordering.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsHandleLess(std.HandleComparer* self, HWND__** _Left, HWND__** _Right)
    {
        return (uint)(*_Left) < (uint)(*_Right);
    }

    internal static unsafe HWND__** GetHandleValue(std.HandleTree._Node* _Pnode)
    {
        return (HWND__**)((int)_Pnode + 12);
    }

    /// <summary>
    /// The same teardown for nodes whose is-nil byte sits at 69. Each node's NiimGuid at byte 16 is
    /// cleaned up before the node is deleted.
    /// </summary>
    internal static unsafe void DestroyHandleTree(std.NotifyTree* self, std.HandleTree._Node* _Rootnode)
    {
        std.HandleTree._Node* next;

        next = _Rootnode;
        if (*((sbyte*)_Rootnode + 69) == 0)
        {
            do
            {
                DestroyHandleTree(self, *(std.HandleTree._Node**)((int)next + 8));
                next = *(std.HandleTree._Node**)next;
                std.NiimSlot* slot = (std.NiimSlot*)((int)_Rootnode + 12);
                NIIMCleanup((NiimGuid*)((int)slot + 4));
                delete(_Rootnode);
                _Rootnode = next;
            }
            while (*((sbyte*)next + 69) == 0);
        }
    }

    internal static unsafe std.HandleTree._Node** GetHandleTreeEndLink(std.NotifyTree* self)
    {
        return (std.HandleTree._Node**)(*((int*)self + 6) + 8);
    }

    internal static unsafe std.HandleTree._Node** GetHandleTreeRootLink(std.NotifyTree* self)
    {
        return (std.HandleTree._Node**)(*((int*)self + 6) + 4);
    }

    /// <summary>
    /// Same back-pointing 4-byte proxy as CreateAuxContainer, stored in self's first word, with 0
    /// stored when allocation returns null.
    /// </summary>
    internal static unsafe std.BufferOg* CreateAuxContainerOg(std.BufferOg* self, std.CopyTag* _Al)
    {
        int block;
        std.BufferOg* container;
        std.BufferOg* created;

        block = (int)@new(4u);
        bool done = false;
        try
        {
            if (block != 0)
            {
                *(int*)block = (int)self;
                created = (std.BufferOg*)block;
                done = true;
                container = created;
            }
            else
            {
                container = (std.BufferOg*)0;
                done = true;
            }
        }
        finally
        {
            if (!done)
            {
                delete((void*)block, (void*)block);
            }
        }
        *(std.BufferOg**)self = container;
        return self;
    }

    internal static unsafe void FreeListNode(std.ListAllocator* self, std.ListNode._Node* _Ptr, uint count)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Same container check and node comparison as IsSameIterator, for dispatch tree const
    /// iterators.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSameConstIterator(std.DispatchTree.const_iterator* self, std.DispatchTree.const_iterator* _Right)
    {
        std.DispatchTree.const_iterator* valid;
        std.DispatchTreeNode._Node* container;

        container = *(std.DispatchTreeNode._Node**)self;
        if ((int)container == 0)
        {
            valid = (std.DispatchTree.const_iterator*)0;
        }
        else
        {
            valid = (std.DispatchTree.const_iterator*)1;
        }
        if (valid == null || (int)container != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return *((int*)self + 1) == *((int*)_Right + 1);
    }

    /// <summary>
    /// Advances the iterator in place and returns the same pointer, so the result is the advanced
    /// iterator, not a copy of its old position.
    /// </summary>
    internal static unsafe std.NotifyList.const_iterator* NormalizeConstIterator(std.NotifyList.const_iterator* self)
    {
        IncrementNotifyListIterator(self);
        return self;
    }
}
