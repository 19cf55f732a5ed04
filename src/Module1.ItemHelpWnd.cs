/*
 * Item help: the help window (two panes in a splitter) and its help info. The pieces behind the
 * help handlers: creating the window, its message maps, the deferred update of the panes, the
 * splitter layout, the current item and clearing the help info.
 */
internal static unsafe partial class Module1
{
	private static AFX_MSGMAP* itemHelpMap, itemHelpPaneMap, itemHelpWndMap;

	/// <summary>
	/// Creates the docked help window: two panes (pane +88 shown, pane +104 shown once selected, each
	/// owned through pane +100) in a splitter (+116) that shares the height half and half.
	/// </summary>
	internal static CmxuItemHelpWnd* CreateItemHelpWnd(HWND__* parent)
	{
		CmxuItemHelpWnd* w = (CmxuItemHelpWnd*)@new((uint)sizeof(CmxuItemHelpWnd));
		HWND__* hWnd = AfxCreateWindow((CWnd*)w, GetWndMessageMap(w), "ItemHelpWnd", "", 0x50000000u, parent, 0);
		CniSplitterWnd* s = (CniSplitterWnd*)@new((uint)sizeof(CniSplitterWnd));
		for (int i = 0; i < 2; i++)
		{
			CmxuItemHelpPane* pane = (CmxuItemHelpPane*)@new((uint)sizeof(CmxuItemHelpPane));
			*(int*)((byte*)pane + 100) = (int)w;
			s->Window[i] = (int)AfxCreateWindow((CWnd*)pane, GetPaneMessageMap(pane), "ItemHelpPane", "", i == 0 ? 0x50000000u : 0x40000000u, hWnd, i + 1);
			s->Ratio[i] = 0.5;
			*(int*)((byte*)w + 88 + 16 * i) = (int)pane;
		}
		*(int*)((byte*)w + 116) = (int)s;
		*(double*)((byte*)w + 128) = 0.5;
		LayoutHelpPanes(w);
		return w;
	}

	// CmxuItemHelpBase's message map.
	internal static AFX_MSGMAP* GetItemHelpBaseThisMessageMap()
	{
		return itemHelpMap != null ? itemHelpMap : itemHelpMap = AfxMessageMap(
			(0x14u, (wnd, wParam, lParam) => OnEraseBackground((CmxuItemHelpBase*)wnd, CreateDcObject((HDC__*)wParam))),
			(0x4Eu, (wnd, wParam, lParam) =>
			{
				int result = 0;
				OnNotifyHelp((CmxuItemHelpBase*)wnd, (tagNMHDR*)lParam, &result);
				return result;
			}),
			(0x18u, (wnd, wParam, lParam) =>
			{
				OnShowWindowHelp((CmxuItemHelpBase*)wnd, (int)wParam, (uint)lParam);
				return 0;
			}),
			(0x08u, (wnd, wParam, lParam) =>
			{
				OnKillFocusHelp((CmxuItemHelpBase*)wnd, GetWindowFromHandle((HWND__*)wParam));
				return 0;
			}));
	}

	// CmxuItemHelpPane's message map: a notification from the pane selects it.
	internal static AFX_MSGMAP* GetItemHelpPaneThisMessageMap()
	{
		return itemHelpPaneMap != null ? itemHelpPaneMap : itemHelpPaneMap = AfxMessageMap((0x4Eu, (wnd, wParam, lParam) =>
		{
			int result = 0;
			OnNotifyPane((CmxuItemHelpPane*)wnd, (tagNMHDR*)lParam, &result);
			return result;
		}));
	}

