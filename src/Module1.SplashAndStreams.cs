internal static unsafe partial class Module1
{
	/// <summary>The main window: the splash screen waits on it only while it is enabled.</summary>
	internal static CWnd* SplashMainWindow;
	/// <summary>The window the splash screen is placed after.</summary>
	internal static CWnd* SplashInsertAfter;
	/// <summary>Posted to the splash screen once it is shown; runs StartSplashTimer.</summary>
	internal const uint SplashStartMessage = 0x0400;
	private static AFX_MSGMAP* splashMap;

	internal static AFX_MSGMAP* GetSplashThisMessageMap()
	{
		if (splashMap == null)
		{
			splashMap = AfxMessageMap(
				(SplashStartMessage, (w, wParam, lParam) => StartSplashTimer((CmxuSplashScreen*)w, wParam, lParam)),
				(WM_TIMER, (w, wParam, lParam) => { OnSplashTimer((CmxuSplashScreen*)w, wParam); return 0; }),
				(0x112u, (w, wParam, lParam) => { OnSystemCommand((CmxuSplashScreen*)w, wParam, lParam); return 0; }),
				(0x14u, (w, wParam, lParam) => OnEraseBackground((CmxuSplashScreen*)w, wParam, lParam)),
				(0x07u, (w, wParam, lParam) => { OnFocusChanged((CWnd*)w, GetWindowFromHandle((HWND__*)wParam)); return 0; }));
		}
		return splashMap;
	}

	/// <summary>Paints the splash background over its client area.</summary>
	internal static void PaintSplashBackground(CmxuSplashScreen* splash, CDC* dc)
	{
		tagRECT* rect = (tagRECT*)@new(16u);
		GetClientRect(*(HWND__**)((byte*)splash + 32), rect);
		FillRect(*(HDC__**)((byte*)dc + 4), rect, 6); // COLOR_WINDOW + 1
		delete(rect);
	}

	/// <summary>
	/// Shows the splash screen over the main window: the splash is placed after it, painted, and
	/// started by SplashStartMessage from the caller's message loop, which then runs until the
	/// splash timer (or a disabled main window) quits it.
	/// </summary>
	internal static CmxuSplashScreen* ShowSplashScreen(CWnd* mainWnd)
	{
		CmxuSplashScreen* splash = (CmxuSplashScreen*)@new(184u);
		HWND__* hWnd = AfxCreateWindow((CWnd*)splash, GetSplashThisMessageMap(), "Splash", "", 0x90000000u, null, 0);
		SplashMainWindow = mainWnd;
		SplashInsertAfter = mainWnd;
		CenterSplashWindow((CWnd*)splash);
		RefreshSplashWindow(splash);
		PostMessageW(hWnd, SplashStartMessage, 0u, 0);
		return splash;
	}

	/// <summary>Reads a 32-bit value in the stream's byte order.</summary>
	internal static void ReadStreamInt32(int stream, CniStreamBase.ByteOrder order, int* value)
	{
		byte* bytes = stackalloc byte[4];
		if (NiStreamRead(stream, bytes, 4u) != 4u)
		{
			throw new System.IO.EndOfStreamException();
		}
		*value = order == CniStreamBase.ByteOrder.BigEndian
			? bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]
			: bytes[3] << 24 | bytes[2] << 16 | bytes[1] << 8 | bytes[0];
	}

	/// <summary>Refreshes the context on the worker thread and has the explorer redraw.</summary>
	internal static void UpdateContextWorker(CmxuContext* ctx)
	{
		InterlockedIncrement((int*)ctx);
		PostRefreshMessage();
	}

	/// <summary>COM identity: the object answers for IUnknown with itself (reference count at +4).</summary>
	private static int QueryUnknown(void* obj, _GUID* iid, void** ppv)
	{
		if (*(System.Guid*)iid != IID_IUnknown)
		{
			*(int*)ppv = 0;
			return unchecked((int)0x80004002);
		}
		*(int*)ppv = (int)obj;
		InterlockedIncrement((int*)((byte*)obj + 4));
		return 0;
	}

	internal static int ObserverQueryInterface(CmxuMaxObserver* obs, _GUID* iid, void** ppv) => QueryUnknown(obs, iid, ppv);

	internal static int ItemToolBarQueryInterface(CmxuItemToolBar* tb, _GUID* iid, void** ppv) => QueryUnknown(tb, iid, ppv);
}
