/*
 * The module's own notification dispatch and dialog openers.
 *
 * A dispatch is a notification kept as an object so that it can be copied and delivered later on
 * the dispatch window's thread: vtable +0, target (CmxuNotifyTarget*) +4, item id +12, then the
 * fields of its class. Each class's vtable is a heap block of 8-byte managed function pointers;
 * slot 0 is the class's delivery to its target (only the item-selected and the delayed-selected
 * classes have one, the others' slot is 0). The placement constructors get the item id and the
 * class's own fields only, so a clone (Create*Dispatch) has no target (+4 is 0): whoever queues
 * the clone sets +4 to the target it is meant for. The clone owns a copy of the item id and of
 * the help path.
 *
 * A notification target's vtable (at target +0) has the Notify* handlers that the deliveries
 * call: slot 0 NotifySelectionDelayed, slot 1 NotifyItemSelected.
 *
 * The dispatch window (CmxuDispatchWnd) is a hidden window whose message map delivers a dispatch
 * (InvokeDispatchMessage, the dispatch in lParam) and destroys and frees the window when its
 * reference count drops to zero (ReleaseDispatchMessage).
 *
 * Static state is made on first use: the stand-ins' own static fields may not be initialised yet
 * while this part's field initialisers run.
 */

internal static unsafe partial class Module1
{
	private static readonly int[] dispatchVtables = new int[10];
	private static int dispatchMessageMap, renameDialogMap, patentsDialogMap;

	internal static uint ReleaseDispatchMessage => RegisterWindowMessageW(nameof(ReleaseDispatchMessage));

	internal static uint InvokeDispatchMessage => RegisterWindowMessageW(nameof(InvokeDispatchMessage));

	// The common part of the placement constructors: the class's vtable, no target, a copy of the id.
	private static void ConstructDispatch(void* mem, int kind, nint deliver, NiimGuid* id)
	{
		lock (dispatchVtables)
		{
			if (dispatchVtables[kind] == 0)
			{
				nint* vtable = (nint*)@new(8u);
				vtable[0] = deliver;
				dispatchVtables[kind] = (int)vtable;
			}
		}
		*(int*)mem = dispatchVtables[kind];
		*(int*)((byte*)mem + 4) = 0;
		NIIMCopy((NiimGuid*)((byte*)mem + 12), id);
	}

	internal static CmxuNotifyTarget.NotifyAddItemDispatch* ConstructAddItemDispatch(CmxuNotifyTarget.NotifyAddItemDispatch* mem, NiimGuid* id)
	{
		ConstructDispatch(mem, 0, 0, id);
		return mem;
	}

	internal static CmxuNotifyTarget.NotifyRemoveItemDispatch* ConstructRemoveItemDispatch(CmxuNotifyTarget.NotifyRemoveItemDispatch* mem, NiimGuid* id)
	{
		ConstructDispatch(mem, 1, 0, id);
		return mem;
	}

	internal static CmxuNotifyTarget.NotifyRemovingItemDispatch* ConstructRemovingItemDispatch(CmxuNotifyTarget.NotifyRemovingItemDispatch* mem, NiimGuid* id)
	{
		ConstructDispatch(mem, 2, 0, id);
		return mem;
	}

	// The attribute array (+68) is the caller's; the dispatch keeps its address.
	internal static CmxuNotifyTarget.NotifyItemAttributeChangeDispatch* ConstructItemAttributeChangeDispatch(CmxuNotifyTarget.NotifyItemAttributeChangeDispatch* mem, NiimGuid* id, uint attrCount, int attributes)
	{
		ConstructDispatch(mem, 3, 0, id);
		*(uint*)((byte*)mem + 64) = attrCount;
		*(int*)((byte*)mem + 68) = attributes;
		return mem;
	}

	internal static CmxuNotifyTarget.NotifyItemSelectedDispatch* ConstructItemSelectedDispatch(CmxuNotifyTarget.NotifyItemSelectedDispatch* mem, NiimGuid* id, int context, bool immediate)
	{
		ConstructDispatch(mem, 4, (nint)(delegate*<CmxuNotifyTarget.NotifyItemSelectedDispatch*, void>)&InvokeItemSelectedDispatch, id);
		*(int*)((byte*)mem + 64) = context;
		*((byte*)mem + 68) = (byte)(immediate ? 1 : 0);
		return mem;
	}

