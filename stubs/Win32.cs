/*
 * Stand-in for the Win32 API (user32, kernel32, ole32): a window table whose windows belong to
 * the thread that made them, per-thread message queues that GetMessageW drains, timers that post
 * WM_TIMER, kernel handles (events, duplicated thread handles), critical sections on Monitor,
 * cursors, focus and OLE initialisation counts. Window and kernel handles are small numbers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

/// <summary>
/// Imitates Win32 with shared tables. Windows belong to the thread that made them, and a message
/// sent from another thread goes through that thread's queue. GetMessageW drains the queue, and
/// timers post WM_TIMER into it.
/// </summary>
public struct HWND__ { }
internal struct HICON__ { }
internal struct HINSTANCE__ { }
internal struct HDC__ { }
internal struct _GUID { public uint Data1; public ushort Data2, Data3; public ulong Data4; }
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct _RTL_CRITICAL_SECTION { }
[StructLayout(LayoutKind.Sequential, Size = 48)] internal struct tagCREATESTRUCTW { }
[StructLayout(LayoutKind.Sequential, Size = 28)] internal struct tagMSG { }
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct tagNMHDR { }
internal struct tagPOINT { public int x, y; }
internal struct tagRECT { public int left, top, right, bottom; }
[StructLayout(LayoutKind.Sequential, Size = 28)] internal struct tagWINDOWPOS { }

/// <summary>One entry of the window table.</summary>
internal sealed class Win32Window
{
	public int Handle, ThreadId, Parent, Id, X, Y, Width, Height, SelStart, SelEnd, Dc;
	public bool Enabled = true;
	public uint Style;
	public string ClassName = "", Text = "";
	/// <summary>Window procedure (message, wParam, lParam); null means default handling.</summary>
	public Func<uint, uint, int, int> WndProc;
}

internal static unsafe partial class Module1
{
	private sealed class QueuedMessage
	{
		public int Hwnd, LParam, Result;
		public uint Message, WParam;
		public ManualResetEventSlim Done; // set for a message sent from another thread
	}

	internal const uint WM_QUIT = 0x12, WM_TIMER = 0x113;
	internal static readonly Dictionary<int, Win32Window> windows = new Dictionary<int, Win32Window>();
	internal static readonly List<int> zOrder = new List<int>();
	private static readonly Dictionary<uint, LinkedList<QueuedMessage>> queues = new Dictionary<uint, LinkedList<QueuedMessage>>();
	private static readonly Dictionary<long, Timer> timers = new Dictionary<long, Timer>();
	private static readonly Dictionary<int, object> kernelHandles = new Dictionary<int, object>();
	private static readonly Dictionary<int, int> cursors = new Dictionary<int, int>();
	private static readonly Dictionary<string, uint> registeredMessages = new Dictionary<string, uint>();
	internal static readonly Dictionary<int, List<(tagRECT rect, int brush)>> dcFills = new Dictionary<int, List<(tagRECT, int)>>();
	private static int nextHandle = 0x100;
	internal static HICON__* currentCursor;
	internal static HWND__* focusWindow;
	[ThreadStatic] private static int oleInitCount;

	private static int NewHandle() => Interlocked.Add(ref nextHandle, 4);

	internal static Win32Window GetWindow(HWND__* hWnd)
	{
		lock (windows)
		{
			windows.TryGetValue((int)hWnd, out Win32Window w);
			return w;
		}
	}

	internal static HWND__* CreateWindowW(string className, string text, uint style, HWND__* parent, int id, Func<uint, uint, int, int> wndProc)
	{
		var w = new Win32Window { Handle = NewHandle(), ThreadId = (int)GetCurrentThreadId(), ClassName = className, Text = text ?? "", Style = style, Parent = (int)parent, Id = id, WndProc = wndProc };
		lock (windows)
		{
			windows[w.Handle] = w;
			zOrder.Insert(0, w.Handle);
		}
		return (HWND__*)w.Handle;
	}

	internal static int DestroyWindow(HWND__* hWnd)
	{
		Win32Window w = GetWindow(hWnd);
		if (w == null) return 0;
		SendMessageW(hWnd, 2u, 0u, 0); // WM_DESTROY
		var children = new List<int>();
		lock (windows)
		{
			foreach (Win32Window child in windows.Values)
			{
				if (child.Parent == w.Handle) children.Add(child.Handle);
			}
		}
		foreach (int child in children) DestroyWindow((HWND__*)child);
		SendMessageW(hWnd, 0x82u, 0u, 0); // WM_NCDESTROY, the window's last message
		var timerIds = new List<uint>();
		lock (timers)
		{
			foreach (long key in timers.Keys)
			{
				if ((int)(key >> 32) == w.Handle) timerIds.Add((uint)key);
			}
		}
		foreach (uint id in timerIds) KillTimer(hWnd, id);
		lock (windows)
		{
			windows.Remove(w.Handle);
			zOrder.Remove(w.Handle);
		}
		if (focusWindow == hWnd) focusWindow = null;
		return 1;
	}

	internal static HWND__* GetDlgItem(HWND__* parent, int id)
	{
		lock (windows)
		{
			foreach (Win32Window w in windows.Values)
			{
				if (w.Parent == (int)parent && w.Id == id) return (HWND__*)w.Handle;
			}
		}
		return null;
	}

	internal static uint RegisterWindowMessageW(string name)
	{
		lock (registeredMessages)
		{
			if (!registeredMessages.TryGetValue(name, out uint id))
			{
				registeredMessages[name] = id = 0xC000u + (uint)registeredMessages.Count;
			}
			return id;
		}
	}

	private static LinkedList<QueuedMessage> QueueOf(uint threadId)
	{
		lock (queues)
		{
			if (!queues.TryGetValue(threadId, out LinkedList<QueuedMessage> q)) queues[threadId] = q = new LinkedList<QueuedMessage>();
			return q;
		}
	}

	private static void Enqueue(uint threadId, QueuedMessage m)
	{
		LinkedList<QueuedMessage> q = QueueOf(threadId);
		lock (q)
		{
			q.AddLast(m);
			Monitor.PulseAll(q);
		}
	}

	private static int CallWindowProc(int hWnd, uint msg, uint wParam, int lParam)
	{
		Win32Window w = GetWindow((HWND__*)hWnd);
		if (w == null) return 0;
		return w.WndProc != null ? w.WndProc(msg, wParam, lParam) : DefWindowProcW((HWND__*)hWnd, msg, wParam, lParam);
	}

	/// <summary>Default handling: text messages, the cursor, mouse activation and the edit control's selection.</summary>
	internal static int DefWindowProcW(HWND__* hWnd, uint msg, uint wParam, int lParam)
	{
		Win32Window w = GetWindow(hWnd);
		if (w == null) return 0;
		switch (msg)
		{
			case 0x0C: // WM_SETTEXT
				w.Text = new string((char*)lParam);
				return 1;
			case 0x20: // WM_SETCURSOR: the arrow, the cursor this module's window classes register
				SetCursor(LoadCursorW(null, 32512));
				return 0;
			case 0x21: // WM_MOUSEACTIVATE: MA_ACTIVATE
				return 1;
			// EM_SETSEL is handled here for every window. In Windows, DefWindowProc leaves it to
			// the edit control.
			case 0xB1: // EM_SETSEL: -1 as the end selects to the end of the text
				w.SelStart = (int)wParam;
				w.SelEnd = lParam < 0 ? w.Text.Length : lParam;
				return 1;
		}
		return 0;
	}

	internal static int SendMessageW(HWND__* hWnd, uint msg, uint wParam, int lParam)
	{
		Win32Window w = GetWindow(hWnd);
		if (w == null) return 0;
		if ((uint)w.ThreadId == GetCurrentThreadId()) return CallWindowProc(w.Handle, msg, wParam, lParam);
		var m = new QueuedMessage { Hwnd = w.Handle, Message = msg, WParam = wParam, LParam = lParam, Done = new ManualResetEventSlim() };
		Enqueue((uint)w.ThreadId, m);
		// While waiting, messages sent to this thread are still handled, as Windows does.
		while (!m.Done.Wait(10))
		{
			HandleSentMessages();
		}
		return m.Result;
	}

	private static void HandleSentMessages()
	{
		LinkedList<QueuedMessage> q = QueueOf(GetCurrentThreadId());
		while (true)
		{
			QueuedMessage sent = null;
			lock (q)
			{
				for (LinkedListNode<QueuedMessage> n = q.First; n != null; n = n.Next)
				{
					if (n.Value.Done != null) { sent = n.Value; q.Remove(n); break; }
				}
			}
			if (sent == null) return;
			sent.Result = CallWindowProc(sent.Hwnd, sent.Message, sent.WParam, sent.LParam);
			sent.Done.Set();
		}
	}

	internal static int PostMessageW(HWND__* hWnd, uint msg, uint wParam, int lParam)
	{
		Win32Window w = GetWindow(hWnd);
		if (w == null) return 0;
		Enqueue((uint)w.ThreadId, new QueuedMessage { Hwnd = w.Handle, Message = msg, WParam = wParam, LParam = lParam });
		return 1;
	}

	internal static void PostQuitMessage(int exitCode)
	{
		// WM_QUIT joins the queue in order in this stub. Windows holds it back until no other
		// messages are waiting.
		Enqueue(GetCurrentThreadId(), new QueuedMessage { Message = WM_QUIT, WParam = (uint)exitCode });
	}

	/// <summary>Waits for the next posted message of this thread (handling sent ones meanwhile); 0 on WM_QUIT.</summary>
	internal static int GetMessageW(tagMSG* msg, HWND__* hWnd, uint filterMin, uint filterMax)
	{
		// The window and filter arguments are ignored here. Windows returns only messages that
		// match them.
		LinkedList<QueuedMessage> q = QueueOf(GetCurrentThreadId());
		while (true)
		{
			HandleSentMessages();
			lock (q)
			{
				if (q.Count > 0 && q.First.Value.Done == null)
				{
					QueuedMessage m = q.First.Value;
					q.RemoveFirst();
					int* p = (int*)msg;
					p[0] = m.Hwnd;
					p[1] = (int)m.Message;
					p[2] = (int)m.WParam;
					p[3] = m.LParam;
					p[4] = Environment.TickCount;
					return m.Message == WM_QUIT ? 0 : 1;
				}
				if (q.Count == 0) Monitor.Wait(q);
			}
		}
	}

	internal static int DispatchMessageW(tagMSG* msg)
	{
		int* p = (int*)msg;
		return CallWindowProc(p[0], (uint)p[1], (uint)p[2], p[3]);
	}

	internal static uint SetTimer(HWND__* hWnd, uint id, uint elapseMs, void* timerProc)
	{
		Win32Window w = GetWindow(hWnd);
		if (w == null) return 0;
		long key = TimerKey(hWnd, id);
		KillTimer(hWnd, id);
		// The timerProc argument is ignored in this stub. In Windows, a non-null timerProc is
		// called for each tick instead of the window procedure.
		Timer timer = null;
		timer = new Timer(_ =>
		{
			LinkedList<QueuedMessage> q = QueueOf((uint)w.ThreadId);
			// A tick is queued only while its timer is registered: KillTimer unregisters it under this lock before it purges the queue.
			lock (timers)
			{
				if (!timers.TryGetValue(key, out Timer current) || current != timer) return;
				// WM_TIMER is not queued twice for the same timer, as in Windows.
				lock (q) if (QueuedTick(q, w.Handle, id) != null) return;
				Enqueue((uint)w.ThreadId, new QueuedMessage { Hwnd = w.Handle, Message = WM_TIMER, WParam = id });
			}
		}, null, Timeout.Infinite, Timeout.Infinite);
		lock (timers) timers[key] = timer;
		timer.Change(elapseMs, elapseMs);
		return id;
	}

	internal static int KillTimer(HWND__* hWnd, uint id)
	{
		long key = TimerKey(hWnd, id);
		lock (timers)
		{
			if (!timers.TryGetValue(key, out Timer timer)) return 0;
			timer.Dispose();
			timers.Remove(key);
		}
		// A pending WM_TIMER is purged here. Windows' KillTimer leaves WM_TIMER messages that are
		// already posted in the queue.
		LinkedList<QueuedMessage> q = QueueOf(GetWindowThreadProcessId(hWnd, null));
		lock (q)
		{
			LinkedListNode<QueuedMessage> tick = QueuedTick(q, (int)hWnd, id);
			if (tick != null) q.Remove(tick);
		}
		return 1;
	}

	internal static bool HasTimer(HWND__* hWnd, uint id)
	{
		lock (timers) return timers.ContainsKey(TimerKey(hWnd, id));
	}

	// A timer is keyed by its window (high half) and its id (low half).
	private static long TimerKey(HWND__* hWnd, uint id) => ((long)(int)hWnd << 32) | id;

	// The WM_TIMER queued for a window's timer, if any: at most one is queued at a time.
	private static LinkedListNode<QueuedMessage> QueuedTick(LinkedList<QueuedMessage> q, int hWnd, uint id)
	{
		for (LinkedListNode<QueuedMessage> n = q.First; n != null; n = n.Next)
		{
			if (n.Value.Hwnd == hWnd && n.Value.Message == WM_TIMER && n.Value.WParam == id) return n;
		}
		return null;
	}

	internal static int IsWindowEnabled(HWND__* hWnd)
	{
		Win32Window w = GetWindow(hWnd);
		return w != null && w.Enabled ? 1 : 0;
	}

	/// <summary>Erases (WM_ERASEBKGND with the window's device context) and paints the window.</summary>
	internal static int UpdateWindow(HWND__* hWnd)
	{
		Win32Window w = GetWindow(hWnd);
		if (w == null) return 0;
		// WM_ERASEBKGND and WM_PAINT are always sent in this stub. Windows' UpdateWindow sends
		// WM_PAINT only when the update region is not empty.
		if (w.Dc == 0) w.Dc = NewHandle();
		SendMessageW(hWnd, 0x14u, (uint)w.Dc, 0);
		SendMessageW(hWnd, 0x0Fu, 0u, 0);
		return 1;
	}

	internal static int GetClientRect(HWND__* hWnd, tagRECT* rect)
	{
		Win32Window w = GetWindow(hWnd);
		if (w == null) return 0;
		*rect = new tagRECT { right = w.Width, bottom = w.Height };
		return 1;
	}

	/// <summary>Fills a rectangle of a device context; each context keeps its fills in order.</summary>
	internal static int FillRect(HDC__* hdc, tagRECT* rect, int brush)
	{
		lock (dcFills)
		{
			if (!dcFills.TryGetValue((int)hdc, out List<(tagRECT, int)> fills)) dcFills[(int)hdc] = fills = new List<(tagRECT, int)>();
			fills.Add((*rect, brush));
		}
		return 1;
	}

	internal static int ScreenToClient(HWND__* hWnd, tagPOINT* pt)
	{
		for (Win32Window w = GetWindow(hWnd); w != null; w = GetWindow((HWND__*)w.Parent))
		{
			pt->x -= w.X;
			pt->y -= w.Y;
		}
		return GetWindow(hWnd) != null ? 1 : 0;
	}

	internal static HWND__* SetFocus(HWND__* hWnd)
	{
		HWND__* previous = focusWindow;
		if (previous == hWnd) return previous;
		if (previous != null) SendMessageW(previous, 0x08u, (uint)hWnd, 0); // WM_KILLFOCUS
		focusWindow = hWnd;
		if (hWnd != null) SendMessageW(hWnd, 0x07u, (uint)previous, 0); // WM_SETFOCUS
		return previous;
	}

	internal static int SetWindowTextW(HWND__* hWnd, char* text) => SendMessageW(hWnd, 0x0Cu, 0u, (int)text);

	internal static uint GetWindowThreadProcessId(HWND__* hWnd, uint* lpdwProcessId)
	{
		Win32Window w = GetWindow(hWnd);
		if (w == null) return 0;
		if (lpdwProcessId != null) *lpdwProcessId = (uint)System.Diagnostics.Process.GetCurrentProcess().Id;
		return (uint)w.ThreadId;
	}

	/// <summary>
	/// Gives the managed thread id, unlike Windows, which gives the operating-system thread id.
	/// </summary>
	internal static uint GetCurrentThreadId() => (uint)Thread.CurrentThread.ManagedThreadId;

	internal static void* GetCurrentProcess() => (void*)-1;

	internal static void* GetCurrentThread() => (void*)-2;

	internal static void* AddKernelHandle(object o)
	{
		int h = NewHandle();
		lock (kernelHandles) kernelHandles[h] = o;
		return (void*)h;
	}

	internal static object GetKernelObject(void* h)
	{
		lock (kernelHandles)
		{
			kernelHandles.TryGetValue((int)h, out object o);
			return o;
		}
	}

	/// <summary>Duplicates the pseudo handle of the current thread (or a real handle) into a new handle.</summary>
	internal static int DuplicateHandle(void* hSrcProc, void* hSrc, void* hDstProc, void** lpDst, uint access, int inherit, uint options)
	{
		object o = hSrc == (void*)-2 ? Thread.CurrentThread : GetKernelObject(hSrc);
		if (o == null) return 0;
		*(int*)lpDst = (int)AddKernelHandle(o);
		return 1;
	}

	internal static int CloseHandle(void* h)
	{
		lock (kernelHandles)
		{
			if (!kernelHandles.TryGetValue((int)h, out object o)) return 0;
			(o as IDisposable)?.Dispose();
			kernelHandles.Remove((int)h);
			return 1;
		}
	}

	/// <summary>
	/// The name and security attributes are ignored, so no two calls share an event. In Windows,
	/// calls with the same name open one named event.
	/// </summary>
	internal static void* CreateEventW(void* lpAttrs, int manualReset, int initialState, char* name) =>
		AddKernelHandle(new EventWaitHandle(initialState != 0, manualReset != 0 ? EventResetMode.ManualReset : EventResetMode.AutoReset));

	internal static int SetEvent(void* h) => GetKernelObject(h) is EventWaitHandle e && e.Set() ? 1 : 0;

	internal static int InterlockedIncrement(int* addend) => Interlocked.Increment(ref *addend);

	internal static int InterlockedDecrement(int* addend) => Interlocked.Decrement(ref *addend);

	internal static int IsEqualGUID(_GUID* a, _GUID* b) => *(Guid*)a == *(Guid*)b ? 1 : 0;

	// A critical section: its first int is a GCHandle to the Monitor object.
	internal static void InitializeCriticalSection(_RTL_CRITICAL_SECTION* cs) =>
		*(int*)cs = (int)GCHandle.ToIntPtr(GCHandle.Alloc(new object()));

	internal static void EnterCriticalSection(_RTL_CRITICAL_SECTION* cs) =>
		Monitor.Enter(GCHandle.FromIntPtr(new IntPtr(*(int*)cs)).Target);

	internal static void LeaveCriticalSection(_RTL_CRITICAL_SECTION* cs) =>
		Monitor.Exit(GCHandle.FromIntPtr(new IntPtr(*(int*)cs)).Target);

	internal static HICON__* LoadCursorW(HINSTANCE__* hInst, int id)
	{
		lock (cursors)
		{
			if (!cursors.TryGetValue(id, out int h)) cursors[id] = h = NewHandle();
			return (HICON__*)h;
		}
	}

	internal static HICON__* LoadCursorW(HINSTANCE__* hInst, char* name) => LoadCursorW(hInst, (int)name);

	internal static HICON__* SetCursor(HICON__* hCursor)
	{
		HICON__* previous = currentCursor;
		currentCursor = hCursor;
		return previous;
	}

	/// <summary>S_OK for the first call on a thread, S_FALSE when OLE is already initialised.</summary>
	internal static int OleInitialize(void* pvReserved) => oleInitCount++ == 0 ? 0 : 1;

	internal static void OleUninitialize()
	{
		if (oleInitCount > 0) oleInitCount--;
	}
}
