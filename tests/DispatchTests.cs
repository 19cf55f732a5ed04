/*
 * Tests notify-dispatch objects: Construct functions wrap an item id and arguments, Create
 * functions clone them, and Invoke functions deliver them to a target through a dispatch window.
 * For each test, the constructor starts a loop thread that creates the dispatch window and a
 * context window and then pumps messages. Dispose posts WM_QUIT to end that thread. The target is
 * a hand-built object whose first int points at a two-slot table of static methods, each recording
 * the call together with the current thread id.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;
using static Module1;
using T = CmxuNotifyTarget;
using H = __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016;

// A loop thread owns the dispatch window and a context window; the target records calls and their thread.
[Collection("Dispatch")]
public unsafe class DispatchTests : IDisposable
{
	/// <summary>
	/// Static and locked, because records are written on the loop thread while the test thread
	/// reads them.
	/// </summary>
	static readonly List<string> calls = new List<string>();
	static void Record(string call) { lock (calls) calls.Add($"{call} on {GetCurrentThreadId()}"); }
	static void Selected(T* t, NiimGuid* id, HWND__* context) => Record($"selected {NIIMPath(id)} {(int)context}");
	static void Delayed(T* t, NiimGuid* id, HWND__* context, bool now) => Record($"delayed {NIIMPath(id)} {now}");
	static X* New<X>(uint size) where X : unmanaged => (X*)@new(size);

	static NiimGuid* Id(string path)
	{
		NiimGuid* id = New<NiimGuid>(52);
		NIIMInit(id, Guid.NewGuid(), 1, path);
		return id;
	}

	static int Target()
	{
		// Slot 0 receives delayed-selection calls and slot 1 item-selected calls; the expected
		// strings depend on this order.
		nint* vtable = New<nint>(16);
		vtable[0] = (nint)(delegate*<T*, NiimGuid*, HWND__*, bool, void>)&Delayed;
		vtable[1] = (nint)(delegate*<T*, NiimGuid*, HWND__*, void>)&Selected;
		T* target = New<T>(64);
		*(int*)target = (int)vtable;
		return (int)target;
	}

	readonly Thread thread;
	/// <summary>
	/// Kept as ints so the loop thread's lambda can set them.
	/// </summary>
	int loop, wnd, context;

	public DispatchTests()
	{
		calls.Clear();
		var ready = new ManualResetEventSlim();
		thread = new Thread(() =>
		{
			wnd = (int)CreateDispatchWnd();
			context = (int)CreateWindowW("Static", "", 0, null, 0, null);
			ready.Set();
			tagMSG* m = New<tagMSG>(28);
			HWND__* h = *(HWND__**)(wnd + 32);
			while (GetMessageW(m, null, 0, 0) != 0) DispatchMessageW(m);
			// LastReleaseDestroysTheWindow may already have destroyed the window, so it is
			// released only if it still exists.
			if (GetWindow(h) != null) ReleaseDispatchWnd((CmxuDispatchWnd*)wnd);
			DestroyWindow((HWND__*)context);
		});
		thread.Start();
		// Waiting here makes sure wnd and context are set before any test reads them.
		ready.Wait();
		// The expected strings compare this managed id with what Module1's GetCurrentThreadId
		// records.
		loop = thread.ManagedThreadId;
	}

	public void Dispose()
	{
		// WM_QUIT (0x12) ends the GetMessageW loop on the loop thread.
		PostMessageW((HWND__*)context, 0x12u, 0, 0);
		thread.Join();
	}

	[Fact]
	public void ItemSelectedCloneIsDeliveredOnTheDispatchWindowThread()
	{
		var d = ConstructItemSelectedDispatch(New<T.NotifyItemSelectedDispatch>(72), Id("a/b"), context, true);
		byte* clone = (byte*)CreateItemSelectedDispatch(d);
		*(int*)(clone + 4) = Target();
		InvokeDispatch((T.BaseDispatch*)clone, (CmxuDispatchWnd*)wnd);
		// Although invoked from the test thread, both calls must run on the loop thread: selection
		// first, then the delayed notice with now set to True.
		Assert.Equal(new[] { $"selected a/b {context} on {loop}", $"delayed a/b True on {loop}" }, calls);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void DelayedSelectionIsInvokedOnlyForAWindowOfTheDispatchThread(bool sameThread)
	{
		// The window belongs either to the loop thread (context) or to the test thread.
		int window = sameThread ? context : (int)CreateWindowW("Static", "", 0, null, 0, null);
		var d = ConstructDelayedSelectedDispatch(New<T.NotifyDelayedSelectedDispatch>(68), Id("c"), window);
		*(int*)((byte*)d + 4) = Target();
		InvokeDelayedSelectedDispatch(d, (CmxuDispatchWnd*)wnd);
		// A window owned by another thread must produce no call at all.
		Assert.Equal(sameThread ? new[] { $"delayed c False on {loop}" } : new string[0], calls);
	}

	[Fact]
	public void LastReleaseDestroysTheWindow()
	{
		HWND__* h = (HWND__*)*(int*)(wnd + 32);
		AddRefDispatchWnd((CmxuDispatchWnd*)wnd);
		// After one AddRef and one Release the window survives; the next Release destroys it, so
		// creation leaves a count of one.
		ReleaseDispatchWnd((CmxuDispatchWnd*)wnd);
		Assert.NotNull(GetWindow(h));
		ReleaseDispatchWnd((CmxuDispatchWnd*)wnd);
		Assert.Null(GetWindow(h));
	}

	[Theory]
	[InlineData(0, 64)] [InlineData(1, 64)] [InlineData(2, 64)] [InlineData(3, 72)] [InlineData(4, 72)]
	[InlineData(5, 68)] [InlineData(6, 76)] [InlineData(7, 84)] [InlineData(8, 104)] [InlineData(9, 124)]
	public void CloneIsACopyOwningItsId(int kind, int size)
	{
		NiimGuid* id = Id("x/y");
		var path = New<std.ElementType>(28);
		StdWStringFromString(path, "a.htm");
		// 124 bytes covers the largest dispatch type, the set-active-view-help one.
		byte* o = New<byte>(124), c = null;
		switch (kind)
		{
			case 0: c = (byte*)CreateAddItemDispatch(ConstructAddItemDispatch((T.NotifyAddItemDispatch*)o, id)); break;
			case 1: c = (byte*)CreateRemoveItemDispatch(ConstructRemoveItemDispatch((T.NotifyRemoveItemDispatch*)o, id)); break;
			case 2: c = (byte*)CreateRemovingItemDispatch(ConstructRemovingItemDispatch((T.NotifyRemovingItemDispatch*)o, id)); break;
			case 3: c = (byte*)CreateItemAttributeChangeDispatch(ConstructItemAttributeChangeDispatch((T.NotifyItemAttributeChangeDispatch*)o, id, 2, 77)); break;
			case 4: c = (byte*)CreateItemSelectedDispatch(ConstructItemSelectedDispatch((T.NotifyItemSelectedDispatch*)o, id, 5, true)); break;
			case 5: c = (byte*)CreateDelayedSelectedDispatch(ConstructDelayedSelectedDispatch((T.NotifyDelayedSelectedDispatch*)o, id, 6)); break;
			case 6: c = (byte*)CreateUpdateUIDispatch(ConstructUpdateUIDispatch((T.NotifyUpdateUIDispatch*)o, id, 1, 2, 3)); break;
			case 7: c = (byte*)CreateUpdateItemViewsDispatch(ConstructUpdateItemViewsDispatch((T.NotifyUpdateItemViewsDispatch*)o, id, 1, 2, 3, 4, 5)); break;
			case 8: c = (byte*)CreateSetActiveHelpDispatch(ConstructSetActiveHelpDispatch((T.NotifySetActiveHelpDispatch*)o, id, 4, H.mxHelpType_Floating, path, 9)); break;
			case 9: c = (byte*)CreateSetActiveViewHelpDispatch(ConstructSetActiveViewHelpDispatch((T.NotifySetActiveViewHelpDispatch*)o, id, new _mxViewID { Id = Guid.NewGuid(), Instance = 3 }, (HWND__*)7, H.mxHelpType_Active, path, 8)); break;
		}
		Assert.Equal(*(int*)o, *(int*)c);
		// Bytes from 64 up to each type's size must be copied exactly; the id at offset 12 is
		// checked separately.
		for (int i = 64; i < size; i++) Assert.True(o[i] == c[i], $"byte {i}");
		// Freeing the original's id must leave the clone's path readable, so the clone owns its
		// own copy.
		NIIMCleanup((NiimGuid*)(o + 12));
		Assert.Equal("x/y", NIIMPath((NiimGuid*)(c + 12)));
	}
}