	internal static CmxuNotifyTarget.NotifyDelayedSelectedDispatch* ConstructDelayedSelectedDispatch(CmxuNotifyTarget.NotifyDelayedSelectedDispatch* mem, NiimGuid* id, int context)
	{
		ConstructDispatch(mem, 5, (nint)(delegate*<CmxuNotifyTarget.NotifyDelayedSelectedDispatch*, void>)&DeliverDelayedSelected, id);
		*(int*)((byte*)mem + 64) = context;
		return mem;
	}

	internal static CmxuNotifyTarget.NotifyUpdateUIDispatch* ConstructUpdateUIDispatch(CmxuNotifyTarget.NotifyUpdateUIDispatch* mem, NiimGuid* id, uint a, int b, uint c)
	{
		ConstructDispatch(mem, 6, 0, id);
		*(uint*)((byte*)mem + 64) = a;
		*(uint*)((byte*)mem + 68) = c;
		*(int*)((byte*)mem + 72) = b;
		return mem;
	}

	internal static CmxuNotifyTarget.NotifyUpdateItemViewsDispatch* ConstructUpdateItemViewsDispatch(CmxuNotifyTarget.NotifyUpdateItemViewsDispatch* mem, NiimGuid* id, int activeViewsOnly, int asynchronous, uint msg, uint param1, uint param2)
	{
		ConstructDispatch(mem, 7, 0, id);
		*(int*)((byte*)mem + 64) = activeViewsOnly;
		*(int*)((byte*)mem + 68) = asynchronous;
		*(uint*)((byte*)mem + 72) = msg;
		*(uint*)((byte*)mem + 76) = param1;
		*(uint*)((byte*)mem + 80) = param2;
		return mem;
	}

	internal static CmxuNotifyTarget.NotifySetActiveHelpDispatch* ConstructSetActiveHelpDispatch(CmxuNotifyTarget.NotifySetActiveHelpDispatch* mem, NiimGuid* id, int context, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016 type, std.ElementType* helpPath, uint helpContextID)
	{
		ConstructDispatch(mem, 8, 0, id);
		*(int*)((byte*)mem + 64) = context;
		*(int*)((byte*)mem + 68) = (int)type;
		AssignStdWString((std.ElementType*)((byte*)mem + 72), helpPath);
		*(uint*)((byte*)mem + 100) = helpContextID;
		return mem;
	}

	internal static CmxuNotifyTarget.NotifySetActiveViewHelpDispatch* ConstructSetActiveViewHelpDispatch(CmxuNotifyTarget.NotifySetActiveViewHelpDispatch* mem, NiimGuid* id, _mxViewID viewID, HWND__* context, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016 type, std.ElementType* helpPath, uint helpContextID)
	{
		ConstructDispatch(mem, 9, 0, id);
		*(_mxViewID*)((byte*)mem + 64) = viewID;
		*(int*)((byte*)mem + 84) = (int)context;
		*(int*)((byte*)mem + 88) = (int)type;
		AssignStdWString((std.ElementType*)((byte*)mem + 92), helpPath);
		*(uint*)((byte*)mem + 120) = helpContextID;
		return mem;
	}

	/// <summary>
	/// Tells the target that the item was selected; an immediate selection also gets the delayed
	/// notification at once (immediateDelay true) instead of through a later delayed dispatch.
	/// </summary>
	internal static void DispatchItemSelected(CmxuNotifyTarget* t, NiimGuid* id, HWND__* context, bool immediate)
	{
		nint* vtable = (nint*)*(int*)t;
		((delegate*<CmxuNotifyTarget*, NiimGuid*, HWND__*, void>)vtable[1])(t, id, context);
		if (immediate)
		{
			((delegate*<CmxuNotifyTarget*, NiimGuid*, HWND__*, bool, void>)vtable[0])(t, id, context, true);
		}
	}

	// The delayed-selected class's delivery: the delay is over.
	internal static void DeliverDelayedSelected(CmxuNotifyTarget.NotifyDelayedSelectedDispatch* d)
	{
		CmxuNotifyTarget* t = (CmxuNotifyTarget*)*(int*)((byte*)d + 4);
		nint* vtable = (nint*)*(int*)t;
		((delegate*<CmxuNotifyTarget*, NiimGuid*, HWND__*, bool, void>)vtable[0])(t, (NiimGuid*)((byte*)d + 12), (HWND__*)*(int*)((byte*)d + 64), false);
	}

