/*
 * Stand-in for MFC and the MFC DLL start-up: CWnd objects bound to entries of the Win32 window
 * table through a handle map, message maps (a native block holding a GCHandle to the map's
 * entries, keyed by message), modal dialogs with child controls and data exchange, the thread
 * message loop, window classes, device-context wrappers and the DLL attach state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 40)] internal struct CWnd { } // m_hWnd at +32
[StructLayout(LayoutKind.Sequential, Size = 160)] internal struct CDialog { }
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct CDC { } // m_hDC at +4
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CDataExchange { } // save flag at +0, dialog at +4
[StructLayout(LayoutKind.Sequential, Size = 80)] internal struct CWinThread { } // main window at +28, current message at +48
[StructLayout(LayoutKind.Sequential, Size = 32)] internal struct CCriticalSection { }
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct CSingleLock { } // sync object at +0, acquired at +8
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct AFX_MSGMAP { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct PostDllMain { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct PostRawDllMain { }

/// <summary>A message-map entry's handler: the window object, wParam and lParam.</summary>
internal delegate int AfxMsgHandler(int wnd, uint wParam, int lParam);

internal static unsafe partial class Module1
{
	private static readonly Dictionary<int, int> afxHandleMap = new Dictionary<int, int>();
	private static readonly Dictionary<string, int> afxClasses = new Dictionary<string, int>();
	private static readonly Dictionary<int, int> afxDcMap = new Dictionary<int, int>();
	// Dialogs running modally: their data exchange and the result EndDialog sets.
	private static readonly Dictionary<int, Action<int, int>> afxDataExchange = new Dictionary<int, Action<int, int>>();
	private static readonly Dictionary<int, int> afxDialogResult = new Dictionary<int, int>();
	// The modal dialogs' window map: IDOK (which saves the controls first) and IDCANCEL end the dialog.
	private static AFX_MSGMAP* afxDialogCommandMap;
	internal static int afxDllAttached, afxRawDllAttached;
	// The message AfxWndProc is handling on this thread, for CWnd::Default.
	[ThreadStatic] private static (uint msg, uint wParam, int lParam) afxLastSentMsg;

	internal static AFX_MSGMAP* AfxMessageMap(params (uint message, AfxMsgHandler handler)[] entries)
	{
		var map = new Dictionary<uint, AfxMsgHandler>();
		foreach (var entry in entries) map[entry.message] = entry.handler;
		AFX_MSGMAP* block = (AFX_MSGMAP*)@new(4u);
		*(int*)block = (int)GCHandle.ToIntPtr(GCHandle.Alloc(map));
		return block;
	}

	internal static AfxMsgHandler AfxFindMessageEntry(AFX_MSGMAP* map, uint message)
	{
		var entries = (Dictionary<uint, AfxMsgHandler>)GCHandle.FromIntPtr(new IntPtr(*(int*)map)).Target;
		entries.TryGetValue(message, out AfxMsgHandler handler);
		return handler;
	}

	/// <summary>
	/// AfxWndProc: a message goes through the map's entry to the bound object, else to
	/// DefWindowProcW; WM_NCDESTROY, the last message, unbinds the object from the window.
	/// </summary>
	private static Func<uint, uint, int, int> AfxWndProc(int hWnd, AFX_MSGMAP* map) => (msg, wParam, lParam) =>
	{
		int obj;
		lock (afxHandleMap)
		{
			afxHandleMap.TryGetValue(hWnd, out obj);
			if (msg == 0x82u) afxHandleMap.Remove(hWnd);
		}
		if (msg == 0x82u && obj != 0) *(int*)(obj + 32) = 0;
		AfxMsgHandler handler = obj != 0 && map != null ? AfxFindMessageEntry(map, msg) : null;
		if (handler == null) return DefWindowProcW((HWND__*)hWnd, msg, wParam, lParam);
		var previous = afxLastSentMsg;
		afxLastSentMsg = (msg, wParam, lParam);
		try { return handler(obj, wParam, lParam); }
		finally { afxLastSentMsg = previous; }
	};

	/// <summary>CWnd::CreateEx: a window-table entry whose messages go through the map to the object.</summary>
	internal static HWND__* AfxCreateWindow(CWnd* wnd, AFX_MSGMAP* map, string className, string text, uint style, HWND__* parent, int id)
	{
		HWND__* hWnd = CreateWindowW(className, text, style, parent, id, null);
		GetWindow(hWnd).WndProc = AfxWndProc((int)hWnd, map);
		WindowAttachHandle(wnd, hWnd);
		return hWnd;
	}

	internal static void AfxThrowMemoryException() => throw new OutOfMemoryException();

	/// <summary>Registers (once) a window class for these attributes and returns its generated name.</summary>
	internal static char* AfxRegisterWndClass(uint classStyle, HICON__* hCursor, void* hbrBackground, HICON__* hIcon)
	{
		string name = $"Afx:{classStyle:x}:{(int)hCursor:x}:{(int)hbrBackground:x}:{(int)hIcon:x}";
		lock (afxClasses)
		{
			if (!afxClasses.TryGetValue(name, out int text))
			{
				text = (int)@new((uint)(name.Length + 1) * 2);
				fixed (char* s = name) Buffer.MemoryCopy(s, (void*)text, name.Length * 2, name.Length * 2);
				afxClasses[name] = text;
			}
			return (char*)text;
		}
	}

	internal static int AfxIsModuleDll() => typeof(Module1).Assembly.EntryPoint == null ? 1 : 0;

	internal static HINSTANCE__* AfxGetInstanceHandleHelper() => (HINSTANCE__*)Marshal.GetHINSTANCE(typeof(Module1).Module);

	/// <summary>Reason 1 attaches the module state, reason 0 detaches it.</summary>
	internal static int InternalDllMain(HINSTANCE__* hInst, uint reason, void* reserved)
	{
		afxDllAttached += reason == 1 ? 1 : reason == 0 && afxDllAttached > 0 ? -1 : 0;
		return 1;
	}

	internal static int RawDllMain(HINSTANCE__* hInst, uint reason, void* reserved)
	{
		afxRawDllAttached += reason == 1 ? 1 : reason == 0 && afxRawDllAttached > 0 ? -1 : 0;
		return 1;
	}

	/// <summary>Subclasses the dialog's control with this id and binds the member window to it.</summary>
	internal static void DDX_Control(CDataExchange* pDX, int nIDC, CWnd* rControl)
	{
		if (*(int*)((byte*)rControl + 32) == 0)
		{
			HWND__* control = GetDlgItem(*(HWND__**)(*(int*)((byte*)pDX + 4) + 32), nIDC);
			Win32Window w = GetWindow(control);
			if (w.WndProc == null) w.WndProc = AfxWndProc((int)control, null);
			WindowAttachHandle(rControl, control);
		}
	}

	/// <summary>Moves text between the control and the CString: into the CString when saving.</summary>
	internal static void DDX_Text(CDataExchange* pDX, int nIDC, ATL.AtlStringHandle* value)
	{
		HWND__* control = GetDlgItem(*(HWND__**)(*(int*)((byte*)pDX + 4) + 32), nIDC);
		if (*(int*)pDX != 0)
		{
			fixed (char* text = GetWindow(control).Text) AtlStringSet(value, text);
		}
		else
		{
			SetWindowTextW(control, GetCharBufferData((ATL.AtlCharBuffer*)value));
		}
	}

	internal static void UpdateData(CDialog* dlg, bool save)
	{
		CDataExchange* pDX = (CDataExchange*)@new(8u);
		*(int*)pDX = save ? 1 : 0;
		*(int*)((byte*)pDX + 4) = (int)dlg;
		Action<int, int> exchange;
		lock (afxDataExchange) afxDataExchange.TryGetValue(*(int*)((byte*)dlg + 32), out exchange);
		exchange?.Invoke((int)dlg, (int)pDX);
		delete(pDX);
	}

	/// <summary>CDialog::OnInitDialog: loads the controls from the dialog's members.</summary>
	internal static int DialogOnInitDialog(CDialog* dlg)
	{
		UpdateData(dlg, false);
		return 1;
	}

	internal static void EndDialog(CDialog* dlg, int result)
	{
		lock (afxDialogResult) afxDialogResult[*(int*)((byte*)dlg + 32)] = result;
		PostMessageW(*(HWND__**)((byte*)dlg + 32), 0u, 0u, 0);
	}

	/// <summary>
	/// CDialog::DoModal: creates the dialog and its controls, sends WM_INITDIALOG, runs a message
	/// loop until EndDialog (IDOK saves the controls into the members first) and returns the result.
	/// </summary>
	internal static int DialogDoModal(CDialog* dlg, AFX_MSGMAP* map, Action<int, int> dataExchange, params (int id, string className)[] controls)
	{
		lock (afxDialogResult)
		{
			if (afxDialogCommandMap == null)
			{
				afxDialogCommandMap = AfxMessageMap((0x111u, (d, wParam, lParam) =>
				{
					if (wParam == 1) UpdateData((CDialog*)d, true);
					if (wParam == 1 || wParam == 2) EndDialog((CDialog*)d, (int)wParam);
					return 0;
				}));
			}
		}
		HWND__* hDlg = AfxCreateWindow((CWnd*)dlg, afxDialogCommandMap, "#32770", "", 0u, null, 0);
		lock (afxDataExchange) afxDataExchange[(int)hDlg] = dataExchange;
		foreach (var control in controls) CreateWindowW(control.className, "", 0x50000000u, hDlg, control.id, null);
		AfxMsgHandler init = AfxFindMessageEntry(map, 0x110u);
		init?.Invoke((int)dlg, 0u, 0);
		tagMSG* msg = (tagMSG*)@new(28u);
		int result;
		while (true)
		{
			lock (afxDialogResult)
			{
				if (afxDialogResult.TryGetValue((int)hDlg, out result)) break;
			}
			if (GetMessageW(msg, null, 0u, 0u) == 0) { result = -1; break; }
			DispatchMessageW(msg);
		}
		delete(msg);
		lock (afxDialogResult) afxDialogResult.Remove((int)hDlg);
		lock (afxDataExchange) afxDataExchange.Remove((int)hDlg);
		DestroyWindow(hDlg);
		return result;
	}

	/// <summary>CWnd::PreCreateWindow: a window without a class gets the default one.</summary>
	internal static int WindowPreCreateWindow(CWnd* wnd, tagCREATESTRUCTW* cs)
	{
		if (*(int*)((byte*)cs + 40) == 0)
		{
			*(int*)((byte*)cs + 40) = (int)AfxRegisterWndClass(0u, null, null, null);
		}
		return 1;
	}

	/// <summary>CWnd::SetWindowPos; the insert-after window is given by its handle.</summary>
	internal static int WindowSetPos(CWnd* wnd, CWnd* insertAfter, int x, int y, int cx, int cy, uint flags)
	{
		Win32Window w = GetWindow(*(HWND__**)((byte*)wnd + 32));
		if (w == null) return 0;
		if ((flags & 2u) == 0) { w.X = x; w.Y = y; }
		if ((flags & 1u) == 0) { w.Width = cx; w.Height = cy; }
		if ((flags & 4u) == 0)
		{
			lock (windows)
			{
				zOrder.Remove(w.Handle);
				int after = zOrder.IndexOf((int)insertAfter);
				zOrder.Insert(after + 1, w.Handle);
			}
		}
		return 1;
	}

	internal static void WindowSetTitle(CWnd* wnd, char* text) => SetWindowTextW(*(HWND__**)((byte*)wnd + 32), text);

	/// <summary>CWnd::Default: the message being handled goes to DefWindowProcW.</summary>
	internal static int WindowDefault(CWnd* wnd)
	{
		return DefWindowProcW(*(HWND__**)((byte*)wnd + 32), afxLastSentMsg.msg, afxLastSentMsg.wParam, afxLastSentMsg.lParam);
	}

	internal static void WindowBringToTop(CWnd* wnd)
	{
		int hWnd = *(int*)((byte*)wnd + 32);
		lock (windows)
		{
			if (zOrder.Remove(hWnd)) zOrder.Insert(0, hWnd);
		}
	}

	/// <summary>CWnd::Detach: unbinds and returns the window handle.</summary>
	internal static HWND__* WindowDetach(CWnd* wnd)
	{
		HWND__* hWnd = *(HWND__**)((byte*)wnd + 32);
		lock (afxHandleMap) afxHandleMap.Remove((int)hWnd);
		*(int*)((byte*)wnd + 32) = 0;
		return hWnd;
	}

	/// <summary>CWnd::Attach: binds the object to the window handle.</summary>
	internal static int WindowAttachHandle(CWnd* wnd, HWND__* hWnd)
	{
		if (hWnd == null) return 0;
		lock (afxHandleMap) afxHandleMap[(int)hWnd] = (int)wnd;
		*(int*)((byte*)wnd + 32) = (int)hWnd;
		return 1;
	}

	/// <summary>CWnd::FromHandle: the bound object, or a new one bound to the handle.</summary>
	internal static CWnd* GetWindowFromHandle(HWND__* hWnd)
	{
		if (GetWindow(hWnd) == null) return null;
		lock (afxHandleMap)
		{
			if (afxHandleMap.TryGetValue((int)hWnd, out int wnd)) return (CWnd*)wnd;
		}
		CWnd* temporary = (CWnd*)@new(40u);
		WindowAttachHandle(temporary, hWnd);
		return temporary;
	}

	/// <summary>CDC::FromHandle: one wrapper object per device-context handle.</summary>
	internal static CDC* CreateDcObject(HDC__* hdc)
	{
		lock (afxDcMap)
		{
			if (!afxDcMap.TryGetValue((int)hdc, out int dc))
			{
				afxDcMap[(int)hdc] = dc = (int)@new(12u);
				*(int*)(dc + 4) = (int)hdc;
			}
			return (CDC*)dc;
		}
	}

	internal static int SingleLockUnlock(CSingleLock* lk)
	{
		if (*(int*)((byte*)lk + 8) != 0)
		{
			CriticalSectionUnlock(*(CCriticalSection**)lk);
			*(int*)((byte*)lk + 8) = 0;
		}
		return 1;
	}

	/// <summary>CWinThread::Run: the thread's message loop; returns the WM_QUIT exit code.</summary>
	internal static int ThreadRun(CWinThread* t)
	{
		tagMSG* msg = (tagMSG*)((byte*)t + 48);
		while (GetMessageW(msg, null, 0u, 0u) != 0)
		{
			DispatchMessageW(msg);
		}
		return *(int*)((byte*)msg + 8);
	}

	/// <summary>CWinThread::ExitInstance: the exit code of the last message loop.</summary>
	internal static int ThreadExitInstance(CWinThread* t) => *(int*)((byte*)t + 56);
}
