// The host program's part, and no more: load the module, start the application, run the splash
// screen, hand over to the explorer thread, call a few entry points on our own input, shut down.
using System;
using System.Diagnostics;

internal static unsafe class Program
{
	private static int Main()
	{
		LanguageSupport* load = (LanguageSupport*)Module1.@new(4u);
		Module1.ConstructLanguageSupport(load);
		Module1.RunGuardedLoad(load);
		Console.WriteLine($"load: users {Module1.bxx}, start-up pending {Module1.IsNativeStartupPending()}");

		CmxMaxApp* app = (CmxMaxApp*)Module1.@new(24u);
		uint* flags = (uint*)Module1.@new(4u);
		int* isMaxUI = (int*)Module1.@new(4u);
		Console.WriteLine($"start: 0x{Module1.MaxAppStart(app, 1u):x}, flags {(Module1.MaxAppGetFlags(app, flags) == 0 ? *flags : 0)}, " +
			$"UI {(Module1.MaxAppIsMaxUI(app, isMaxUI) == 0 ? *isMaxUI : 0)}");

		CWnd* main = (CWnd*)Module1.@new(40u);
		Module1.AfxCreateWindow(main, null, "Main", "Host", 0x10000000u, null, 0);
		var clock = Stopwatch.StartNew();
		CmxuSplashScreen* splash = Module1.ShowSplashScreen(main);
		tagMSG* msg = (tagMSG*)Module1.@new(28u);
		while (Module1.GetMessageW(msg, null, 0u, 0u) != 0)
		{
			Module1.DispatchMessageW(msg);
		}
		Console.WriteLine($"splash: quit after {clock.ElapsedMilliseconds} ms, timer 200 " +
			(Module1.HasTimer(*(HWND__**)((byte*)splash + 32), 200u) ? "running" : "killed"));
		Module1.DestroyWindow(*(HWND__**)((byte*)splash + 32));

		// EXPLORER

		// HELP

		// DIALOGS

		Module1.ShutdownApp(app);
		Console.WriteLine($"stop: application {(Module1.IsMxInitialized() ? "running" : "stopped")}");
		// UNLOAD
		return 0;
	}
}