	/// <summary>Delivers the dispatch on the dispatch window's thread (sent there from another thread).</summary>
	internal static void InvokeDispatch(CmxuNotifyTarget.BaseDispatch* d, CmxuDispatchWnd* wnd)
	{
		SendMessageW((HWND__*)*(int*)((byte*)wnd + 32), InvokeDispatchMessage, 0u, (int)d);
	}

	/// <summary>The message map of the dispatch window (the view cache's window shares it).</summary>
	internal static AFX_MSGMAP* GetThisMessageMap()
	{
		lock (dispatchVtables)
		{
			if (dispatchMessageMap == 0)
			{
				dispatchMessageMap = (int)AfxMessageMap((InvokeDispatchMessage, (wnd, wParam, lParam) =>
				{
					nint deliver = *(nint*)*(int*)lParam;
					if (deliver != 0)
					{
						((delegate*<CmxuNotifyTarget.BaseDispatch*, void>)deliver)((CmxuNotifyTarget.BaseDispatch*)lParam);
					}
					return 1;
				}), (ReleaseDispatchMessage, (wnd, wParam, lParam) =>
				{
					DestroyWindow(*(HWND__**)((byte*)wnd + 32));
					delete((void*)wnd);
					return 0;
				}));
			}
			return (AFX_MSGMAP*)dispatchMessageMap;
		}
	}

	/// <summary>Creates a dispatch window on the calling thread, with one reference.</summary>
	internal static CmxuDispatchWnd* CreateDispatchWnd()
	{
		CmxuDispatchWnd* wnd = (CmxuDispatchWnd*)@new(128u);
		*(int*)((byte*)wnd + 124) = 1;
		AfxCreateWindow((CWnd*)wnd, GetMessageMap(wnd), new string(AfxRegisterWndClass(0u, null, null, null)), "", 0u, null, 0);
		return wnd;
	}

	/// <summary>Runs the rename dialog on the item's name: the edited name, or null when cancelled.</summary>
	internal static string RenameItemDialog(string name)
	{
		lock (dispatchVtables)
		{
			if (renameDialogMap == 0)
			{
				renameDialogMap = (int)AfxMessageMap((0x110u, (d, wParam, lParam) => RenameDialogInit((CmxuRenameItemDlg*)d)));
			}
		}
		CmxuRenameItemDlg* dlg = (CmxuRenameItemDlg*)@new(160u);
		ATL.AtlStringHandle* text = (ATL.AtlStringHandle*)((byte*)dlg + 116);
		fixed (char* chars = name)
		{
			AtlStringSet(text, chars);
		}
		int result = DialogDoModal((CDialog*)dlg, (AFX_MSGMAP*)renameDialogMap, (d, pDX) => RenameDialogDataExchange((CmxuRenameItemDlg*)d, (CDataExchange*)pDX), (11141, "Edit"));
		string edited = result == 1 ? new string(GetCharBufferData((ATL.AtlCharBuffer*)text)) : null;
		AtlStringSet(text, null);
		delete(dlg);
		return edited;
	}

	/// <summary>Runs the patents dialog; its result (IDOK 1, IDCANCEL 2).</summary>
	internal static int PatentsDialog()
	{
		lock (dispatchVtables)
		{
			if (patentsDialogMap == 0)
			{
				patentsDialogMap = (int)AfxMessageMap((0x110u, (d, wParam, lParam) => OnInitDialog((CmxuPatentsDlg*)d)));
			}
		}
		CmxuPatentsDlg* dlg = (CmxuPatentsDlg*)@new(160u);
		int result = DialogDoModal((CDialog*)dlg, (AFX_MSGMAP*)patentsDialogMap, (d, pDX) => DoDataExchange((CmxuPatentsDlg*)d, (CDataExchange*)pDX), (11068, "Static"));
		delete(dlg);
		return result;
	}

	/// <summary>Shows the text of the string resource in the patents dialog's control (CString::LoadString).</summary>
	internal static void ShowPatentsText(CmxuPatentsDlg* dlg, int resourceId)
	{
		for (int size = 256; ; size *= 2)
		{
			char* buffer = (char*)@new((uint)size * 2u);
			int length = LoadStringW(AfxGetInstanceHandleHelper(), (uint)resourceId, buffer, size);
			if (length < size - 1)
			{
				WindowSetTitle((CWnd*)((byte*)dlg + 116), buffer);
				delete(buffer);
				return;
			}
			delete(buffer);
		}
	}
}
