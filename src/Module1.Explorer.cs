/*
 * The module's own explorer code: the current frame and its control, the frame's message map,
 * layout steps, view and tool events, pre-translation of keystrokes (a tool's shortcut selects
 * the tool), the delegate-map sink, the busy state, and the explorer thread that creates the
 * frame, runs its message loop and destroys it.
 * Explorer thread (104 bytes): main window (the frame) +28, thread handle +40, current message
 * +48 (its wParam, the exit code, +56), no-run flag +84, delegate map (msclr fn*) +96.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

internal static unsafe partial class Module1
{
	// Busy counters and the window that stays usable while busy.
	internal static int BusyCount, BusyExceptWindowCount;
	internal static HWND__* BusyExceptWindow;
	// Frame window saved on mouse activation.
	internal static int ActivatedFrameWindow;
	private static uint broadcastMessage;
	private static volatile CmxuExplorerFrame* currentFrame;
	private static AFX_MSGMAP* explorerMessageMap;
	private static readonly object explorerMapLock = new object();

	/// <summary>The message the module broadcasts to its windows (registered on first use).</summary>
	internal static uint BroadcastMessage => broadcastMessage != 0 ? broadcastMessage : broadcastMessage = RegisterWindowMessageW(nameof(BroadcastMessage));

	internal static HWND__* GetExplorerFrameHwnd()
	{
		CmxuExplorerFrame* frame = currentFrame;
		return frame == null ? null : (HWND__*)*(int*)((byte*)frame + 32);
	}

	internal static CmxuExplorerFrame* GetCurrentExplorerFrame() => currentFrame;

	internal static ExplorerControl GetExplorerControl(CmxuExplorerFrame* frame)
	{
		int handle = frame == null ? 0 : *(int*)((byte*)frame + 600);
		return handle == 0 ? null : (ExplorerControl)GCHandle.FromIntPtr(new IntPtr(handle)).Target;
	}

	internal static AFX_MSGMAP* GetExplorerThisMessageMap()
	{
		lock (explorerMapLock)
		{
			if (explorerMessageMap == null)
			{
				explorerMessageMap = AfxMessageMap(
					(0x20u, (f, w, l) => ExplorerFrameOnSetCursor((CmxuExplorerFrame*)f, GetWindowFromHandle((HWND__*)w), (uint)l & 0xFFFFu, (uint)l >> 16)),
					(0x21u, (f, w, l) => OnMouseActivate((CmxuExplorerFrame*)f, GetWindowFromHandle((HWND__*)w), (uint)l & 0xFFFFu, (uint)l >> 16)),
					(0x05u, (f, w, l) => { OnSizeExplorer((CmxuExplorerFrame*)f, w, l & 0xFFFF, (int)((uint)l >> 16)); return 0; }),
					(0x14u, (f, w, l) => OnEraseBackground((CmxuExplorerFrame*)f, CreateDcObject((HDC__*)w))),
					(0x46u, (f, w, l) => { OnWindowPosChanging((CmxuExplorerFrame*)f, (tagWINDOWPOS*)l); return 0; }),
					(1130u, (f, w, l) => ExplorerFrameOnItemQuery((CmxuExplorerFrame*)f, w, l)),
					(1141u, (f, w, l) => IsMenuShownStatus((CmxuExplorerFrame*)f, w, l)),
					(1134u, (f, w, l) => { ExplorerFrameRefreshLayout((CmxuExplorerFrame*)f); return 0; }),
					(1135u, (f, w, l) => ExplorerFrameOnPretranslate((CmxuExplorerFrame*)f, w, l)));
			}
			return explorerMessageMap;
		}
	}

	/// <summary>
	/// Message 1135: pre-translates another thread's message on the frame's thread. lParam is a
	/// PretranslateMsgInfo the sender and this handler share; the last one to let go frees it.
	/// </summary>
	internal static int ExplorerFrameOnPretranslate(CmxuExplorerFrame* frame, uint wParam, int lParam)
	{
		byte* info = (byte*)lParam;
		info[8] = (byte)(PretranslateExplorerMessage(frame, (tagMSG*)*(int*)info, false) ? 1 : 0);
		SetEvent((void*)*(int*)(info + 4));
		if (InterlockedDecrement((int*)(info + 12)) == 0)
		{
			CloseHandle((void*)*(int*)(info + 4));
			delete(info);
		}
		return 0;
	}

	// Layout step 1: the visible pinned views are docked in list order.
	internal static void DockPinnedViews(CmxuExplorerFrame* frame)
	{
		int dock = 0;
		foreach (ViewInfo view in GetExplorerControl(frame).Views)
		{
			view.DockIndex = view.Visible && view.Pinned ? dock++ : -1;
		}
	}

	// Layout step 2: the visible auto-hidden views get tabs in list order.
	internal static void TabAutoHiddenViews(CmxuExplorerFrame* frame)
	{
		int tab = 0;
		foreach (ViewInfo view in GetExplorerControl(frame).Views)
		{
			view.TabIndex = view.Visible && !view.Pinned ? tab++ : -1;
		}
	}

	// Layout step 3: a visible view shows a close button when panes may close and the view allows it.
	internal static void ShowCloseButtons(CmxuExplorerFrame* frame)
	{
		ExplorerControl control = GetExplorerControl(frame);
		foreach (ViewInfo view in control.Views)
		{
			view.CloseButton = view.Visible && control.CanClosePanes && view.CanClose;
		}
	}

	// The user closed a view in the control.
	internal static void OnViewClosed(CmxuExplorerFrame* frame, ViewInfo view)
	{
		GetExplorerControl(frame).HideView(view);
		ExplorerFrameRefreshLayout(frame);
	}

	// The user activated a view in the control: it becomes the active one and is shown.
	internal static void OnViewActivated(CmxuExplorerFrame* frame, ViewInfo view)
	{
		ExplorerControl control = GetExplorerControl(frame);
		control.ActiveView = view;
		view.Visible = true;
		ExplorerFrameRefreshLayout(frame);
	}

	// A tool was selected: its command goes to the frame window.
	internal static void SelectTool(int hWnd, ToolInfo tool)
	{
		SendMessageW((HWND__*)hWnd, 0x111u, (uint)tool.CommandId & 0xFFFFu, 0);
	}

	// Item query: the active item goes to the ImxItemUI* slot at lParam.
	internal static bool QueryActiveItem(int obj, int lParam)
	{
		if (lParam != 0)
		{
			*(int*)lParam = obj;
		}
		return obj != 0;
	}

	// Whether the frame is up: created, shown and its window alive.
	internal static bool IsExplorerFrameUp(CmxuExplorerFrame* frame)
	{
		return *(int*)((byte*)frame + 528) != 0 && *((byte*)frame + 827) != 0 && GetWindow((HWND__*)*(int*)((byte*)frame + 32)) != null;
	}

	/// <summary>
	/// Core pre-translation: a key press (WM_KEYDOWN, or WM_SYSKEYDOWN with Alt) aimed at the frame
	/// or one of its child windows that is a tool's shortcut selects the tool and is handled.
	/// </summary>
	internal static bool PretranslateExplorerMessage(CmxuExplorerFrame* frame, tagMSG* msg, bool onlyThisThread)
	{
		if (frame == null)
		{
			return false;
		}
		uint message = *(uint*)((byte*)msg + 4);
		if (message != 256u && message != 260u)
		{
			return false;
		}
		int frameWnd = *(int*)((byte*)frame + 32);
		HWND__* target = (HWND__*)*(int*)msg;
		Win32Window w = GetWindow(target);
		while (w != null && w.Handle != frameWnd)
		{
			w = GetWindow((HWND__*)w.Parent);
		}
		if (w == null || (onlyThisThread && GetWindowThreadProcessId(target, null) != GetCurrentThreadId()))
		{
			return false;
		}
		Keys key = (Keys)(*(int*)((byte*)msg + 8) & 0xFFFF) | (message == 260u ? Keys.Alt : Keys.None);
		foreach (ToolInfo tool in GetExplorerControl(frame).Tools)
		{
			if (tool.Shortcut == key)
			{
				SelectTool(frameWnd, tool);
				return true;
			}
		}
		return false;
	}

	/// <summary>Delegate-map sink of the control's message filter: pre-translates on the thread's frame.</summary>
	internal static void OnExplorerThreadFilterMsg(CmxuExplorerThread* thread, object mgr, MessageHandler handler)
	{
		CmxuExplorerFrame* frame = AsExplorerFrame((CWnd*)*(int*)((byte*)thread + 28));
		if (frame == null)
		{
			handler.Handled = false;
			return;
		}
		tagMSG* msg = (tagMSG*)@new(28u);
		*(int*)msg = (int)handler.HWnd;
		*(int*)((byte*)msg + 4) = handler.Msg;
		*(int*)((byte*)msg + 8) = (int)handler.WParam;
		*(int*)((byte*)msg + 12) = (int)handler.LParam;
		try
		{
			handler.Handled = PretranslateMessageFiltered(frame, msg, true);
		}
		finally
		{
			delete(msg);
		}
	}

	internal static string ToNETString(char* s) => s == null ? null : new string(s);

	internal static ViewId ToNETmxViewID(_mxViewID id) => new ViewId(id.Id, id.Instance);

	/// <summary>
	/// Creates the explorer frame on the calling thread as the thread object's main window: its
	/// window, its control, and the delegate map whose proxy filters the control's messages. The
	/// frame becomes the current one.
	/// </summary>
	internal static CmxuExplorerFrame* CreateExplorerFrame(CmxuExplorerThread* thread)
	{
		CmxuExplorerFrame* frame = (CmxuExplorerFrame*)@new((uint)sizeof(CmxuExplorerFrame));
		var control = new ExplorerControl();
		*(int*)((byte*)frame + 600) = (int)GCHandle.ToIntPtr(GCHandle.Alloc(control));
		AfxCreateWindow((CWnd*)frame, GetExplorerThisMessageMap(), "CmxuExplorerFrame", "Explorer", 0x10CF0000u, null, 0);
		*(int*)((byte*)frame + 528) = 1;
		*((byte*)frame + 827) = 1;
		*(int*)((byte*)thread + 28) = (int)frame;
		var map = (msclr.delegate_map.@internal.fn*)@new(8u);
		*(int*)((byte*)map + 4) = (int)GCHandle.ToIntPtr(GCHandle.Alloc(null));
		*(int*)((byte*)thread + 96) = (int)map;
		control.FilterMessage += GetOrCreateDelegateProxy(map, thread).OnFilterMsg;
		currentFrame = frame;
		return frame;
	}

	/// <summary>Destroys the thread's frame: detaches the proxy, frees the map and the control, destroys the window.</summary>
	internal static void DestroyExplorerFrame(CmxuExplorerThread* thread)
	{
		CmxuExplorerFrame* frame = AsExplorerFrame((CWnd*)*(int*)((byte*)thread + 28));
		if (frame == null)
		{
			return;
		}
		if (currentFrame == frame)
		{
			currentFrame = null;
		}
		var map = (msclr.delegate_map.@internal.fn*)*(int*)((byte*)thread + 96);
		GCHandle proxyHandle = GCHandle.FromIntPtr(new IntPtr(*(int*)((byte*)map + 4)));
		var proxy = (CmxuExplorerThread.delegate_proxy_type)proxyHandle.Target;
		GetExplorerControl(frame).FilterMessage -= proxy.OnFilterMsg;
		proxy.detach();
		proxyHandle.Free();
		delete(map);
		*(int*)((byte*)thread + 96) = 0;
		DestroyWindow((HWND__*)*(int*)((byte*)frame + 32));
		GCHandle.FromIntPtr(new IntPtr(*(int*)((byte*)frame + 600))).Free();
		*(int*)((byte*)thread + 28) = 0;
		delete(frame);
	}

	/// <summary>
	/// Starts the explorer thread: it creates the frame, signals, runs the message loop (unless the
	/// no-run flag is set), cleans up and destroys the frame. Returns once the frame exists.
	/// </summary>
	internal static CmxuExplorerThread* StartExplorerThread()
	{
		CmxuExplorerThread* thread = (CmxuExplorerThread*)@new(104u);
		int t = (int)thread;
		var started = new ManualResetEventSlim();
		Exception failure = null;
		var worker = new Thread(() =>
		{
			CmxuExplorerThread* self = (CmxuExplorerThread*)t;
			OleInitialize(null);
			try
			{
				CreateExplorerFrame(self);
			}
			catch (Exception e)
			{
				failure = e;
				return;
			}
			finally
			{
				started.Set();
			}
			RunInstance(self);
			CleanupThread(self);
			DestroyExplorerFrame(self);
		}) { IsBackground = true, Name = "Explorer" };
		*(int*)((byte*)thread + 40) = (int)AddKernelHandle(worker);
		worker.Start();
		started.Wait();
		if (failure != null)
		{
			worker.Join();
			CloseHandle((void*)*(int*)((byte*)thread + 40));
			delete(thread);
			throw new InvalidOperationException("The explorer frame could not be created.", failure);
		}
		return thread;
	}

	/// <summary>Ends the explorer thread's message loop, waits for the thread and frees it; the loop's exit code.</summary>
	internal static int StopExplorerThread(CmxuExplorerThread* thread, int exitCode = 0)
	{
		// Without the no-run flag the loop keeps the frame alive until it gets WM_QUIT.
		CWnd* main = (CWnd*)*(int*)((byte*)thread + 28);
		if (*((byte*)thread + 84) == 0 && main != null)
		{
			PostMessageW((HWND__*)*(int*)((byte*)main + 32), WM_QUIT, (uint)exitCode, 0);
		}
		((Thread)GetKernelObject((void*)*(int*)((byte*)thread + 40))).Join();
		CloseHandle((void*)*(int*)((byte*)thread + 40));
		int result = *(int*)((byte*)thread + 56);
		delete(thread);
		return result;
	}
}
