/*
 * Implements the low-level helpers and window handlers behind the item help window and the
 * explorer frame, reading and writing fields at fixed byte offsets of unmanaged objects. Tree
 * helpers expose node links, color and nil bytes, step iterators and free subtrees, while the
 * range copies move 4-byte pointers with memmove_s. The help info holds six help strings with
 * context ids in three levels per side (active and floating); the Set methods write one level and
 * report whether the effective text changed, and the Get methods resolve topic over alternate over
 * base. UpdatePaneSelection and SetLayoutDeferred drive the two-pane splitter through
 * LayoutHelpPanes and the pane show routines. The explorer parts post or send messages to the
 * frame window, and PretranslateMessage hands keystrokes across threads in a reference-counted
 * block.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// Both iterators must carry the same nonzero first int, otherwise _invalid_parameter_noinfo is
	/// called before comparing; equality then rests only on the node pointer at offset 4.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool AreIteratorsEqual(std.NotifyList.const_iterator* _This, std.NotifyList.const_iterator* _Right)
	{
		uint cookie = (uint)(*(int*)_This);
		if (cookie != 0 && cookie == (uint)(*(int*)_Right))
		{
		}
		else
		{
			_invalid_parameter_noinfo();
		}
		return *(int*)((byte*)_This + 4) == *(int*)((byte*)_Right + 4);
	}

	/// <summary>
	/// The node pointer lives at offset 4 of the iterator, the same int that AreIteratorsEqual
	/// compares.
	/// </summary>
	internal unsafe static std.HandleTreeNode._Node* GetIteratorNode(std.NotifyList.const_iterator* _This)
	{
		return *(std.HandleTreeNode._Node**)((byte*)_This + 4);
	}

	/// <summary>
	/// Steps in place through IncrementNotifyTreeIterator and returns the same pointer so calls can
	/// be chained like a prefix increment; NextIterator for this type does the same.
	/// </summary>
	internal unsafe static std.NotifyTree.const_iterator* AdvanceIterator(std.NotifyTree.const_iterator* _This)
	{
		IncrementNotifyTreeIterator(_This);
		return _This;
	}

	/// <summary>
	/// Same check as the list overload: matching nonzero first ints, then node pointers at offset
	/// 4.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool AreIteratorsEqual(std.NotifyTree.const_iterator* _This, std.NotifyTree.const_iterator* _Right)
	{
		uint cookie = (uint)(*(int*)_This);
		if (cookie != 0 && cookie == (uint)(*(int*)_Right))
		{
		}
		else
		{
			_invalid_parameter_noinfo();
		}
		return *(int*)((byte*)_This + 4) == *(int*)((byte*)_Right + 4);
	}

	internal unsafe static std.HandleTree._Node* GetIteratorNode(std.NotifyTree.const_iterator* _This)
	{
		return *(std.HandleTree._Node**)((byte*)_This + 4);
	}

	/// <summary>
	/// HandleTreeNode layout: left link at 0, parent at 4, right at 8, the stored value from 12,
	/// color byte at 72 and nil flag at 73; these getters return pointers into the node so callers
	/// can read or write the field in place.
	/// </summary>
	internal unsafe static sbyte* GetNodeIsNilPointer(std.HandleTreeNode._Node* _Pnode)
	{
		return (sbyte*)((byte*)_Pnode + 73);
	}

	internal unsafe static std.HandleTreeNode._Node** GetNodeLeftLink(std.HandleTreeNode._Node* _Pnode)
	{
		return (std.HandleTreeNode._Node**)_Pnode;
	}

	internal unsafe static std.HandleTreeNode._Node** GetNodeParentLink(std.HandleTreeNode._Node* _Pnode)
	{
		return (std.HandleTreeNode._Node**)((byte*)_Pnode + 4);
	}

	internal unsafe static std.HandleTreeNode._Node** GetNodeRightLink(std.HandleTreeNode._Node* _Pnode)
	{
		return (std.HandleTreeNode._Node**)((byte*)_Pnode + 8);
	}

	/// <summary>
	/// The slot's first four bytes are read as an HWND, so a SelectedInfoSlot must begin with its
	/// window handle.
	/// </summary>
	internal unsafe static HWND__** ToHwndPointer(std.SelectedInfoSlot* _Val)
	{
		return (HWND__**)_Val;
	}

	/// <summary>
	/// Frees the single node with delete; neither the allocator nor _Count is consulted.
	/// </summary>
	internal unsafe static void FreeNodeBuffer(std.HandleTreeNodeAllocator* _Alnod, std.HandleTreeNode._Node* _Ptr, uint _Count)
	{
		delete(_Ptr);
	}

	/// <summary>
	/// Cleans the value in place: the slot sits at node offset 12 and NIIMCleanup gets the part 4
	/// bytes into it, node offset 16, while the node memory is left to FreeNodeBuffer.
	/// </summary>
	internal unsafe static void CleanupSelectedInfo(std.HandleTreeNodeAllocator* _Alnod, std.HandleTreeNode._Node* _Ptr)
	{
		std.SelectedInfoSlot* ptr = (std.SelectedInfoSlot*)((byte*)_Ptr + 12);
		byte* ptr2 = (byte*)ptr + 4;
		NIIMCleanup((NiimGuid*)ptr2);
	}

	/// <summary>
	/// HandleTree nodes use the same links at 0, 4 and 8 but keep the color byte at 68 and the nil
	/// flag at 69, four bytes earlier than in HandleTreeNode.
	/// </summary>
	internal unsafe static sbyte* GetNodeIsNilPointer(std.HandleTree._Node* _Pnode)
	{
		return (sbyte*)((byte*)_Pnode + 69);
	}

	internal unsafe static std.HandleTree._Node** GetNodeLeftLink(std.HandleTree._Node* _Pnode)
	{
		return (std.HandleTree._Node**)_Pnode;
	}

	internal unsafe static std.HandleTree._Node** GetNodeParentLink(std.HandleTree._Node* _Pnode)
	{
		return (std.HandleTree._Node**)((byte*)_Pnode + 4);
	}

	internal unsafe static std.HandleTree._Node** GetNodeRightLink(std.HandleTree._Node* _Pnode)
	{
		return (std.HandleTree._Node**)((byte*)_Pnode + 8);
	}

	internal unsafe static HWND__** ToHwndPointer(std.NiimSlot* _Val)
	{
		return (HWND__**)_Val;
	}

	internal unsafe static void FreeNodeBuffer(std.HandleTreeAllocator* _Alnod, std.HandleTree._Node* _Ptr, uint _Count)
	{
		delete(_Ptr);
	}

	/// <summary>
	/// Same as the HandleTreeNode overload: NIIMCleanup on node offset 16.
	/// </summary>
	internal unsafe static void CleanupSelectedInfo(std.HandleTreeAllocator* _Alnod, std.HandleTree._Node* _Ptr)
	{
		std.NiimSlot* ptr = (std.NiimSlot*)((byte*)_Ptr + 12);
		NIIMCleanup((NiimGuid*)((byte*)ptr + 4));
	}

	/// <summary>
	/// Advances the list iterator in place and returns it for chaining.
	/// </summary>
	internal unsafe static std.NotifyList.const_iterator* NextIterator(std.NotifyList.const_iterator* _This)
	{
		IncrementNotifyListIterator(_This);
		return _This;
	}

	internal unsafe static std.NotifyTree.const_iterator* NextIterator(std.NotifyTree.const_iterator* _This)
	{
		IncrementNotifyTreeIterator(_This);
		return _This;
	}

	internal unsafe static sbyte* GetNodeColorPointer(std.HandleTreeNode._Node* _Pnode)
	{
		return (sbyte*)((byte*)_Pnode + 72);
	}

	internal unsafe static sbyte* GetNodeColorPointer(std.HandleTree._Node* _Pnode)
	{
		return (sbyte*)((byte*)_Pnode + 68);
	}

	/// <summary>
	/// Recursion only goes down right children (offset 8); the left chain (offset 0) is walked by
	/// the loop, which reads the left link before deleting the current node because the node is
	/// gone afterwards. The loop stops at a node whose nil flag at offset 25 is set, so a nil root
	/// frees nothing and the nil node is never deleted.
	/// </summary>
	internal unsafe static void FreeTreeNodes(std.DispatchTree* _Alnod, std.DispatchTreeNode._Node* _Rootnode)
	{
		std.DispatchTreeNode._Node* ptr = _Rootnode;
		if (*(sbyte*)((byte*)_Rootnode + 25) == 0)
		{
			do
			{
				FreeTreeNodes(_Alnod, (std.DispatchTreeNode._Node*)(*(int*)((byte*)ptr + 8)));
				ptr = (std.DispatchTreeNode._Node*)(*(int*)ptr);
				delete(_Rootnode);
				_Rootnode = ptr;
			}
			while (*(sbyte*)((byte*)ptr + 25) == 0);
		}
	}

	/// <summary>
	/// Copies the pointers in [_First, _Last) to _Dest and returns one past the last written slot.
	/// The count is the byte distance shifted right by 2, for 4-byte pointers: 12 bytes apart gives
	/// 3 elements, 12 bytes copied and a result of _Dest + 12. An empty range copies nothing and
	/// returns _Dest; memmove_s allows overlapping ranges.
	/// </summary>
	internal unsafe static CmxuNotifyTarget.BaseDispatch*** CopyRangeForward(CmxuNotifyTarget.BaseDispatch*** _First, CmxuNotifyTarget.BaseDispatch*** _Last, CmxuNotifyTarget.BaseDispatch*** _Dest, std.DispatchPtrAllocator* _Al)
	{
		uint num = (uint)((int)_Last - (int)_First >> 2);
		int num2 = (int)(num * 4);
		sbyte* ptr = (sbyte*)_Dest + num2;
		if (num > 0)
		{
			memmove_s(_Dest, (uint)num2, _First, (uint)num2);
		}
		return (CmxuNotifyTarget.BaseDispatch***)ptr;
	}

	/// <summary>
	/// Same copy with the arguments in another order: [_First, _Last) goes to _Ptr and the result
	/// is _Ptr plus the copied bytes.
	/// </summary>
	internal unsafe static CmxuNotifyTarget.BaseDispatch** CopyRangeAdvance(std.RangeContainer* _Al, CmxuNotifyTarget.BaseDispatch** _First, CmxuNotifyTarget.BaseDispatch** _Last, CmxuNotifyTarget.BaseDispatch** _Ptr)
	{
		uint num = (uint)((int)_Last - (int)_First >> 2);
		int num2 = (int)(num * 4);
		sbyte* ptr = (sbyte*)_Ptr + num2;
		if (num > 0)
		{
			memmove_s(_Ptr, (uint)num2, _First, (uint)num2);
		}
		return (CmxuNotifyTarget.BaseDispatch**)ptr;
	}

	/// <summary>
	/// Copies [_First, _Last) so that it ends at _Dest and returns the new start: 3 pointers with
	/// _Dest at address 100 land at 88, and 88 is returned. Because memmove_s handles overlap, this
	/// can shift a range upward within one buffer.
	/// </summary>
	internal unsafe static CmxuNotifyTarget.BaseDispatch** CopyRangeBackward(CmxuNotifyTarget.BaseDispatch** _First, CmxuNotifyTarget.BaseDispatch** _Last, CmxuNotifyTarget.BaseDispatch** _Dest)
	{
		int num = (int)((int)_Last - (int)_First >> 2);
		int num2 = num * 4;
		CmxuNotifyTarget.BaseDispatch** ptr = (CmxuNotifyTarget.BaseDispatch**)((byte*)_Dest - num2);
		if (num > 0)
		{
			memmove_s(ptr, (uint)num2, _First, (uint)num2);
		}
		return ptr;
	}

	/// <summary>
	/// Ignores _This and returns the shared CmxuItemHelpBase map, built once in
	/// GetItemHelpBaseThisMessageMap.
	/// </summary>
	internal unsafe static AFX_MSGMAP* GetItemHelpMessageMap(CmxuItemHelpBase* _This)
	{
		return GetItemHelpBaseThisMessageMap();
	}

	/// <summary>
	/// Returns 0 for the erase-background message, which Windows takes as background not erased;
	/// OnEraseHelpBackground returns 1 instead.
	/// </summary>
	internal unsafe static int OnEraseBackground(CmxuItemHelpBase* _This, CDC* pDC)
	{
		return 0;
	}

	/// <summary>
	/// The HTML view pointer at offset 88 is zeroed by ReleaseHelpHtmlView, so notifications
	/// arriving after destruction do nothing.
	/// </summary>
	internal unsafe static void OnNotifyHelp(CmxuItemHelpBase* _This, tagNMHDR* pNMHDR, int* pResult)
	{
		uint htmlView = (uint)(*(int*)((byte*)_This + 88));
		if (htmlView != 0)
		{
			HtmlViewInitialize((CniHTMLView*)htmlView);
		}
	}

	internal unsafe static void OnShowWindowHelp(CmxuItemHelpBase* _This, int bShow, uint nStatus)
	{
		WindowDefault((CWnd*)_This);
	}

	/// <summary>
	/// Hands focus to the window handle stored at offset 84, only when one is set.
	/// </summary>
	internal unsafe static void OnKillFocusHelp(CmxuItemHelpBase* _This, CWnd* pOldWnd)
	{
		uint hWndFrame = (uint)(*(int*)((byte*)_This + 84));
		if (hWndFrame != 0)
		{
			SetFocus((HWND__*)hWndFrame);
		}
	}

	/// <summary>
	/// ReleaseHelpHtmlView deletes the view and zeroes offset 88, the field OnNotifyHelp checks.
	/// </summary>
	internal unsafe static void OnDestroyFloatingHelp(CmxuItemHelpFloatingFrame* _This)
	{
		ReleaseHelpHtmlView((CmxuItemHelpBase*)_This);
	}

	internal unsafe static void OnActivateFloatingHelp(CmxuItemHelpFloatingFrame* _This, int bActive, uint dwThreadID)
	{
		WindowDefault((CWnd*)_This);
	}

	internal unsafe static AFX_MSGMAP* GetPaneMessageMap(CmxuItemHelpPane* _This)
	{
		return GetItemHelpPaneThisMessageMap();
	}

	/// <summary>
	/// The owning help window is stored at pane offset 100 by CreateItemHelpWnd; the notifying pane
	/// becomes the one toggled in UpdatePaneSelection.
	/// </summary>
	internal unsafe static void OnNotifyPane(CmxuItemHelpPane* _This, tagNMHDR* pNMHDR, int* pResult)
	{
		UpdatePaneSelection(*(CmxuItemHelpWnd**)((byte*)_This + 100), _This);
	}

	internal unsafe static AFX_MSGMAP* GetWndMessageMap(CmxuItemHelpWnd* _This)
	{
		return GetItemHelpWndThisMessageMap();
	}

	/// <summary>
	/// Copies field by field so each of the six strings goes through StdWStringAssign: strings at
	/// 0, 36, 72, 108, 140 and 172, each with its context id 28 bytes later, plus the flag bytes
	/// 32, 68, 69 and 104. ClearHelpInfo walks the same layout, so a new field has to be added to
	/// both. Returns _This like an assignment operator.
	/// </summary>
	internal unsafe static CmxuHelpInfo* CopyHelpInfo(CmxuHelpInfo* _This, CmxuHelpInfo* _Right)
	{
		StdWStringAssign((std.ElementType*)_This, (std.ElementType*)_Right);
		*(int*)((byte*)_This + 28) = *(int*)((byte*)_Right + 28);
		*(sbyte*)((byte*)_This + 32) = *(sbyte*)((byte*)_Right + 32);
		StdWStringAssign((std.ElementType*)((byte*)_This + 36), (std.ElementType*)((byte*)_Right + 36));
		*(int*)((byte*)_This + 64) = *(int*)((byte*)_Right + 64);
		*(sbyte*)((byte*)_This + 68) = *(sbyte*)((byte*)_Right + 68);
		*(sbyte*)((byte*)_This + 69) = *(sbyte*)((byte*)_Right + 69);
		StdWStringAssign((std.ElementType*)((byte*)_This + 72), (std.ElementType*)((byte*)_Right + 72));
		*(int*)((byte*)_This + 100) = *(int*)((byte*)_Right + 100);
		*(sbyte*)((byte*)_This + 104) = *(sbyte*)((byte*)_Right + 104);
		StdWStringAssign((std.ElementType*)((byte*)_This + 108), (std.ElementType*)((byte*)_Right + 108));
		*(int*)((byte*)_This + 136) = *(int*)((byte*)_Right + 136);
		StdWStringAssign((std.ElementType*)((byte*)_This + 140), (std.ElementType*)((byte*)_Right + 140));
		*(int*)((byte*)_This + 168) = *(int*)((byte*)_Right + 168);
		StdWStringAssign((std.ElementType*)((byte*)_This + 172), (std.ElementType*)((byte*)_Right + 172));
		*(int*)((byte*)_This + 200) = *(int*)((byte*)_Right + 200);
		return _This;
	}

	/// <summary>
	/// Nesting counter at offset 344: each deferring call adds one and each releasing call removes
	/// one, and the panes are refreshed only when the count gets back to zero, so two defers need
	/// two releases.
	/// </summary>
	internal unsafe static void SetLayoutDeferred(CmxuItemHelpWnd* _This, [MarshalAs(UnmanagedType.U1)] bool defer)
	{
		if (defer)
		{
			*(int*)((byte*)_This + 344) = *(int*)((byte*)_This + 344) + 1;
		}
		else
		{
			*(int*)((byte*)_This + 344) = *(int*)((byte*)_This + 344) + -1;
			// Both panes get their text, active then floating, before LayoutHelpPanes sizes them.
			if (*(int*)((byte*)_This + 344) == 0)
			{
				ShowActiveHelp(_This);
				ShowFloatingHelp(_This);
				LayoutHelpPanes(_This);
			}
		}
	}

	/// <summary>
	/// IsCurrentItem stores a new item as current and returns false, so moving to another item
	/// clears the help info at window offset 140 once, while repeated calls for the same item keep
	/// it.
	/// </summary>
	internal unsafe static void UpdateHelpForItem(CmxuItemHelpWnd* _This, ItemHolder* item)
	{
		if (!IsCurrentItem((ItemHolder*)((byte*)_This + 120), *(int*)item))
		{
			ClearHelpInfo((CmxuHelpInfo*)((byte*)_This + 140));
		}
	}

	/// <summary>
	/// True only when both sides have text: the effective active help (topic at 36 unless it is
	/// empty and byte 69 is clear, then alternate at 72, then base at 0) and, by the same rule, the
	/// effective floating help (140, then 172, then 108). Offsets are relative to the help info at
	/// window offset 140.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasHelpContent(CmxuItemHelpWnd* _This)
	{
		std.ElementType* ptr = (std.ElementType*)((byte*)_This + 140);
		std.ElementType* ptr2;
		if (*((byte*)ptr + 69) == 0 && StdWStringLength((std.ElementType*)((byte*)ptr + 36)) == 0)
		{
			std.ElementType* ptr3 = (std.ElementType*)((byte*)ptr + 72);
			ptr2 = StdWStringLength(ptr3) == 0 ? ptr : ptr3;
		}
		else
		{
			ptr2 = (std.ElementType*)((byte*)ptr + 36);
		}
		if (StdWStringLength(ptr2) != 0)
		{
			std.ElementType* ptr5;
			if (*((byte*)ptr + 69) == 0 && StdWStringLength((std.ElementType*)((byte*)ptr + 140)) == 0)
			{
				std.ElementType* ptr6 = (std.ElementType*)((byte*)ptr + 172);
				ptr5 = (StdWStringLength(ptr6) == 0) ? ((std.ElementType*)((byte*)ptr + 108)) : ptr6;
			}
			else
			{
				ptr5 = (std.ElementType*)((byte*)ptr + 140);
			}
			return StdWStringLength(ptr5) != 0;
		}
		return false;
	}

	/// <summary>
	/// False whenever IsMxInitialized fails; otherwise true when either byte 97 or byte 113 of the
	/// window is set.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasVisibleHelp(CmxuItemHelpWnd* _This)
	{
		if (!IsMxInitialized())
		{
			return false;
		}
		int num;
		if (*((byte*)_This + 97) == 0 && *((byte*)_This + 113) == 0)
		{
			num = 0;
		}
		else
		{
			num = 1;
		}
		return (byte)num != 0;
	}

	/// <summary>
	/// Default processing runs first, then the panes are laid out again at the new size.
	/// </summary>
	internal unsafe static void OnSizeHelpWnd(CmxuItemHelpWnd* _This, uint nType, int cx, int cy)
	{
		WindowDefault((CWnd*)_This);
		LayoutHelpPanes(_This);
	}

	/// <summary>
	/// Returning 1 tells Windows the background has been erased, so no default erase takes place.
	/// </summary>
	internal unsafe static int OnEraseHelpBackground(CmxuItemHelpWnd* _This, CDC* pDC)
	{
		return 1;
	}

	internal unsafe static void OnShowHelpWnd(CmxuItemHelpWnd* _This, int bShow, uint nStatus)
	{
		WindowDefault((CWnd*)_This);
	}

	/// <summary>
	/// Toggles which pane is selected and rearranges the splitter. Nothing happens while byte 97 or
	/// 113 is set or while HasHelpContent is false. After a call at most one of the selection bytes
	/// (96 for the first pane, 112 for the second) is set: selecting one clears the other, and
	/// selecting an already selected pane clears it.
	/// </summary>
	internal unsafe static void UpdatePaneSelection(CmxuItemHelpWnd* _This, CmxuItemHelpPane* pane)
	{
		if (*((byte*)_This + 97) == 0 && *((byte*)_This + 113) == 0 && HasHelpContent(_This))
		{
			// The splitter ratio is saved at offset 128 only while no pane is selected, so it
			// keeps the split from before any selection for restoring later.
			if (*((byte*)_This + 112) == 0 && *((byte*)_This + 96) == 0)
			{
				*(double*)((byte*)_This + 128) = SplitterGetRatio((CniSplitterWnd*)(*(int*)((byte*)_This + 116)), 0);
			}
			bool flag = default(bool);
			int num2 = default(int);
			HWND__* hWnd = default(HWND__*);
			CWnd* ptr = default(CWnd*);
			HWND__* hWndFrame = default(HWND__*);
			CWnd* ptr2 = default(CWnd*);
			int num5 = default(int);
			uint num = (uint)(*(int*)((byte*)_This + 104));
			// Only the second pane (+104) toggles byte 112; any other pane, the first included,
			// toggles byte 96.
			if ((nint)pane == (nint)(nuint)num)
			{
				byte b5 = (byte)((*((byte*)_This + 112) == 0) ? 1u : 0u);
				*((byte*)_This + 112) = b5;
				if (b5 != 0)
				{
					*((byte*)_This + 96) = 0;
				}
			}
			else
			{
				byte b6 = (byte)((*((byte*)_This + 96) == 0) ? 1u : 0u);
				*((byte*)_This + 96) = b6;
				if (b6 != 0)
				{
					*((byte*)_This + 112) = 0;
				}
			}
			// The second pane is shown only while selected and the first pane only while not
			// selected; both calls redraw.
			ShowPaneWindow(num, *((byte*)_This + 112) != 0, true);
			byte b7 = (byte)((*((byte*)_This + 96) == 0) ? 1u : 0u);
			ShowPaneWindow(*(int*)((byte*)_This + 88), b7 != 0, true);
			byte b9 = *((byte*)_This + 96);
			if (b9 == 0 && *((byte*)_This + 112) == 0)
			{
				num2 = 0;
			}
			else
			{
				num2 = 1;
			}
			flag = (byte)num2 != 0;
			// Splitter panes 0 and 1 follow bytes 96 and 112, and flag tells both calls whether
			// any pane is selected.
			SplitterSetVisible((CniSplitterWnd*)(*(int*)((byte*)_This + 116)), 0, b9 != 0, flag, false);
			SplitterSetVisible((CniSplitterWnd*)(*(int*)((byte*)_This + 116)), 1, *((byte*)_This + 112) != 0, flag, false);
			// With no selection the saved ratio comes back: a saved 0.3 gives the first pane 0.3
			// and the second 0.7, and only the second call repaints.
			if (!flag)
			{
				// Each HWND is read from offset 32 of its CWnd, and a null CWnd gives a null
				// handle.
				ptr = *(CWnd**)((byte*)_This + 88);
				if (ptr == null)
				{
					hWnd = null;
				}
				else
				{
					hWnd = *(HWND__**)((byte*)ptr + 32);
				}
				SplitterSetRatio((CniSplitterWnd*)(*(int*)((byte*)_This + 116)), hWnd, 100.0, *(double*)((byte*)_This + 128), false);
				ptr2 = *(CWnd**)((byte*)_This + 104);
				if (ptr2 == null)
				{
					hWndFrame = null;
				}
				else
				{
					hWndFrame = *(HWND__**)((byte*)ptr2 + 32);
				}
				SplitterSetRatio((CniSplitterWnd*)(*(int*)((byte*)_This + 116)), hWndFrame, 100.0, 1.0 - *(double*)((byte*)_This + 128), true);
			}
			else
			{
				// With a selection, the selected pane (index 1 when byte 112 is set, else 0) is
				// sized to 27.
				num5 = 0;
				if (*((byte*)_This + 112) != 0)
				{
					num5 = 1;
				}
				SplitterSetSize((CniSplitterWnd*)(*(int*)((byte*)_This + 116)), num5, 27, true);
			}
		}
	}

	/// <summary>
	/// Stores the show-help flag in byte 0, zeroes the ints at 4, 8 and 12 and puts 180 at 16,
	/// returning _This as a constructor does.
	/// </summary>
	internal unsafe static CmxuViewWithHelp* InitHelpView(CmxuViewWithHelp* _This, [MarshalAs(UnmanagedType.U1)] bool showHelp)
	{
		*(sbyte*)_This = (sbyte)(showHelp ? 1 : 0);
		*(int*)((byte*)_This + 4) = 0;
		*(int*)((byte*)_This + 8) = 0;
		*(int*)((byte*)_This + 8 + 4) = 0;
		*(int*)((byte*)_This + 16) = 180;
		return _This;
	}

	internal unsafe static void ResetHelpView(CmxuViewWithHelp* _This)
	{
	}

	/// <summary>
	/// helpType 1 writes the floating base level (string 108, id 136); any other type writes the
	/// active base level (string 0, id 28) and sets byte 32 only for type 0. The result is false
	/// only when help is non-empty and matches both the current effective text and context id of
	/// that side, so empty help always reports a change. Since the comparison uses the effective
	/// text, a topic or alternate already showing the same string also counts as unchanged.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SetItemHelp(CmxuHelpInfo* _This, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016 helpType, std.ElementType* help, uint helpContextID)
	{
		int num;
		bool flag;
		if (helpType == (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)1)
		{
			int num2;
			if (StdWStringLength(help) != 0 && StdWStringEqual(GetFloatingHelpInfo(_This), help) && GetFloatingHelpContextId(_This) == helpContextID)
			{
				num2 = 0;
			}
			else
			{
				num2 = 1;
			}
			flag = (byte)num2 != 0;
			StdWStringAssign((std.ElementType*)((byte*)_This + 108), help);
			*(int*)((byte*)_This + 136) = (int)helpContextID;
		}
		else
		{
			if (StdWStringLength(help) != 0 && StdWStringEqual(GetActiveHelpInfo(_This), help) && GetActiveHelpContextId(_This) == helpContextID)
			{
				num = 0;
			}
			else
			{
				num = 1;
			}
			flag = (byte)num != 0;
			StdWStringAssign((std.ElementType*)_This, help);
			*(int*)((byte*)_This + 28) = (int)helpContextID;
			*((sbyte*)_This + 32) = (helpType == (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)0) ? ((sbyte)1) : ((sbyte)0);
		}
		return flag;
	}

	/// <summary>
	/// Alternate setter: type 1 writes string 172 and id 200, other types string 72, id 100 and
	/// byte 104, which only type 0 sets. The effective text is worked out inline by the rules of
	/// GetFloatingHelpInfo and GetActiveHelpInfo, and unlike SetItemHelp an empty string can report
	/// no change when it matches.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SetItemHelpAlternate(CmxuHelpInfo* _This, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016 helpType, std.ElementType* help, uint helpContextID)
	{
		std.ElementType* ptr;
		int num;
		bool flag;
		if (helpType == (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)1)
		{
			if (*((byte*)_This + 69) == 0 && StdWStringLength((std.ElementType*)((byte*)_This + 140)) == 0)
			{
				std.ElementType* ptr2 = (std.ElementType*)((byte*)_This + 172);
				ptr = ((StdWStringLength(ptr2) == 0) ? ((std.ElementType*)((byte*)_This + 108)) : ptr2);
			}
			else
			{
				ptr = (std.ElementType*)((byte*)_This + 140);
			}
			int num2;
			if (StdWStringEqual(ptr, help) && GetFloatingHelpContextId(_This) == helpContextID)
			{
				num2 = 0;
			}
			else
			{
				num2 = 1;
			}
			flag = (byte)num2 != 0;
			StdWStringAssign((std.ElementType*)((byte*)_This + 172), help);
			*(int*)((byte*)_This + 200) = (int)helpContextID;
		}
		else
		{
			if (*((byte*)_This + 69) == 0 && StdWStringLength((std.ElementType*)((byte*)_This + 36)) == 0)
			{
				std.ElementType* ptr3 = (std.ElementType*)((byte*)_This + 72);
				ptr = ((StdWStringLength(ptr3) == 0) ? ((std.ElementType*)_This) : ptr3);
			}
			else
			{
				ptr = (std.ElementType*)((byte*)_This + 36);
			}
			if (StdWStringEqual(ptr, help) && GetActiveHelpContextId(_This) == helpContextID)
			{
				num = 0;
			}
			else
			{
				num = 1;
			}
			flag = (byte)num != 0;
			StdWStringAssign((std.ElementType*)((byte*)_This + 72), help);
			*(int*)((byte*)_This + 100) = (int)helpContextID;
			*((sbyte*)_This + 104) = (helpType == (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)0) ? ((sbyte)1) : ((sbyte)0);
		}
		return flag;
	}

	/// <summary>
	/// Topic setter, the highest level: type 1 writes string 140 and id 168, other types string 36,
	/// id 64 and byte 68, which only type 0 sets. Returns whether help or helpContextID differ from
	/// the effective values before the write.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SetItemHelpTopic(CmxuHelpInfo* _This, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016 helpType, std.ElementType* help, uint helpContextID)
	{
		CmxuHelpInfo* ptr;
		std.ElementType* ptr2;
		int num;
		bool flag;
		if (helpType == (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)1)
		{
			ptr = (CmxuHelpInfo*)((byte*)_This + 140);
			if (*((byte*)_This + 69) == 0 && StdWStringLength((std.ElementType*)ptr) == 0)
			{
				std.ElementType* ptr3 = (std.ElementType*)((byte*)_This + 172);
				ptr2 = ((StdWStringLength(ptr3) == 0) ? ((std.ElementType*)((byte*)_This + 108)) : ptr3);
			}
			else
			{
				ptr2 = (std.ElementType*)ptr;
			}
			int num2;
			if (StdWStringEqual(ptr2, help) && GetFloatingHelpContextId(_This) == helpContextID)
			{
				num2 = 0;
			}
			else
			{
				num2 = 1;
			}
			flag = (byte)num2 != 0;
			StdWStringAssign((std.ElementType*)ptr, help);
			*(int*)((byte*)_This + 168) = (int)helpContextID;
		}
		else
		{
			ptr = (CmxuHelpInfo*)((byte*)_This + 36);
			if (*((byte*)_This + 69) == 0 && StdWStringLength((std.ElementType*)ptr) == 0)
			{
				std.ElementType* ptr4 = (std.ElementType*)((byte*)_This + 72);
				ptr2 = ((StdWStringLength(ptr4) == 0) ? ((std.ElementType*)_This) : ptr4);
			}
			else
			{
				ptr2 = (std.ElementType*)ptr;
			}
			if (StdWStringEqual(ptr2, help) && GetActiveHelpContextId(_This) == helpContextID)
			{
				num = 0;
			}
			else
			{
				num = 1;
			}
			flag = (byte)num != 0;
			StdWStringAssign((std.ElementType*)ptr, help);
			*(int*)((byte*)_This + 64) = (int)helpContextID;
			*((sbyte*)_This + 68) = (helpType == (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)0) ? ((sbyte)1) : ((sbyte)0);
		}
		return flag;
	}

	/// <summary>
	/// Effective active text by priority: the topic at 36 wins when non-empty or when byte 69 is
	/// set, else the alternate at 72 if non-empty, else the base at 0. For example, an empty topic,
	/// an alternate of "x" and a clear flag give the alternate.
	/// </summary>
	internal unsafe static std.ElementType* GetActiveHelpInfo(CmxuHelpInfo* _This)
	{
		if (*((byte*)_This + 69) == 0 && StdWStringLength((std.ElementType*)((byte*)_This + 36)) == 0)
		{
			std.ElementType* ptr = (std.ElementType*)((byte*)_This + 72);
			return StdWStringLength(ptr) == 0 ? ((std.ElementType*)_This) : ptr;
		}
		return (std.ElementType*)((byte*)_This + 36);
	}

	/// <summary>
	/// Picks the id by string lengths alone: 64 for a non-empty topic, 100 for a non-empty
	/// alternate, else 28; byte 69 is not read here.
	/// </summary>
	internal unsafe static uint GetActiveHelpContextId(CmxuHelpInfo* _This)
	{
		if (StdWStringLength((std.ElementType*)((byte*)_This + 36)) != 0)
		{
			return (uint)(*(int*)((byte*)_This + 64));
		}
		return (uint)((StdWStringLength((std.ElementType*)((byte*)_This + 72)) == 0) ? (*(int*)((byte*)_This + 28)) : (*(int*)((byte*)_This + 100)));
	}

	/// <summary>
	/// Same level choice as GetActiveHelpContextId, returning that level's flag byte: 68, 104 or
	/// 32.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool GetActiveHelpIsAlternate(CmxuHelpInfo* _This)
	{
		return StdWStringLength((std.ElementType*)((byte*)_This + 36)) != 0 ? (*((byte*)_This + 68) != 0) : ((StdWStringLength((std.ElementType*)((byte*)_This + 72)) == 0) ? (*((byte*)_This + 32) != 0) : (*((byte*)_This + 104) != 0));
	}

	/// <summary>
	/// Floating counterpart of GetActiveHelpInfo: topic at 140 (or whenever byte 69 is set), then
	/// alternate at 172, then base at 108.
	/// </summary>
	internal unsafe static std.ElementType* GetFloatingHelpInfo(CmxuHelpInfo* _This)
	{
		if (*((byte*)_This + 69) == 0 && StdWStringLength((std.ElementType*)((byte*)_This + 140)) == 0)
		{
			std.ElementType* ptr = (std.ElementType*)((byte*)_This + 172);
			return StdWStringLength(ptr) == 0 ? ((std.ElementType*)((byte*)_This + 108)) : ptr;
		}
		return (std.ElementType*)((byte*)_This + 140);
	}

	/// <summary>
	/// Floating counterpart of GetActiveHelpContextId: id 168, 200 or 136 by the same length
	/// checks.
	/// </summary>
	internal unsafe static uint GetFloatingHelpContextId(CmxuHelpInfo* _This)
	{
		if (StdWStringLength((std.ElementType*)((byte*)_This + 140)) != 0)
		{
			return (uint)(*(int*)((byte*)_This + 168));
		}
		return (uint)((StdWStringLength((std.ElementType*)((byte*)_This + 172)) == 0) ? (*(int*)((byte*)_This + 136)) : (*(int*)((byte*)_This + 200)));
	}

	/// <summary>
	/// Converts the point in place to client coordinates of the window whose HWND is at CWnd offset
	/// 32.
	/// </summary>
	internal unsafe static void MapPointToClient(CWnd* _This, tagPOINT* lpPoint)
	{
		ScreenToClient((HWND__*)(*(int*)((byte*)_This + 32)), lpPoint);
	}

	/// <summary>
	/// A null BSTR counts as length 0 without a call to SysStringLen, which reads the length from
	/// the BSTR's prefix.
	/// </summary>
	internal unsafe static uint GetBStrLength(CniBStr* _This)
	{
		uint result2;
		if (*(int*)_This == 0)
		{
			result2 = 0u;
		}
		else
		{
			uint result = SysStringLen(*(int*)_This);
			result2 = result;
		}
		return result2;
	}

	/// <summary>
	/// Reads one int32 from the stream handle at offset 4 in the byte order stored at offset 24,
	/// then returns the stream so reads can be chained.
	/// </summary>
	internal unsafe static CniInStream* ReadLongStream(CniInStream* _This, int* piStart)
	{
		ReadStreamInt32(*(int*)((byte*)_This + 4), (CniStreamBase.ByteOrder)(*(int*)((byte*)_This + 24)), piStart);
		return _This;
	}

	/// <summary>
	/// Same read as ReadLongStream, into piEnd.
	/// </summary>
	internal unsafe static CniInStream* ReadStreamValue(CniInStream* _This, int* piEnd)
	{
		ReadStreamInt32(*(int*)((byte*)_This + 4), (CniStreamBase.ByteOrder)(*(int*)((byte*)_This + 24)), piEnd);
		return _This;
	}

	/// <summary>
	/// CniRect keeps left, top, right and bottom as ints at 0, 4, 8 and 12, the same order as RECT.
	/// </summary>
	internal unsafe static CniRect* CopyRect(CniRect* _This, tagRECT* other)
	{
		*(int*)_This = other->left;
		*(int*)((byte*)_This + 4) = other->top;
		*(int*)((byte*)_This + 8) = other->right;
		*(int*)((byte*)_This + 12) = other->bottom;
		return _This;
	}

	/// <summary>
	/// Shifts both corners by the size (cx at 0, cy at 4): (10,20,30,40) offset by (5,-2) becomes
	/// (15,18,35,38), so width and height stay the same.
	/// </summary>
	internal unsafe static void OffsetRect(CniRect* _This, CniSize* offset)
	{
		int num = *(int*)((byte*)offset + 4);
		int num2 = *(int*)offset;
		*(int*)_This = *(int*)_This + num2;
		*(int*)((byte*)_This + 4) = *(int*)((byte*)_This + 4) + num;
		*(int*)((byte*)_This + 8) = *(int*)((byte*)_This + 8) + num2;
		*(int*)((byte*)_This + 12) = *(int*)((byte*)_This + 12) + num;
	}

	internal unsafe static void OffsetRect(CniRect* _This, int cx, int cy)
	{
		*(int*)_This = *(int*)_This + cx;
		*(int*)((byte*)_This + 4) = *(int*)((byte*)_This + 4) + cy;
		*(int*)((byte*)_This + 8) = *(int*)((byte*)_This + 8) + cx;
		*(int*)((byte*)_This + 12) = *(int*)((byte*)_This + 12) + cy;
	}

	/// <summary>
	/// True as soon as any of the four edges differs; false only when all four match.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsRectDifferent(CniRect* _This, CniRect* rhs)
	{
		int num;
		if (!(*(int*)_This != *(int*)rhs) && *(int*)((byte*)_This + 4) == *(int*)((byte*)rhs + 4) && *(int*)((byte*)_This + 8) == *(int*)((byte*)rhs + 8) && *(int*)((byte*)_This + 12) == *(int*)((byte*)rhs + 12))
		{
			num = 0;
		}
		else
		{
			num = 1;
		}
		return (byte)num != 0;
	}

	internal unsafe static AFX_MSGMAP* GetExplorerMessageMap(CmxuExplorerFrame* _This)
	{
		return GetExplorerThisMessageMap();
	}

	/// <summary>
	/// Does nothing without an explorer frame window; PostMessageW returns without waiting, so the
	/// refresh is handled later on the frame's thread.
	/// </summary>
	internal unsafe static void PostRefreshMessage()
	{
		HWND__* ptr = (HWND__*)GetExplorerFrameHwnd();
		if (ptr != null)
		{
			PostMessageW(ptr, 1134u, 0u, 0);
		}
	}

	/// <summary>
	/// SendMessageW returns only after the frame has handled the message, so the pointer passed as
	/// lParam only has to stay valid for this call.
	/// </summary>
	internal unsafe static void SendActiveItem(ImxItemUI** activeItem)
	{
		HWND__* ptr = (HWND__*)GetExplorerFrameHwnd();
		if (ptr != null)
		{
			SendMessageW(ptr, 1130u, 0u, (int)activeItem);
		}
	}

	internal unsafe static void FreeItemViewInfo(CmxuExplorerFrame.ItemViewInfo* _This)
	{
		NIIMCleanup((NiimGuid*)_This);
	}

	/// <summary>
	/// Both handlers return a constant and ignore their arguments.
	/// </summary>
	internal unsafe static int OnQueryZero(CmxuExplorerFrame* _This, uint nChar, int nRepCtn)
	{
		return 0;
	}

	internal unsafe static int OnQueryOne(CmxuExplorerFrame* _This, uint nChar, int nRepCtn)
	{
		return 1;
	}

	/// <summary>
	/// The HWND at offset 32 is read before WindowDetach so WindowAttachHandle can bind the same
	/// window to this object again.
	/// </summary>
	internal unsafe static void OnExplorerRefresh(CmxuExplorerFrame* _This, object sender, EventArgs args)
	{
		HWND__* ptr = *(HWND__**)((byte*)_This + 32);
		WindowDetach((CWnd*)_This);
		WindowAttachHandle((CWnd*)_This, ptr);
	}

	/// <summary>
	/// Window enumeration callback: windows on the calling thread get the broadcast synchronously,
	/// windows of other threads get it posted so this thread never waits on them, and lParam
	/// travels as wParam. Returning 1 keeps the enumeration going.
	/// </summary>
	internal unsafe static int EnumWindowPostMessage(HWND__* wnd, int lParam)
	{
		if (GetWindowThreadProcessId(wnd, null) == GetCurrentThreadId())
		{
			SendMessageW(wnd, BroadcastMessage, (uint)lParam, 0);
		}
		else
		{
			PostMessageW(wnd, BroadcastMessage, (uint)lParam, 0);
		}
		return 1;
	}

	/// <summary>
	/// Records this frame's HWND in ActivatedFrameWindow before default processing, then closes the
	/// explorer control's menus and passes back the default result.
	/// </summary>
	internal unsafe static int OnMouseActivate(CmxuExplorerFrame* _This, CWnd* pDesktopWnd, uint nHitTest, uint message)
	{
		ActivatedFrameWindow = *(int*)((byte*)_This + 32);
		int result = WindowDefault((CWnd*)_This);
		GetExplorerControl(_This).CloseMenus();
		return result;
	}

	internal unsafe static void OnSizeExplorer(CmxuExplorerFrame* _This, uint nType, int cx, int cy)
	{
		WindowDefault((CWnd*)_This);
	}

	/// <summary>
	/// Returns null when byte 448 is set; otherwise reads a handle 52 bytes before _This, so _This
	/// has to point inside a larger object that keeps the handle there.
	/// </summary>
	internal unsafe static HWND__* GetParentHwnd(CmxuExplorerFrame* _This)
	{
		return (*((byte*)_This + 448) != 0) ? ((HWND__*)null) : (*(HWND__**)((byte*)_This - 52));
	}

	internal unsafe static void ClearExplorerFlags(CmxuExplorerFrame* _This)
	{
		*((sbyte*)_This + 451) = 0;
		*((sbyte*)_This + 741) = 0;
	}

	/// <summary>
	/// Without a frame window returns HResultFailed; otherwise 1 when the frame answers message
	/// 1141 with 0, and 0 for any other answer.
	/// </summary>
	internal unsafe static int IsMenuHidden()
	{
		HWND__* hWnd = (HWND__*)GetExplorerFrameHwnd();
		if (hWnd == null)
		{
			return HResultFailed;
		}
		return (SendMessageW(hWnd, 1141u, 0u, 0) == 0) ? 1 : 0;
	}

	internal unsafe static int IsMenuShownStatus(CmxuExplorerFrame* _This, uint nChar, int nRepCtn)
	{
		return GetExplorerControl(_This).IsMenuShown() ? 1 : 0;
	}

	internal unsafe static int OnEraseBackground(CmxuExplorerFrame* _This, CDC* pDC)
	{
		return 0;
	}

	/// <summary>
	/// Routes pretranslation to the explorer frame. Without a frame PretranslateExplorerMessage
	/// still runs, with a null frame. From another thread only messages 256 and 260 whose wParam is
	/// not a lead byte are forwarded, and every other message returns false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool PretranslateMessage(tagMSG* msg)
	{
		CmxuExplorerFrame.PretranslateMsgInfo* ptr = (CmxuExplorerFrame.PretranslateMsgInfo*)null;
		HWND__* hWnd = (HWND__*)GetExplorerFrameHwnd();
		if (hWnd == null)
		{
			return PretranslateExplorerMessage(null, msg, false);
		}
		if (GetWindowThreadProcessId(hWnd, null) != GetCurrentThreadId())
		{
			uint message = (uint)(*(int*)((byte*)msg + 4));
			if (message == 256 || message == 260)
			{
				if (isleadbyte(*(int*)((byte*)msg + 8)) == 0)
				{
					// The 16-byte block holds the message pointer (0), an auto-reset, initially
					// unsignaled event (4), the handled flag defaulting to true (8) and a
					// reference count of 2 (12), one reference for this thread and one for the
					// posted message.
					ptr = (CmxuExplorerFrame.PretranslateMsgInfo*)@new(16u);
					*(int*)ptr = (int)msg;
					CmxuExplorerFrame.PretranslateMsgInfo* ptr2 = (CmxuExplorerFrame.PretranslateMsgInfo*)((byte*)ptr + 4);
					*(int*)ptr2 = (int)CreateEventW(null, 0, 0, null);
					*(sbyte*)((byte*)ptr + 8) = 1;
					CmxuExplorerFrame.PretranslateMsgInfo* ptr3 = (CmxuExplorerFrame.PretranslateMsgInfo*)((byte*)ptr + 12);
					*(int*)ptr3 = 2;
					PostMessageW(hWnd, 1135u, 0u, (int)ptr);
					// Waits at most 500 ms; the handled flag is read as it stands afterwards,
					// still its default true if nothing wrote it.
					NiMsgWaitForObjects2((void**)ptr2, 1u, 500u);
					bool handled = *((byte*)ptr + 8) != 0;
					// Whichever side brings the count to zero closes the event and frees the
					// block, so after a timeout the block outlives this call until the other
					// reference is released.
					if (InterlockedDecrement((int*)ptr3) == 0)
					{
						CloseHandle((void*)(*(int*)ptr2));
						delete(ptr);
					}
					return handled;
				}
			}
			return false;
		}
		// On the frame's own thread pretranslation is skipped while the explorer control shows a
		// menu; the null check comes first because there may be no control.
		CWnd* ptr4 = GetWindowFromHandle(hWnd);
		bool result;
		if (GetExplorerControl((CmxuExplorerFrame*)ptr4) != null && GetExplorerControl((CmxuExplorerFrame*)ptr4).IsMenuShown())
		{
			result = false;
		}
		else
		{
			result = PretranslateExplorerMessage((CmxuExplorerFrame*)ptr4, msg, false);
		}
		return result;
	}

	/// <summary>
	/// Same menu check as the same-thread path of PretranslateMessage, with onlyThisThread passed
	/// through.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool PretranslateMessageFiltered(CmxuExplorerFrame* _This, tagMSG* msg, [MarshalAs(UnmanagedType.U1)] bool onlyThisThread)
	{
		if (GetExplorerControl(_This) != null && GetExplorerControl(_This).IsMenuShown())
		{
			return false;
		}
		return PretranslateExplorerMessage(_This, msg, onlyThisThread);
	}

	/// <summary>
	/// After default processing, clears bit 0x100 of the flags int at offset 24 of WINDOWPOS and
	/// keeps all other flags.
	/// </summary>
	internal unsafe static void OnWindowPosChanging(CmxuExplorerFrame* _This, tagWINDOWPOS* lpwndpos)
	{
		WindowDefault((CWnd*)_This);
		*(int*)((byte*)lpwndpos + 24) = *(int*)((byte*)lpwndpos + 24) & -257;
	}

	/// <summary>
	/// Returns the constant 4, independent of the frame.
	/// </summary>
	internal unsafe static uint GetDefaultFlags(CmxuExplorerFrame* _This)
	{
		return 4u;
	}
}
