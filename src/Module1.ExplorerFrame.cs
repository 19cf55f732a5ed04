/*
 * Handlers and entry points that the frame's message map, its control's events and the host call
 * for the explorer frame. Cursor, item and state queries are answered from frame fields and the
 * busy counters, and view and tool events are routed to the layout steps or to SelectTool. The
 * HRESULT operations act on the current frame's control, looking views up with FindView. Hide, pin
 * and tooltip calls return S_OK whether or not a frame or view is found, while SetViewOptions and
 * SetCanClosePanes return E_FAIL then. A layout rebuild runs only while the frame's created (+528)
 * and shown (+827) flags are both set.
 */
using System;

internal static unsafe partial class Module1
{
	private const int HResultOk = 0;
	private const int HResultNotImplemented = unchecked((int)0x80004001);
	private const int HResultFailed = unchecked((int)0x80004005);
	private const int WaitCursorId = 32514;
	/// <summary>
	/// With DUPLICATE_SAME_ACCESS the desired-access argument of 0 is ignored, and the duplicate
	/// gets the same access as the source handle.
	/// </summary>
	private const uint DuplicateSameAccess = 2u;

	/// <summary>
	/// Shows the wait cursor while the application is busy.
	/// </summary>
	internal static int ExplorerFrameOnSetCursor(CmxuExplorerFrame* frame, CWnd* window, uint hitTest, uint message)
	{
		// The wait cursor shows when BusyCount is positive, or when BusyExceptWindowCount is
		// positive and this frame is not the exempt window. For example, with counts 0 and 1 and
		// the frame's handle exempt, default handling runs. Returning 1 from WM_SETCURSOR stops
		// further cursor processing.
		if (BusyCount <= 0)
		{
			if (BusyExceptWindowCount <= 0 || new IntPtr(*(int*)((byte*)frame + 32)) == (IntPtr)BusyExceptWindow)
			{
				return WindowDefault((CWnd*)frame);
			}
		}
		SetCursor(LoadCursorW(null, (char*)WaitCursorId));
		return 1;
	}

	internal static int ExplorerFrameOnItemQuery(CmxuExplorerFrame* frame, uint wParam, int lParam)
	{
		// Frame +340 holds the active item. QueryActiveItem stores it in the slot at lParam when
		// lParam is non-zero, and the result is 1 only for a non-zero item.
		return QueryActiveItem(*(int*)((byte*)frame + 340), lParam) ? 1 : 0;
	}

	/// <summary>
	/// Hands out a duplicate of the current thread handle.
	/// </summary>
	internal static int ExplorerFrameOnGetThreadHandle(CmxuExplorerFrame* frame, uint wParam, int lParam)
	{
		void* process = GetCurrentProcess();
		// GetCurrentThread gives a pseudo-handle. Duplicating it into the slot at lParam gives a
		// real handle that works on other threads, and the receiver owns it and must close it.
		DuplicateHandle(process, GetCurrentThread(), process, (void**)lParam, 0u, 0, DuplicateSameAccess);
		return 1;
	}

	internal static int ExplorerFrameQueryState(CmxuExplorerFrame* frame)
	{
		return IsExplorerFrameUp(frame) ? 1 : 0;
	}

	internal static bool ExplorerFrameIsBusy()
	{
		return BusyCount > 0 || BusyExceptWindowCount > 0;
	}

	internal static void ExplorerFrameOnIgnoredEvent(CmxuExplorerFrame* frame, object sender, EventArgs args)
	{
	}

	internal static void ExplorerFrameOnIgnoredNotification(CmxuExplorerFrame* frame, object sender, EventArgs args)
	{
	}

	internal static void ExplorerFrameOnToolSelected(CmxuExplorerFrame* frame, object sender, EventArgs args)
	{
		// The sender must be a ToolInfo, or the cast throws. Its command goes to the frame window
		// as WM_COMMAND carrying the id's low 16 bits.
		ToolInfo tool = (ToolInfo)sender;
		SelectTool(*(int*)((byte*)frame + 32), tool);
	}

	internal static void ExplorerFrameBringToTop(CmxuExplorerFrame* frame)
	{
		WindowBringToTop((CWnd*)frame);
		ExplorerFrameRefreshLayout(frame);
	}

	internal static void ExplorerFrameOnViewEvent(CmxuExplorerFrame* frame, object sender, EventArgsWithView args)
	{
		OnViewClosed(frame, args.View);
	}

	internal static void ExplorerFrameOnLayoutChanged(CmxuExplorerFrame* frame, object sender, EventArgs args)
	{
		ExplorerFrameRefreshLayout(frame);
	}