	// CmxuItemHelpWnd's message map.
	internal static AFX_MSGMAP* GetItemHelpWndThisMessageMap()
	{
		return itemHelpWndMap != null ? itemHelpWndMap : itemHelpWndMap = AfxMessageMap(
			(0x05u, (wnd, wParam, lParam) =>
			{
				OnSizeHelpWnd((CmxuItemHelpWnd*)wnd, wParam, lParam & 0xFFFF, (lParam >> 16) & 0xFFFF);
				return 0;
			}),
			(0x14u, (wnd, wParam, lParam) => OnEraseHelpBackground((CmxuItemHelpWnd*)wnd, CreateDcObject((HDC__*)wParam))),
			(0x18u, (wnd, wParam, lParam) =>
			{
				OnShowHelpWnd((CmxuItemHelpWnd*)wnd, (int)wParam, (uint)lParam);
				return 0;
			}));
	}

	// CmxuItemHelpBase::OnDestroy: releases the HTML view the window holds.
	internal static void ReleaseHelpHtmlView(CmxuItemHelpBase* wnd)
	{
		void* view = (void*)*(int*)((byte*)wnd + 88);
		*(int*)((byte*)wnd + 88) = 0;
		delete(view);
	}

	// Deferred update, first step: the first pane shows the active help.
	internal static void ShowActiveHelp(CmxuItemHelpWnd* w)
	{
		ShowPaneHelp(*(int*)((byte*)w + 88), GetActiveHelpInfo((CmxuHelpInfo*)((byte*)w + 140)));
	}

	// Deferred update, second step: the second pane shows the floating help.
	internal static void ShowFloatingHelp(CmxuItemHelpWnd* w)
	{
		ShowPaneHelp(*(int*)((byte*)w + 104), GetFloatingHelpInfo((CmxuHelpInfo*)((byte*)w + 140)));
	}

	private static void ShowPaneHelp(int pane, std.ElementType* help)
	{
		SetWindowTextW((HWND__*)*(int*)(pane + 32), WStringChars(help));
	}

	// Layout: a selected pane (+96 first, +112 second) keeps its 27-pixel caption, otherwise the
	// panes share the splitter at its ratio. Nothing to lay out before the splitter exists.
	internal static void LayoutHelpPanes(CmxuItemHelpWnd* w)
	{
		CniSplitterWnd* s = (CniSplitterWnd*)*(int*)((byte*)w + 116);
		if (s == null)
		{
			return;
		}
		if (*((byte*)w + 96) != 0 || *((byte*)w + 112) != 0)
		{
			SplitterSetSize(s, (*((byte*)w + 112) != 0) ? 1 : 0, 27, true);
		}
		else
		{
			SplitterSetRatio(s, (HWND__*)*(int*)(*(int*)((byte*)w + 88) + 32), 100.0, SplitterGetRatio(s, 0), true);
		}
	}

	// Shows or hides a pane window (a CWnd* as a number): WS_VISIBLE, WM_SHOWWINDOW when it changes.
	internal static void ShowPaneWindow(long wnd, bool show, bool redraw)
	{
		Win32Window w = wnd == 0 ? null : GetWindow((HWND__*)*(int*)((byte*)wnd + 32));
		if (w == null)
		{
			return;
		}
		if (((w.Style & 0x10000000u) != 0) != show)
		{
			w.Style ^= 0x10000000u;
			SendMessageW((HWND__*)w.Handle, 0x18u, show ? 1u : 0u, 0);
		}
		if (show && redraw)
		{
			UpdateWindow((HWND__*)w.Handle);
		}
	}

	// Whether the item is the help window's current one; a new item becomes the current one.
	internal static bool IsCurrentItem(ItemHolder* current, int item)
	{
		if (*(int*)current == item)
		{
			return true;
		}
		*(int*)current = item;
		return false;
	}

	// Clears the help info: its six help strings, their context ids and flags.
	internal static void ClearHelpInfo(CmxuHelpInfo* h)
	{
		for (int i = 0; i < 6; i++)
		{
			int at = (i < 4) ? 36 * i : 140 + 32 * (i - 4);
			StdWStringFromString((std.ElementType*)((byte*)h + at), "");
			*(int*)((byte*)h + at + 28) = 0;
		}
		*((byte*)h + 32) = 0;
		*((byte*)h + 68) = 0;
		*((byte*)h + 69) = 0;
		*((byte*)h + 104) = 0;
	}
}
