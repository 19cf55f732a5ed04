/*
 * Tests the explorer frame, its ExplorerControl and its window, created in the constructor with a
 * fresh thread object. The wrapped window procedure records each WM_COMMAND wParam in cmds before
 * the original procedure handles it. Dispose destroys the frame through the thread object. Frame
 * functions called with a null frame act on the current frame, and several return E_FAIL (E) for
 * an unknown view or a call from another thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static Module1;

// Each test has a current explorer frame on its thread; cmds: its WM_COMMANDs.
[Collection("Explorer")]
public unsafe class ExplorerTests : IDisposable
{
	const int E = unchecked((int)0x80004005);
	/// <summary>
	/// The flag at byte 84 and the delegate map at byte 96 of this object are used by later tests.
	/// </summary>
	readonly CmxuExplorerThread* t = (CmxuExplorerThread*)@new(104);
	readonly CmxuExplorerFrame* f;
	readonly HWND__* h;
	readonly ExplorerControl c;
	readonly List<uint> cmds = new List<uint>();

	public ExplorerTests()
	{
		f = CreateExplorerFrame(t);
		h = GetExplorerFrameHwnd();
		c = GetExplorerControl(f);
		Win32Window w = GetWindow(h);
		var proc = w.WndProc;
		w.WndProc = (m, wp, lp) => { if (m == 0x111) cmds.Add(wp); return proc(m, wp, lp); };
	}

	public void Dispose() => DestroyExplorerFrame(t);

	static void Run(ThreadStart a)
	{
		var th = new Thread(a);
		th.Start();
		th.Join();
	}

	/// <summary>
	/// Views are identified here only by Instance.
	/// </summary>
	static _mxViewID V(int n) => new _mxViewID { Instance = n };

	/// <summary>
	/// Fills the first three ints of an MSG: hwnd, message and wParam.
	/// </summary>
	static tagMSG* Key(HWND__* w, int message, Keys key)
	{
		int* m = (int*)@new(28);
		(m[0], m[1], m[2]) = ((int)w, message, (int)key);
		return (tagMSG*)m;
	}

	[Fact]
	public void Views()
	{
		ViewInfo a = c.AddView(ToNETmxViewID(V(1)), "A"), b = c.AddView(ToNETmxViewID(V(2)), "B");
		ExplorerFrameHideView(null, V(1));
		ExplorerFramePinView(null, V(2), 0);
		// Hiding view 1 clears its Visible flag; pinning view 2 with 0 unpins it.
		Assert.Equal((false, true, true, false), (a.Visible, a.Pinned, b.Visible, b.Pinned));
		ExplorerFramePinView(null, V(2), 1);
		// Unknown view 3 gives E; view 2 is accepted.
		Assert.Equal((E, 0), (ExplorerFrameSetViewOptions(V(3), 0, 0, 0), ExplorerFrameSetViewOptions(V(2), 0, 1, 0)));
		// Options (0,1,0) allow floating only; b stays pinned from the earlier call.
		Assert.Equal((false, true, false, true), (b.CanClose, b.CanFloat, b.CanPin, b.Pinned));
	}

	[Fact]
	public void CanClosePanesOnFrameThread()
	{
		int other = 0;
		Run(() => other = ExplorerFrameSetCanClosePanes(1));
		// A call from another thread returns E and leaves the flag unchanged.
		Assert.Equal((E, false), (other, c.CanClosePanes));
		Assert.Equal((0, true), (ExplorerFrameSetCanClosePanes(1), c.CanClosePanes));
	}

	[Theory, InlineData(5, 0x1234, 0, 2), InlineData(1, 0, -1, 5)]
	public void ToolTip(int type, int icon, int index, int shownType)
	{
		fixed (char* title = "T")
		{
			ExplorerFrameShowToolTip(1, 3, 4, title, title, (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0031)type, (HICON__*)icon);
		}
		// With type 5 and an icon, image type 2 and index 0 are shown and one image is added; with
		// type 1 and no icon, image type 5 and index -1 are shown and the list stays empty.
		Assert.Equal((true, "T", shownType, index, index + 1), (c.ToolTipShown, c.ToolTipText, c.ToolTipImageType, c.ToolTipImageIndex, c.ImageList.Count));
		ExplorerFrameShowToolTip(0, 0, 0, null, null, 0, null);
		Assert.False(c.ToolTipShown);
	}

	[Fact]
	public void LayoutAndEvents()
	{
		ViewInfo a = c.AddView(default, "A"), b = c.AddView(default, "B");
		b.Pinned = false;
		*((byte*)f + 827) = 0;
		// With byte 827 of the frame cleared, a refresh lays nothing out: no batch completes and a
		// stays undocked.
		ExplorerFrameRefreshLayout(f);
		Assert.Equal((0, -1), (c.CompletedBatches, a.DockIndex));
		*((byte*)f + 827) = 1;
		HWND__* other = CreateWindowW("W", "", 0, null, 0, null);
		// Bringing the frame to top both raises it above other and runs one layout, which docks a
		// at 0 and tabs the unpinned b at 0.
		ExplorerFrameBringToTop(f);
		lock (windows) Assert.True(zOrder.IndexOf((int)h) < zOrder.IndexOf((int)other));
		DestroyWindow(other);
		Assert.Equal((1, 0, 0), (c.CompletedBatches, a.DockIndex, b.TabIndex));
		ExplorerFrameOnViewEvent(f, null, new EventArgsWithView { View = a });
		// A view event hides a and runs one more layout.
		Assert.Equal((2, false, -1), (c.CompletedBatches, a.Visible, a.DockIndex));
		ExplorerFrameOnViewEventForward(f, null, new EventArgsWithView { View = a });
		ExplorerFrameOnLayoutChanged(f, null, null);
		// The forwarded event and the layout change add one batch each and leave a docked and
		// active.
		Assert.Equal((4, 0, a), (c.CompletedBatches, a.DockIndex, c.ActiveView));
		ExplorerFrameOnToolSelected(f, new ToolInfo { CommandId = 7 }, null);
		// Selecting a tool sends WM_COMMAND with its command id.
		Assert.Equal(new[] { 7u }, cmds);
	}

	[Theory, InlineData(1, 0, true, true), InlineData(0, 1, false, true), InlineData(0, 1, true, false), InlineData(0, 0, false, false)]
	public void BusyCursor(int busy, int busyExceptWindow, bool allowed, bool wait)
	{
		(BusyCount, BusyExceptWindowCount) = (busy, busyExceptWindow);
		BusyExceptWindow = allowed ? h : null;
		currentCursor = null;
		// WM_SETCURSOR (0x20) with HTCLIENT in the low word and WM_MOUSEMOVE (0x200) in the high
		// word.
		int handled = SendMessageW(h, 0x20, (uint)h, 1 | 0x200 << 16);
		// Not busy, or over the allowed window: default handling sets the normal cursor.
		Assert.Equal((wait ? 1 : 0, (int)LoadCursorW(null, wait ? 32514 : 32512), busy + busyExceptWindow > 0), (handled, (int)currentCursor, ExplorerFrameIsBusy()));
		// The counts are static, so they are reset for later tests.
		BusyCount = BusyExceptWindowCount = 0;
	}

	[Fact]
	public void MessagesFromOtherThread()
	{
		// The second frame runs on its own thread, while the calls below are made from the test
		// thread.
		var et = StartExplorerThread();
		var ef = GetCurrentExplorerFrame();
		var ec = GetExplorerControl(ef);
		var eh = GetExplorerFrameHwnd();
		ec.Tools.Add(new ToolInfo { CommandId = 9, Shortcut = Keys.F5 });
		*(int*)((byte*)ef + 340) = 0x4242;
		int* item = (int*)@new(8);
		SendActiveItem((ImxItemUI**)item);
		ec.MenuShown = true;
		Assert.Equal((0x4242, 0), (*item, IsMenuHidden()));
		int activate = SendMessageW(eh, 0x21, 0, 0);
		// WM_MOUSEACTIVATE returns 1, hides the menu and records the frame window.
		Assert.Equal((1, 1, (int)eh), (activate, IsMenuHidden(), ActivatedFrameWindow));
		PostRefreshMessage();
		// The refresh is posted, so the test spins until that thread completes one layout.
		Assert.True(SpinWait.SpinUntil(() => ec.CompletedBatches == 1, 5000));
		int* pos = (int*)@new(28);
		pos[6] = 0x104;
		SendMessageW(eh, 0x46, 0, (int)pos);
		// After WM_WINDOWPOSCHANGING (0x46) the flags at int 6 change from 0x104 to 4, so bit
		// 0x100 is cleared.
		Assert.Equal(4, pos[6]);
		// F5 matches a tool shortcut and is consumed; F6 is not.
		Assert.True(PretranslateMessage(Key(eh, 256, Keys.F5)));
		Assert.False(PretranslateMessage(Key(eh, 256, Keys.F6)));
		Assert.Equal(0, StopExplorerThread(et));
		Assert.True(GetExplorerFrameHwnd() == null);
	}

	[Fact]
	public void EnumWindowSendOrPost()
	{
		var got = new List<uint>();
		HWND__* w = CreateWindowW("W", "", 0, null, 0, (m, wp, lp) => { if (m == BroadcastMessage) got.Add(wp); return 0; });
		EnumWindowPostMessage(w, 3);
		Run(() => EnumWindowPostMessage(w, 4));
		// The same-thread broadcast arrives at once, while the one from another thread is posted
		// and waits in the queue.
		Assert.Equal(new[] { 3u }, got);
		tagMSG* m = (tagMSG*)@new(28);
		while (got.Count < 2 && GetMessageW(m, null, 0, 0) != 0) DispatchMessageW(m);
		Assert.Equal(new[] { 3u, 4u }, got);
		DestroyWindow(w);
	}

	[Fact]
	public void RunInstanceFlag()
	{
		PostQuitMessage(7);
		*((byte*)t + 84) = 1;
		// With the flag at byte 84 set, RunInstance returns 0 and leaves the queued quit for the
		// next call, which returns its code 7.
		Assert.Equal(0, RunInstance(t));
		*((byte*)t + 84) = 0;
		Assert.Equal((7, 1), (RunInstance(t), CleanupThread(t)));
	}

	[Fact]
	public void FilterProxy()
	{
		c.Tools.Add(new ToolInfo { Shortcut = Keys.Alt | Keys.F });
		IntPtr hw = (IntPtr)CreateWindowW("Edit", "", 0, h, 1, null), key = (IntPtr)(int)Keys.F;
		// Alt+F is filtered as WM_SYSKEYDOWN (260) but not as WM_KEYDOWN (256), and it is not
		// filtered while the menu is shown.
		Assert.Equal((true, false), (c.PreFilterMessage(hw, 260, key, default), c.PreFilterMessage(hw, 256, key, default)));
		c.MenuShown = true;
		Assert.False(c.PreFilterMessage(hw, 260, key, default));
		var proxy = GetOrCreateDelegateProxy((msclr.delegate_map.@internal.fn*)*(int*)((byte*)t + 96), null);
		DestroyExplorerFrame(t);
		// Once the frame is destroyed, the proxy taken from the thread's delegate map throws
		// ArgumentNullException.
		Assert.Throws<ArgumentNullException>(() => proxy.OnFilterMsg(null, new MessageHandler()));
	}
}
