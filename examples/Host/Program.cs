// The host program's part, and no more: load the module, start the application, run the splash
// screen, hand over to the explorer thread, call a few entry points on our own input, shut down.
using System;
using System.Diagnostics;
using HelpType = __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016;
using ImageType = __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0031;

internal static unsafe class Program
{
	private static int Main()
	{
		// Construct, guarded load and dispose run in that order on a 4-byte LanguageSupport block,
		// and only then are the load counters printed.
		LanguageSupport* load = (LanguageSupport*)Module1.@new(4u);
		Module1.ConstructLanguageSupport(load);
		Module1.RunGuardedLoad(load);
		Module1.DisposeLanguageSupport(load);
		Console.WriteLine($"load: users {Module1.UserCount}, DLL attached {Module1.afxDllAttached}/{Module1.afxRawDllAttached}, start-up pending {Module1.IsNativeStartupPending()}");

		CmxMaxApp* app = (CmxMaxApp*)Module1.@new(24u);
		uint* flags = (uint*)Module1.@new(4u);
		int* isMaxUI = (int*)Module1.@new(4u);
		// Each query's out-value is printed only when the query returns 0; any other result prints
		// 0 instead of whatever the out-block holds.
		Console.WriteLine($"start: 0x{Module1.MaxAppStart(app, 1u):x}, flags {(Module1.MaxAppGetFlags(app, flags) == 0 ? *flags : 0)}, " +
			$"UI {(Module1.MaxAppIsMaxUI(app, isMaxUI) == 0 ? *isMaxUI : 0)}");

		CWnd* main = (CWnd*)Module1.@new(40u);
		Module1.AfxCreateWindow(main, null, "Main", "Host", 0x10000000u, null, 0);
		var clock = Stopwatch.StartNew();
		CmxuSplashScreen* splash = Module1.ShowSplashScreen(main);
		tagMSG* msg = (tagMSG*)Module1.@new(28u);
		// GetMessageW returns 0 only for WM_QUIT, so this thread pumps the splash screen's
		// messages until something posts quit; the stopwatch started before the splash measures
		// how long that took.
		while (Module1.GetMessageW(msg, null, 0u, 0u) != 0)
		{
			Module1.DispatchMessageW(msg);
		}
		// The splash's window handle sits at its offset 32, and timer 200 is checked before the
		// window is destroyed, since destroying a window also ends its timers.
		Console.WriteLine($"splash: quit after {clock.ElapsedMilliseconds} ms, timer 200 " +
			(Module1.HasTimer(*(HWND__**)((byte*)splash + 32), 200u) ? "running" : "killed"));
		Module1.DestroyWindow(*(HWND__**)((byte*)splash + 32));

		// StartExplorerThread waits until the new thread has created the frame and made it
		// current, or throws if that failed, so GetCurrentExplorerFrame already yields that frame
		// here.
		CmxuExplorerThread* explorer = Module1.StartExplorerThread();
		ExplorerControl control = Module1.GetExplorerControl(Module1.GetCurrentExplorerFrame());
		_mxViewID data = new _mxViewID { Id = Guid.NewGuid() }, graph = new _mxViewID { Id = Guid.NewGuid() };
		control.AddView(Module1.ToNETmxViewID(data), "Data");
		control.AddView(Module1.ToNETmxViewID(graph), "Graph");
		Console.WriteLine($"explorer: {control}");
		Module1.ExplorerFrameHideView(null, data);
		Console.WriteLine($"hide Data: {control}");
		Module1.ExplorerFramePinView(null, data, 1);
		Module1.ExplorerFramePinView(null, graph, 0);
		Console.WriteLine($"pin Data, auto-hide Graph: {control}");
		// When FindView finds no view for this id, ExplorerFrameSetViewOptions returns 0x80004005
		// (E_FAIL), which the X8 format prints as 80004005.
		Console.WriteLine($"options of an unknown view: 0x{Module1.ExplorerFrameSetViewOptions(new _mxViewID { Instance = 9 }, 1, 0, 1):X8}");
		fixed (char* title = "Limit", text = "Value out of range")
		{
			// With mxImageType_Icon, the icon (the system arrow cursor, IDC_ARROW 32512) is added
			// to the control's image list and its index is passed on. The warning tooltip below
			// passes no icon and keeps image index -1.
			Module1.ExplorerFrameShowToolTip(1, 40, 60, title, text, ImageType.mxImageType_Icon, Module1.LoadCursorW(null, 32512));
			Console.WriteLine($"tooltip with icon: {control}");
			Module1.ExplorerFrameShowToolTip(1, 40, 80, title, text, ImageType.mxImageType_Warning, null);
			Console.WriteLine($"tooltip without icon: {control}");
		}
		// The refresh is only posted, so the wait polls for up to 5000 ms for a completed batch.
		// SpinUntil's result is not checked, and the layout line prints even after a timeout.
		Module1.PostRefreshMessage();
		System.Threading.SpinWait.SpinUntil(() => control.CompletedBatches > 0, 5000);
		Console.WriteLine($"layout: {control}");

		CmxuItemHelpWnd* help = Module1.CreateItemHelpWnd(*(HWND__**)((byte*)main + 32));
		CmxuHelpInfo* info = (CmxuHelpInfo*)((byte*)help + 140);
		ItemHolder* item = (ItemHolder*)Module1.@new(4u);
		*(int*)item = 1;
		Module1.UpdateHelpForItem(help, item);
		std.ElementType* page = (std.ElementType*)Module1.@new(28u);
		// Layout stays deferred while the three help entries change and resumes after the last
		// one; the one page string is overwritten before each setter call.
		Module1.SetLayoutDeferred(help, true);
		Module1.StdWStringFromString(page, "intro.htm");
		Module1.SetItemHelp(info, HelpType.mxHelpType_Active, page, 5u);
		Module1.StdWStringFromString(page, "steps.htm");
		Module1.SetItemHelpTopic(info, HelpType.mxHelpType_Active, page, 9u);
		Module1.StdWStringFromString(page, "float.htm");
		Module1.SetItemHelp(info, HelpType.mxHelpType_Floating, page, 3u);
		Module1.SetLayoutDeferred(help, false);
		Console.WriteLine($"help: active {Module1.StdWStringToString(Module1.GetActiveHelpInfo(info))} context {Module1.GetActiveHelpContextId(info)}, " +
			$"floating {Module1.StdWStringToString(Module1.GetFloatingHelpInfo(info))} context {Module1.GetFloatingHelpContextId(info)}");
		CniSplitterWnd* splitter = (CniSplitterWnd*)*(int*)((byte*)help + 116);
		// Reads the pane pointer stored at the given offset of the help window and that pane's
		// handle at +32, then reports the pane's text and whether WS_VISIBLE (0x10000000) is set.
		string Pane(int at)
		{
			Win32Window p = Module1.GetWindow(*(HWND__**)(*(int*)((byte*)help + at) + 32));
			return $"{p.Text} {((p.Style & 0x10000000u) != 0 ? "shown" : "hidden")}";
		}
		foreach (int at in new[] { 88, 104 })
		{
			Module1.UpdatePaneSelection(help, (CmxuItemHelpPane*)*(int*)((byte*)help + at));
			Console.WriteLine($"select pane +{at}: panes {Pane(88)}, {Pane(104)}; splitter visible {splitter->Visible[0]}/{splitter->Visible[1]}, sizes {splitter->Size[0]}/{splitter->Size[1]}");
		}

		// The helper thread drives the modal rename dialog, which blocks this thread. It polls
		// every 10 ms for the window with control id 11141, the edit that RenameItemDialog asks
		// DialogDoModal to create.
		new System.Threading.Thread(() =>
		{
			Win32Window edit = null;
			while (edit == null)
			{
				System.Threading.Thread.Sleep(10);
				lock (Module1.windows) foreach (Win32Window w in Module1.windows.Values) if (w.Id == 11141) edit = w;
			}
			Module1.SendMessageW((HWND__*)edit.Parent, 0u, 0u, 0); // returns once the dialog waits for input
			char* text = (char*)Module1.@new(14u);
			for (int i = 0; i < 6; i++) text[i] = "Step 2"[i];
			Module1.SendMessageW((HWND__*)edit.Handle, 0x0Cu, 0u, (int)text); // WM_SETTEXT: the user's typing
			// Posting IDOK makes DialogDoModal return 1, so RenameItemDialog reads back the text
			// set just before, and the rename line shows it rather than (cancelled).
			Module1.PostMessageW((HWND__*)edit.Parent, 0x111u, 1u, 0); // WM_COMMAND IDOK
		}).Start();
		Console.WriteLine($"rename: Step 1 -> {Module1.RenameItemDialog("Step 1") ?? "(cancelled)"}");
		var owner = new Microsoft.VisualC.MFC.CWin32Window(*(HWND__**)((byte*)main + 32));
		using (var form = new System.Windows.Forms.Form())
		{
			var timer = new System.Windows.Forms.Timer { Interval = 200 };
			// The timer starts only once the form is shown and closes it after 200 ms; a modal
			// form closed this way reports DialogResult.Cancel.
			timer.Tick += (s, e) => { timer.Stop(); form.Close(); };
			form.Shown += (s, e) => timer.Start();
			Console.WriteLine($"form: {form.ShowDialog(owner)}, owner given 0x{owner.Handle.ToInt64():x}, " +
				$"owner kept {(form.Owner == null ? "none" : "0x" + form.Owner.Handle.ToInt64().ToString("x"))}");
		}

		// Unless the thread's no-run flag is set, WM_QUIT with exit code 0 is posted to the frame;
		// the call then joins the thread and returns the value stored at the thread's offset 56.
		Console.WriteLine($"explorer thread stopped: exit code {Module1.StopExplorerThread(explorer)}");
		Module1.ShutdownApp(app);
		Console.WriteLine($"stop: application {(Module1.IsMxInitialized() ? "running" : "stopped")}");
		Module1.OnProcessExit(null, EventArgs.Empty);
		Console.WriteLine($"unload: users {Module1.UserCount}, DLL attached {Module1.afxDllAttached}/{Module1.afxRawDllAttached}, " +
			$"start-up pending {Module1.IsNativeStartupPending()}");
		return 0;
	}
}
