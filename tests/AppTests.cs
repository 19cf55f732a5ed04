/*
 * xUnit tests that call Module1's native-style helpers for application start, splash screen,
 * locking, rectangles, streams, window classes, view caches, debug output and interface queries.
 * Each test allocates raw structures with New, writes fields at fixed byte offsets, calls a helper
 * and checks fields or return codes. Addresses are cast to int throughout, so the layouts assume
 * 32-bit pointers. Expectations also depend on state kept inside Module1, such as its window
 * table, timers and dcFills.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

// Mono once failed every Assert.Equal<T> with "Method has zero rva" when the collections started together.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Uses the same collection name as ExplorerTests, so xUnit never runs the two classes at the same
/// time.
/// </summary>
[Collection("Explorer")]
public unsafe class AppTests
{
	/// <summary>
	/// Sizes are passed by hand on each call and must cover every offset the test touches; for
	/// example, a CWnd is given 40 bytes because its window handle is read at offset 32.
	/// </summary>
	static T* New<T>(uint size) where T : unmanaged => (T*)Module1.@new(size);

	[Fact]
	public void ApplicationStartsOnceAndStops()
	{
		CmxMaxApp* app = New<CmxMaxApp>(24);
		// A second start on the same object is expected to return 1 instead of 0.
		Assert.Equal(0, Module1.MaxAppStart(app, 7u));
		Assert.Equal(1, Module1.MaxAppStart(app, 7u));
		uint* flags = New<uint>(4);
		Assert.Equal(0, Module1.MaxAppGetFlags(app, flags));
		Assert.Equal(3u, *flags);
		Guid* iid = New<Guid>(16);
		*iid = Module1.IID_IUnknown;
		AppHolder* holder = New<AppHolder>(8);
		// Querying IID_IUnknown must return 0 (S_OK) and fill holder with a value that GetApp maps
		// back to the same app address.
		Assert.Equal(0, Module1.QueryAppInterface((AppWrapper*)app, (_GUID*)iid, (void**)holder));
		Assert.Equal((int)app, (int)Module1.GetApp(holder));
		Module1.ShutdownApp(app);
		// After shutdown, the int at byte 8 of the app is expected to be zero.
		Assert.Equal(0, *(int*)((byte*)app + 8));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void SplashQuitsOnFirstTickOrAtOnceWhenMainWindowIsDisabled(bool enabled)
	{
		// The main window's handle goes at offset 32 of the CWnd, and its Enabled flag selects
		// which splash path runs.
		CWnd* main = New<CWnd>(40);
		*(int*)((byte*)main + 32) = (int)Module1.CreateWindowW("Main", "", 0u, null, 0, null);
		Module1.GetWindow(*(HWND__**)((byte*)main + 32)).Enabled = enabled;
		var clock = System.Diagnostics.Stopwatch.StartNew();
		// The splash handle is read back from offset 32, and the loop below pumps messages until
		// the splash posts a quit.
		CmxuSplashScreen* splash = Module1.ShowSplashScreen(main);
		HWND__* hWnd = *(HWND__**)((byte*)splash + 32);
		tagMSG* msg = New<tagMSG>(28);
		while (Module1.GetMessageW(msg, null, 0u, 0u) != 0) Module1.DispatchMessageW(msg);
		// With an enabled main window the splash waits for its first tick, which takes at least
		// 700 ms; with a disabled one it quits before that.
		Assert.Equal(enabled, clock.ElapsedMilliseconds >= 700);
		// On both paths timer 200 must be gone, and the splash's DC must have received exactly one
		// fill.
		Assert.False(Module1.HasTimer(hWnd, 200u));
		Assert.Single(Module1.dcFills[Module1.GetWindow(hWnd).Dc]);
		Module1.DestroyWindow(hWnd);
	}

	[Fact]
	public void SingleLockReleasesTheCriticalSectionToAnotherThread()
	{
		CCriticalSection* cs = New<CCriticalSection>(32);
		Assert.Equal(1, Module1.CriticalSectionInit(cs));
		Module1.CriticalSectionLock(cs);
		// The lock is built by hand: the section address is stored at byte 0 and 1 at byte 8, and
		// SingleLockDestroy is expected to release the section.
		CSingleLock* lk = New<CSingleLock>(12);
		*(int*)lk = (int)cs;
		*((int*)lk + 2) = 1;
		int section = (int)cs;
		var other = new Thread(() => { Module1.CriticalSectionLock((CCriticalSection*)section); Module1.CriticalSectionUnlock((CCriticalSection*)section); });
		other.Start();
		// The other thread must still be blocked after 200 ms, because this thread holds the
		// section.
		Assert.False(other.Join(200));
		Module1.SingleLockDestroy(lk);
		Assert.True(other.Join(2000));
	}

	[Fact]
	public void RectanglesMoveAndPointsMapToClient()
	{
		tagRECT* source = New<tagRECT>(16);
		*source = new tagRECT { left = 1, top = 2, right = 3, bottom = 4 };
		CniRect* a = Module1.CopyRect(New<CniRect>(16), source);
		CniRect* b = Module1.CopyRect(New<CniRect>(16), source);
		CniSize* offset = New<CniSize>(8);
		*(int*)offset = 10;
		*((int*)offset + 1) = 20;
		Module1.OffsetRect(a, offset);
		// Rectangle (1,2,3,4) offset by (10,20) becomes (11,22,13,24).
		Assert.Equal(new[] { 11, 22, 13, 24 }, new[] { ((int*)a)[0], ((int*)a)[1], ((int*)a)[2], ((int*)a)[3] });
		Assert.True(Module1.IsRectDifferent(a, b));
		// The two-int overload moves it back, so it matches b again.
		Module1.OffsetRect(a, -10, -20);
		Assert.False(Module1.IsRectDifferent(a, b));
		CWnd* wnd = New<CWnd>(40);
		*(int*)((byte*)wnd + 32) = (int)Module1.CreateWindowW("Child", "", 0u, null, 0, null);
		Module1.GetWindow(*(HWND__**)((byte*)wnd + 32)).X = 100;
		tagPOINT* pt = New<tagPOINT>(8);
		pt->x = 150;
		Module1.MapPointToClient(wnd, pt);
		// With the window's X at 100, screen x 150 maps to client x 50.
		Assert.Equal(50, pt->x);
	}

	[Fact]
	public void StreamsReadInTheirByteOrderAndStopAtTheEnd()
	{
		// The managed stream is reached through a GCHandle whose address is stored at byte 4 of
		// the native stream; the handle is freed at the end.
		var handle = GCHandle.Alloc(new MemoryStream(new byte[] { 1, 2, 3, 4, 1, 2, 3, 4, 9 }));
		CniInStream* stream = New<CniInStream>(28);
		*(int*)((byte*)stream + 4) = (int)GCHandle.ToIntPtr(handle);
		int* value = New<int>(4);
		// The default order is little-endian: bytes 1,2,3,4 read as 0x04030201.
		Module1.ReadLongStream(stream, value);
		Assert.Equal(0x04030201, *value);
		*(int*)((byte*)stream + 24) = (int)CniStreamBase.ByteOrder.BigEndian;
		// Writing big-endian into the byte-order field at offset 24 makes the next 1,2,3,4 read as
		// 0x01020304.
		Module1.ReadStreamValue(stream, value);
		Assert.Equal(0x01020304, *value);
		// Only the byte 9 remains, so a four-byte read throws.
		Assert.Throws<EndOfStreamException>(() => Module1.ReadLongStream(stream, value));
		handle.Free();
	}

	[Fact]
	public void WindowsClassesWorkersAndDebugMessages()
	{
		tagCREATESTRUCTW* cs = New<tagCREATESTRUCTW>(48);
		Assert.Equal(1, Module1.WindowPreCreate(New<CmxuWnd>(40), cs));
		// The class name at byte 40 of the create struct must be the class registered for style 8
		// with the IDC_ARROW cursor (32512).
		Assert.Equal((int)Module1.AfxRegisterWndClass(8u, Module1.LoadCursorW(null, 32512), null, null), *(int*)((byte*)cs + 40));
		CmxuContext* context = New<CmxuContext>(8);
		int contextAddress = (int)context;
		var worker = new Thread(() => Module1.ContextUpdateThreadProc((void*)contextAddress));
		worker.Start();
		worker.Join();
		// The thread procedure is expected to set the context's first int to 1.
		Assert.Equal(1, *(int*)context);
		CmxuViewCache* cache = New<CmxuViewCache>(64);
		HWND__** found = (HWND__**)Module1.@new(8u);
		// The lookup fails while the handle field at offset 32 holds zero, and it succeeds and
		// returns 0x1234 once that field is set.
		Assert.False(Module1.ViewCacheGetWindow(cache, found));
		*(int*)((byte*)cache + 32) = 0x1234;
		Assert.True(Module1.ViewCacheGetWindow(cache, found));
		Assert.Equal(0x1234, (int)*found);
		fixed (char* text = "file.cpp\0Run\0done\0")
		{
			// The buffer holds three null-terminated strings: "file.cpp" takes 8 characters plus a
			// terminator, so "Run" starts at 9 and "done" at 13.
			Module1.mxwDisplayDebugMsg(2, text, 12, text + 9, text + 13);
		}
		Assert.Contains("file.cpp(12): Run: [2] done", Module1.debugMessages);
	}

	[Fact]
	public void CommandIdsItemIdsAndInterfacesCompare()
	{
		CmxCmdID* a = New<CmxCmdID>(20);
		_mxCmdID* b = New<_mxCmdID>(20);
		*(Guid*)a = *(Guid*)b = Guid.NewGuid();
		// The command ids compare equal while their GUIDs match; changing the int at byte 16 of b
		// makes them differ.
		Assert.True(Module1.CommandIdEquals(a, b));
		*((int*)b + 4) = 1;
		Assert.False(Module1.CommandIdEquals(a, b));
		NiimGuid* x = New<NiimGuid>(52), y = New<NiimGuid>(52);
		Module1.NIIMInit(x, Guid.Empty, 1, "a");
		Module1.NIIMInit(y, Guid.Empty, 1, "a");
		Assert.False(Module1.AreDifferent((CNIIM*)x, y));
		// Cleanup comes before re-initialising y with path "b", the only field that then differs.
		Module1.NIIMCleanup(y);
		Module1.NIIMInit(y, Guid.Empty, 1, "b");
		Assert.True(Module1.AreDifferent((CNIIM*)x, y));
		Guid* iid = New<Guid>(16);
		void** ppv = (void**)Module1.@new(8u);
		CmxuItemToolBar* bar = New<CmxuItemToolBar>(16);
		*iid = Module1.IID_IUnknown;
		// The toolbar's interface wrapper sits at byte 8, and the query must return the address of
		// the toolbar itself.
		Assert.Equal(0, Module1.QueryToolBarInterface((ToolBarWrapper*)((byte*)bar + 8), (_GUID*)iid, ppv));
		Assert.Equal((int)bar, *(int*)ppv);
		*iid = Guid.NewGuid();
		// An unknown IID must give E_NOINTERFACE (0x80004002) and null out ppv.
		Assert.Equal(unchecked((int)0x80004002), Module1.QueryObserverInterface((ObserverWrapper*)New<CmxuMaxObserver>(8), (_GUID*)iid, ppv));
		Assert.Equal(0, *(int*)ppv);
	}
}