	internal static void ExplorerFrameOnViewEventForward(CmxuExplorerFrame* frame, object sender, EventArgsWithView args)
	{
		OnViewActivated(frame, args.View);
	}

	/// <summary>
	/// Rebuilds the explorer layout inside a single batch of changes.
	/// </summary>
	internal static void ExplorerFrameRefreshLayout(CmxuExplorerFrame* frame)
	{
		// The three steps run in one Layout batch, each rebuilding its indexes in list order. For
		// example, with A pinned and visible, B auto-hidden and visible, and C pinned but hidden,
		// A gets dock 0, B gets tab 0, and every other index is -1.
		if (*(int*)((byte*)frame + 528) != 0 && *((byte*)frame + 827) != 0)
		{
			GetExplorerControl(frame).BeginChanges(BeginChangeType.Layout);
			DockPinnedViews(frame);
			TabAutoHiddenViews(frame);
			ShowCloseButtons(frame);
			GetExplorerControl(frame).EndChanges(BeginChangeType.Layout);
		}
	}

	internal static int ExplorerFrameShowView(int show, _mxViewID viewID)
	{
		return HResultNotImplemented;
	}

	internal static int ExplorerFrameSetCanClosePanes(int canClose)
	{
		HWND__* handle = GetExplorerFrameHwnd();
		// This works only on the frame's own thread; a call from any other thread gets E_FAIL.
		if (GetWindowThreadProcessId(handle, null) == GetCurrentThreadId())
		{
			CmxuExplorerFrame* frame = (CmxuExplorerFrame*)GetWindowFromHandle(handle);
			if (frame != null)
			{
				GetExplorerControl(frame).CanClosePanes = canClose != 0;
				return HResultOk;
			}
		}
		return HResultFailed;
	}

	internal static int ExplorerFrameHideView(NiimGuid* itemID, _mxViewID viewID)
	{
		ViewInfo view = null;
		CmxuExplorerFrame* frame = GetCurrentExplorerFrame();
		if (frame != null && GetExplorerControl(frame).FindView(ToNETmxViewID(viewID), out view))
		{
			GetExplorerControl(frame).HideView(view);
		}
		return HResultOk;
	}

	internal static int ExplorerFramePinView(NiimGuid* itemID, _mxViewID viewID, int pin)
	{
		ViewInfo view = null;
		CmxuExplorerFrame* frame = GetCurrentExplorerFrame();
		if (frame != null && GetExplorerControl(frame).FindView(ToNETmxViewID(viewID), out view))
		{
			if (pin != 0)
			{
				GetExplorerControl(frame).PinView(view);
			}
			else
			{
				GetExplorerControl(frame).AutoHideView(view);
			}
		}
		return HResultOk;
	}

	internal static int ExplorerFrameShowToolTip(int show, int x, int y, char* title, char* text, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0031 type, HICON__* icon)
	{
		CmxuExplorerFrame* frame = GetCurrentExplorerFrame();
		if (frame != null)
		{
			if (show != 0)
			{
				// Only the icon type adds the icon to the control's image list; other types pass
				// index -1.
				int imageIndex = -1;
				if (type == __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0031.mxImageType_Icon)
				{
					IntPtr iconHandle = new IntPtr((void*)icon);
					imageIndex = SharedImageList.AddIcon(GetExplorerControl(frame).ImageList, iconHandle);
				}
				GetExplorerControl(frame).ShowToolTip(x, y, ToNETString(title), ToNETString(text), ImageTypeConvert(type), imageIndex);
			}
			else
			{
				GetExplorerControl(frame).HideToolTip();
			}
		}
		return HResultOk;
	}

	internal static int ExplorerFrameSetViewOptions(_mxViewID viewID, int canClose, int canFloat, int canPin)
	{
		ViewInfo view = null;
		CmxuExplorerFrame* frame = GetCurrentExplorerFrame();
		if (frame != null)
		{
			// No current frame and an unknown view both return E_FAIL; each non-zero flag becomes
			// true.
			if (!GetExplorerControl(frame).FindView(ToNETmxViewID(viewID), out view))
			{
				return HResultFailed;
			}
			GetExplorerControl(frame).UpdateViewOptions(view, canClose != 0, canFloat != 0, canPin != 0);
			return HResultOk;
		}
		return HResultFailed;
	}

	internal static void DestroyStatusBarTextInfo(CmxuExplorerFrame.StatusBarTextInfo* info)
	{
		NIIMCleanup((NiimGuid*)info);
	}
}
