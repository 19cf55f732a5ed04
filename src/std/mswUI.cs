/*
 * Supplies the managed helpers behind a native explorer interface. Splash handlers start a
 * repeating 800 ms timer and post a quit message when it fires, and the patents dialog binds one
 * control at set-up. The explorer thread can be run, cleaned up, and reached through a
 * message-filter proxy until that proxy is detached. Fixed-width window-handle copies and native
 * tree teardown work on raw pointers and field offsets. Load and unload keep the current failure
 * message in a GCHandle slot and count live users in a shared counter; the last user to leave runs
 * the final exit routine.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.VisualC;

namespace std
{
	/// <summary>
	/// Native value of 28 bytes whose copy and destruction are both handed to Module1 string
	/// helpers, so a copy must always be paired with a release on the same target.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 28), DebugInfoInPDB, NativeCppClass, MiscellaneousBits(64)]
	internal struct ElementType
	{
		[SpecialName]
		public unsafe static void AssignBuffer(ElementType* target, ElementType* source)
		{
			Module1.AssignStdWString(target, source);
		}

		[SpecialName]
		public unsafe static void ReleaseBuffer(ElementType* target)
		{
			Module1.DestroyStdWString(target);
		}
	}
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct NativeSpan
	{
		[SpecialName]
		public unsafe static void AssignSpan(NativeSpan* target, NativeSpan* source)
		{
		}
	}
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct NativeHandle
	{
		[SpecialName]
		public unsafe static void AssignHandle(NativeHandle* target, NativeHandle* source)
		{
		}
	}
	[DebugInfoInPDB, NativeCppClass, MiscellaneousBits(64)]
	internal struct NativeKey
	{
		[SpecialName]
		public unsafe static void AssignKey(NativeKey* target, NativeKey* source)
		{
		}
	}
	[DebugInfoInPDB, MiscellaneousBits(64), NativeCppClass]
	internal struct NativeMutex
	{
		[SpecialName]
		public unsafe static void AssignMutex(NativeMutex* target, NativeMutex* source)
		{
		}
	}
	[DebugInfoInPDB, NativeCppClass, MiscellaneousBits(64)]
	internal struct NativeStream
	{
		[SpecialName]
		public unsafe static void AssignStream(NativeStream* target, NativeStream* source)
		{
		}
	}
	[MiscellaneousBits(64), NativeCppClass, DebugInfoInPDB]
	internal struct NativeLocale
	{
		[SpecialName]
		public unsafe static void AssignLocale(NativeLocale* target, NativeLocale* source)
		{
		}
	}
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct ElementAllocator
	{
		[SpecialName]
		public unsafe static void AssignRange(ElementAllocator* target, ElementAllocator* source)
		{
		}
	}
	[DebugInfoInPDB, NativeCppClass, MiscellaneousBits(64)]
	internal struct CommandIdAllocator
	{
		[SpecialName]
		public unsafe static void AssignCursor(CommandIdAllocator* target, CommandIdAllocator* source)
		{
		}
	}
}
/// <summary>
/// Native thread object of 104 bytes that the helpers below read only by byte offset, for example
/// the flag at offset 84 checked before running.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 104), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct CmxuExplorerThread
{
	/// <summary>
	/// Managed proxy through which filtered messages reach the native thread object; it holds a raw
	/// pointer, so the native side must call detach before that object is destroyed.
	/// </summary>
	public class delegate_proxy_type
	{
		private unsafe CmxuExplorerThread* m_p_native_target;

		public unsafe delegate_proxy_type(CmxuExplorerThread* pNativeTarget)
		{
			m_p_native_target = pNativeTarget;
		}

		/// <summary>
		/// After this, every OnFilterMsg call throws instead of touching the old pointer.
		/// </summary>
		public unsafe void detach()
		{
			m_p_native_target = null;
		}

		public unsafe void OnFilterMsg(object pMgrObj, MessageHandler handler)
		{
			// Reads the pointer into a local once, so the null check and the forwarding call use
			// the same value.
			CmxuExplorerThread* nativeTarget = m_p_native_target;
			if (nativeTarget == null)
			{
				throw new ArgumentNullException("Delegate call failed: Native sink was not attached or has already detached from the managed proxy (m_p_native_target == NULL). Hint: see if native sink was destructed or not constructed properly");
			}
			Module1.OnExplorerThreadFilterMsg(nativeTarget, pMgrObj, handler);
		}
	}
}
internal partial class Module1
{
	/// <summary>
	/// Frees a chain of tree nodes. For each node it recurses into the node pointer at offset 8,
	/// then moves to the pointer at offset 0 and deletes the node just left. It stops at the first
	/// node whose byte at offset 21 is nonzero, and that node is never deleted. If the start node
	/// already has that byte set, nothing is freed.
	/// </summary>
	internal unsafe static void FreeRqNodes(std.pt* tree, std.rq._Node* rootNode)
	{
		std.rq._Node* node = rootNode;
		if (*(sbyte*)((nint)rootNode + 21) == 0)
		{
			do
			{
				FreeRqNodes(tree, (std.rq._Node*)(*(int*)((nint)node + 8)));
				node = (std.rq._Node*)(*(int*)node);
				delete(rootNode);
				rootNode = node;
			}
			while (*(sbyte*)((nint)node + 21) == 0);
		}
	}

	/// <summary>
	/// Same teardown as FreeRqNodes for the rr node type: recurse through offset 8, advance through
	/// offset 0, stop at a node flagged at offset 21.
	/// </summary>
	internal unsafe static void FreeRrNodes(std.pl* tree, std.rr._Node* rootNode)
	{
		std.rr._Node* node = rootNode;
		if (*(sbyte*)((nint)rootNode + 21) == 0)
		{
			do
			{
				FreeRrNodes(tree, (std.rr._Node*)(*(int*)((nint)node + 8)));
				node = (std.rr._Node*)(*(int*)node);
				delete(rootNode);
				rootNode = node;
			}
			while (*(sbyte*)((nint)node + 21) == 0);
		}
	}

	/// <summary>
	/// Same teardown for the rs node type; the flagged end node is left in place.
	/// </summary>
	internal unsafe static void FreeRsNodes(std.pg* tree, std.rs._Node* rootNode)
	{
		std.rs._Node* node = rootNode;
		if (*(sbyte*)((nint)rootNode + 21) == 0)
		{
			do
			{
				FreeRsNodes(tree, (std.rs._Node*)(*(int*)((nint)node + 8)));
				node = (std.rs._Node*)(*(int*)node);
				delete(rootNode);
				rootNode = node;
			}
			while (*(sbyte*)((nint)node + 21) == 0);
		}
	}

	internal unsafe static ImxApp* GetApp(AppHolder* holder)
	{
		return (ImxApp*)(*(int*)holder);
	}

	internal unsafe static CmxuExplorerFrame* AsExplorerFrame(CWnd* window)
	{
		return (CmxuExplorerFrame*)window;
	}

	/// <summary>
	/// Copies the 4-byte handles in [first, last) to dest and returns the end of the written range.
	/// Example: last − first = 12 bytes gives a count of 3, and the result is dest + 12. An empty
	/// range copies nothing and returns dest.
	/// </summary>
	internal unsafe static HWND__** CopyRangeForward(HWND__** first, HWND__** last, HWND__** dest)
	{
		int count = (int)((long)last - (long)first >> 2);
		int byteCount = count * 4;
		nint end = byteCount + (nint)dest;
		if (count > 0)
		{
			// memmove_s is used so source and destination may overlap.
			memmove_s(dest, (uint)byteCount, first, (uint)byteCount);
		}
		return (HWND__**)end;
	}

	/// <summary>
	/// Same forward copy as CopyRangeForward; the allocator argument is never read.
	/// </summary>
	internal unsafe static HWND__** CopyHandleRange(std.HandleAllocator* allocator, HWND__** first, HWND__** last, HWND__** dest)
	{
		uint count = (uint)(int)((long)last - (long)first >> 2);
		int byteCount = (int)count * 4;
		nint end = byteCount + (nint)dest;
		if (count > 0)
		{
			memmove_s(dest, (uint)byteCount, first, (uint)byteCount);
		}
		return (HWND__**)end;
	}

	/// <summary>
	/// Forward copy of handle-pointer slots, 4 bytes each; the allocator argument is never read.
	/// </summary>
	internal unsafe static HWND__*** CopyRangeForward(HWND__*** first, HWND__*** last, HWND__*** dest, std.HandlePtrAllocator* allocator)
	{
		uint count = (uint)(int)((long)last - (long)first >> 2);
		int byteCount = (int)count * 4;
		nint end = byteCount + (nint)dest;
		if (count > 0)
		{
			memmove_s(dest, (uint)byteCount, first, (uint)byteCount);
		}
		return (HWND__***)end;
	}

	internal unsafe static HWND__** CopyRangeAdvance(std.HandleAllocator* allocator, HWND__** first, HWND__** last, HWND__** dest)
	{
		uint count = (uint)(int)((long)last - (long)first >> 2);
		int byteCount = (int)count * 4;
		nint end = byteCount + (nint)dest;
		if (count > 0)
		{
			memmove_s(dest, (uint)byteCount, first, (uint)byteCount);
		}
		return (HWND__**)end;
	}

	/// <summary>
	/// Copies [first, last) so that it ends at dest, and returns the new start. Example: 3 handles
	/// are written to dest − 12 through dest, and dest − 12 is returned.
	/// </summary>
	internal unsafe static HWND__** CopyRangeBackward(HWND__** first, HWND__** last, HWND__** dest)
	{
		int count = (int)((long)last - (long)first >> 2);
		int byteCount = count * 4;
		HWND__** start = (HWND__**)((nint)dest - byteCount);
		if (count > 0)
		{
			memmove_s(start, (uint)byteCount, first, (uint)byteCount);
		}
		return start;
	}

	/// <summary>
	/// OleUninitialize runs after ThreadExitInstance; the result is always 1.
	/// </summary>
	internal unsafe static int CleanupThread(CmxuExplorerThread* thread)
	{
		ThreadExitInstance((CWinThread*)thread);
		OleUninitialize();
		return 1;
	}

	/// <summary>
	/// A nonzero byte at offset 84 makes this return 0 without entering ThreadRun.
	/// </summary>
	internal unsafe static int RunInstance(CmxuExplorerThread* thread)
	{
		if (*(sbyte*)((nint)thread + 84) != 0)
		{
			return 0;
		}
		return ThreadRun((CWinThread*)thread);
	}

	/// <summary>
	/// Lazily fills the GCHandle stored at map + 4, so repeated calls return the same proxy; a
	/// pointer passed on a later call is ignored once a proxy exists.
	/// </summary>
	internal unsafe static CmxuExplorerThread.delegate_proxy_type GetOrCreateDelegateProxy(msclr.delegate_map.@internal.fn* map, CmxuExplorerThread* pNativeTarget)
	{
		GCHandle existingHandle = (GCHandle)new IntPtr(*(int*)((nint)map + 4));
		if (existingHandle.Target == null)
		{
			CmxuExplorerThread.delegate_proxy_type delegate_proxy_type = new CmxuExplorerThread.delegate_proxy_type(pNativeTarget);
			GCHandle handle = (GCHandle)new IntPtr(*(int*)((nint)map + 4));
			handle.Target = delegate_proxy_type;
		}
		GCHandle resultHandle = (GCHandle)new IntPtr(*(int*)((nint)map + 4));
		return (CmxuExplorerThread.delegate_proxy_type)resultHandle.Target;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeGCHandleSr(sr* slot)
	{
		// Frees the handle and zeroes the slot, so this must not run twice on the same handle
		// value.
		GCHandle handle = (GCHandle)new IntPtr(*(int*)slot);
		handle.Free();
		*(int*)slot = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeGCHandleFv(fv* slot)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)slot);
		handle.Free();
		*(int*)slot = 0;
	}

	/// <summary>
	/// Binds control id 11068 to the member window at offset 116 of the dialog.
	/// </summary>
	internal unsafe static void DoDataExchange(CmxuPatentsDlg* dialog, CDataExchange* pDX)
	{
		DDX_Control(pDX, 11068, (CWnd*)((nint)dialog + 116));
	}

	/// <summary>
	/// Returns 1, which in MFC leaves focus placement to the framework.
	/// </summary>
	internal unsafe static int OnInitDialog(CmxuPatentsDlg* dialog)
	{
		DialogOnInitDialog((CDialog*)dialog);
		ShowPatentsText(dialog, 13001);
		return 1;
	}

	internal unsafe static void OnFocusChanged(CWnd* window, CWnd* pFocusWnd)
	{
		WindowDefault(window);
	}

	internal unsafe static AFX_MSGMAP* GetSplashMessageMap(CmxuSplashScreen* splash)
	{
		return GetSplashThisMessageMap();
	}

	internal unsafe static void CenterSplashWindow(CWnd* window)
	{
		// Does nothing while SplashInsertAfter is null; otherwise the window at offset 32 of
		// SplashInsertAfter is passed to WindowSetPos.
		if (SplashInsertAfter != null)
		{
			WindowSetPos(window, (CWnd*)(*(int*)((nint)SplashInsertAfter + 32)), 0, 0, 0, 0, 19u);
		}
	}

	/// <summary>
	/// The window handle is read from offset 32 of the splash object; always returns 1.
	/// </summary>
	internal unsafe static int RefreshSplashWindow(CmxuSplashScreen* splash)
	{
		UpdateWindow((HWND__*)(*(int*)((nint)splash + 32)));
		return 1;
	}

	/// <summary>
	/// Wraps the raw device context in a CDC, hands it to PaintSplashBackground, and returns 0.
	/// </summary>
	internal unsafe static int OnEraseBackground(CmxuSplashScreen* splash, uint hdc, int _)
	{
		CDC* dc = CreateDcObject((HDC__*)hdc);
		PaintSplashBackground(splash, dc);
		return 0;
	}

	internal unsafe static int StartSplashTimer(CmxuSplashScreen* splash, uint wParam, int _)
	{
		int handle;
		// A null SplashMainWindow becomes handle 0, and IsWindowEnabled(0) returns 0, which takes the quit
		// branch.
		if ((IntPtr)SplashMainWindow == IntPtr.Zero)
		{
			handle = 0;
		}
		else
		{
			handle = *(int*)((nint)SplashMainWindow + 32);
		}
		// Timer id 200 fires every 800 ms; its returned id is kept at offset 176 so OnSplashTimer
		// can kill it.
		if (IsWindowEnabled((HWND__*)handle) != 0)
		{
			*(int*)((nint)splash + 176) = (int)SetTimer((HWND__*)(*(int*)((nint)splash + 32)), 200u, 800u, null);
		}
		else
		{
			PostQuitMessage(0);
		}
		return 1;
	}

	/// <summary>
	/// The first tick ends the splash loop; the timer id saved by StartSplashTimer is then killed
	/// so no further ticks arrive.
	/// </summary>
	internal unsafe static void OnSplashTimer(CmxuSplashScreen* splash, uint nIDEvent)
	{
		PostQuitMessage(0);
		KillTimer((HWND__*)(*(int*)((nint)splash + 32)), (uint)(*(int*)((nint)splash + 176)));
		WindowDefault((CWnd*)splash);
	}

	internal unsafe static void OnSystemCommand(CmxuSplashScreen* splash, uint nID, int lParam)
	{
		// Every system command other than 61536 goes to WindowDefault; 61536 is ignored.
		if (61536 != nID)
		{
			WindowDefault((CWnd*)splash);
		}
	}

	/// <summary>
	/// The first int records whether the module is a DLL and the second holds the instance handle.
	/// InternalDllMain is called with reason 1 only when the first int is nonzero, and
	/// ShutdownDllMain reads the same fields to send reason 0.
	/// </summary>
	internal unsafe static PostDllMain* InitDllMain(PostDllMain* postDllMain)
	{
		*(int*)postDllMain = 0;
		*(int*)postDllMain = AfxIsModuleDll();
		*(int*)((nint)postDllMain + 4) = (int)AfxGetInstanceHandleHelper();
		if (*(int*)postDllMain != 0)
		{
			InternalDllMain((HINSTANCE__*)(*(int*)((nint)postDllMain + 4)), 1u, null);
		}
		return postDllMain;
	}

	internal unsafe static void ShutdownDllMain(PostDllMain* postDllMain)
	{
		if (*(int*)postDllMain != 0)
		{
			InternalDllMain((HINSTANCE__*)(*(int*)((nint)postDllMain + 4)), 0u, null);
		}
	}

	internal unsafe static PostRawDllMain* RunRawDllMain(PostRawDllMain* postRawDllMain)
	{
		RawDllMain(null, 1u, null);
		return postRawDllMain;
	}

	/// <summary>
	/// Calls RawDllMain with reason 1 now and registers RawDllExitCallback, so reason 0 follows at
	/// exit.
	/// </summary>
	internal unsafe static void RegisterRawDllExit()
	{
		RawDllMain(null, 1u, null);
		_atexit_m((delegate*<void>)(&RawDllExitCallback));
	}

	internal unsafe static void RawDllExitCallback()
	{
		RawDllMain(null, 0u, null);
	}

	/// <summary>
	/// Returns true when the DllMain reason is unset (MaxValue) or the vcclrit reason is set.
	/// Otherwise it returns true only for a DllMain reason other than 0 and 1. Example: DllMain
	/// reason 1 with vcclrit unset returns false.
	/// </summary>
	internal static bool IsOutsideLoaderLock()
	{
		int dllMainSet;
		if (__native_dllmain_reason == uint.MaxValue)
		{
			dllMainSet = 0;
		}
		else
		{
			dllMainSet = 1;
		}
		if ((byte)dllMainSet == 0)
		{
			return true;
		}
		int vcclritSet;
		if (__native_vcclrit_reason == uint.MaxValue)
		{
			vcclritSet = 0;
		}
		else
		{
			vcclritSet = 1;
		}
		if ((byte)vcclritSet != 0)
		{
			return true;
		}
		int otherReason;
		if (__native_dllmain_reason != 1 && __native_dllmain_reason != 0)
		{
			otherReason = 1;
		}
		else
		{
			otherReason = 0;
		}
		return (byte)otherReason != 0;
	}

	/// <summary>
	/// The cookie is ignored and the result is always 0.
	/// </summary>
	internal unsafe static int KeepAliveCookie(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// Startup is pending when HasPerProcessInitializers holds and PerProcessInitialized is false,
	/// or when HasNativeInitializers holds, NativeInitialized is false and the native startup state
	/// is still uninitialized.
	/// </summary>
	internal static bool IsNativeStartupPending()
	{
		int pending;
		if ((HasPerProcessInitializers() && !PerProcessInitialized) || (HasNativeInitializers() && !NativeInitialized && __native_startup_state == __enative_startup_state.uninitialized))
		{
			pending = 1;
		}
		else
		{
			pending = 0;
		}
		return (byte)pending != 0;
	}

	internal static void ResetInitialized()
	{
		Initialized = 0;
	}

	internal static void ResetUninitialized()
	{
		Uninitialized = 0;
	}

	internal static void ClearInitFlag()
	{
		IsLoading = false;
	}

	internal static void ResetPrimaryProgress()
	{
		PrimaryProgress = Progress.State.UNINITIALIZED;
	}

	internal static void ResetSecondaryProgress()
	{
		SecondaryProgress = Progress.State.UNINITIALIZED;
	}

	internal static void ResetTertiaryProgress()
	{
		TertiaryProgress = Progress.State.UNINITIALIZED;
	}

	internal static void ResetFallbackProgress()
	{
		FallbackProgress = Progress.State.UNINITIALIZED;
	}

	internal unsafe static void ReportDefaultAppDomainLoadFailure(LanguageSupport* languageSupport)
	{
		SetHandleMessage((StringHandleSlot*)languageSupport, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		InitializeDefaultDomain();
	}

	[DebuggerStepThrough]
	internal unsafe static void RegisterUnloadEvents(LanguageSupport* languageSupport)
	{
		SetHandleMessage((StringHandleSlot*)languageSupport, "The C++ module failed to load during registration for the unload events.\n");
		RegisterShutdownHandler(OnProcessExit);
	}

	internal static void RunAppExitCallback()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Runs _exit_callback and clears PerProcessInitialized and NativeInitialized. _cexit runs and
	/// the startup state resets only while OwnsNativeStartup is set; OwnsNativeStartup is then
	/// cleared, so _cexit runs at most once per time OwnsNativeStartup is set.
	/// </summary>
	internal unsafe static int ExitCallback(void* cookie)
	{
		_exit_callback();
		PerProcessInitialized = false;
		if (OwnsNativeStartup)
		{
			_cexit();
			__native_startup_state = __enative_startup_state.uninitialized;
			OwnsNativeStartup = false;
		}
		NativeInitialized = false;
		return 0;
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[PrePrepareMethod]
	internal static void OnProcessExit(object source, EventArgs arguments)
	{
		// Runs only when Initialized is nonzero, and only for the caller that swaps Uninitialized from
		// 0 to 1; Uninitialized stays 1 until ResetUninitialized clears it.
		if (Initialized != 0 && Interlocked.Exchange(ref Uninitialized, 1) == 0)
		{
			// Decrements the shared user count; whichever caller takes it to zero runs
			// UninitializeDefaultDomain after the app exit callback.
			bool isLastUser = Interlocked.Decrement(ref UserCount) == 0;
			_app_exit_callback();
			if (isLastUser)
			{
				UninitializeDefaultDomain();
			}
		}
	}

	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void FinishUnloadGuarded(LanguageSupport* languageSupport, Exception innerException)
	{
		try
		{
			bool isLastUser = Interlocked.Decrement(ref UserCount) == 0;
			RunAppExitCallback();
			if (isLastUser)
			{
				UninitializeDefaultDomain();
			}
		}
		catch (Exception exception)
		{
			ChainException(innerException, exception);
		}
		catch
		{
			ChainException(innerException, null);
		}
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal unsafe static void RunGuardedLoad(LanguageSupport* languageSupport)
	{
		bool flag = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			// The slot holds the message for the stage now in progress, so a failure reports the
			// last stage entered.
			SetHandleMessage((StringHandleSlot*)languageSupport, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				// The increment and the flag are set inside a finally block, so an abort cannot
				// leave the count raised while the flag stays false.
				Interlocked.Increment(ref UserCount);
				flag = true;
			}
			RunLoadStages(languageSupport);
		}
		catch (Exception innerException)
		{
			// The count is rolled back only if it was actually raised.
			if (flag)
			{
				FinishUnloadGuarded(languageSupport, innerException);
			}
			ReportErrorWithException(GetHandleMessage((StringHandleSlot*)languageSupport), innerException);
		}
		catch
		{
			if (flag)
			{
				FinishUnloadGuarded(languageSupport, null);
			}
			ReportErrorWithException(GetHandleMessage((StringHandleSlot*)languageSupport), (Exception)null);
		}
	}

	/// <summary>
	/// Allocates an empty GCHandle for the language support object's message slot;
	/// DisposeLanguageSupport must later free it.
	/// </summary>
	internal unsafe static LanguageSupport* ConstructLanguageSupport(LanguageSupport* languageSupport)
	{
		AllocStringHandle((StringHandleSlot*)languageSupport);
		return languageSupport;
	}

	internal unsafe static void DisposeLanguageSupport(LanguageSupport* languageSupport)
	{
		FreeStringHandle((StringHandleSlot*)languageSupport);
	}

	[DebuggerStepThrough]
	internal unsafe static StringHandleSlot* AllocStringHandle(StringHandleSlot* slot)
	{
		// The handle starts with a null target; SetHandleMessage fills it in later.
		IntPtr handle = (IntPtr)GCHandle.Alloc(null);
		*(int*)slot = (int)handle.ToPointer();
		return slot;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeStringHandle(StringHandleSlot* slot)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)slot);
		handle.Free();
		*(int*)slot = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static StringHandleSlot* SetHandleMessage(StringHandleSlot* slot, string message)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)slot);
		handle.Target = message;
		return slot;
	}

	/// <summary>
	/// Returns null until a message has been set.
	/// </summary>
	internal unsafe static string GetHandleMessage(StringHandleSlot* slot)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)slot);
		return (string)handle.Target;
	}

	[DebuggerStepThrough]
	internal unsafe static ValueType GetAppDomainValue()
	{
		// Returns the GCHandle boxed from InitLockHandle, or null while InitLockHandle is zero.
		if ((IntPtr)InitLockHandle != IntPtr.Zero)
		{
			IntPtr handlePointer = new IntPtr(InitLockHandle);
			return (ValueType)GCHandle.FromIntPtr(handlePointer);
		}
		return null;
	}

	[DebuggerStepThrough]
	internal static bool HasHandleTarget()
	{
		int hasTarget;
		if (GetInitLock() == null)
		{
			hasTarget = 0;
		}
		else
		{
			hasTarget = 1;
		}
		return (byte)hasTarget != 0;
	}

	/// <summary>
	/// Reference-counted set-up: the first caller creates the lock object through AllocInitLock and
	/// resets InitLockCount to 0. Every caller then increments InitLockCount, which ReleaseInitLock
	/// later decrements.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void EnsureLockInitialized()
	{
		if (!HasHandleTarget())
		{
			object value = new object();
			InitLockHandle = null;
			AllocInitLock(value);
			InitLockCount = 0;
		}
		InitLockCount++;
	}

	[DebuggerStepThrough]
	internal static bool TryEnterLock()
	{
		bool result = false;
		if (HasHandleTarget())
		{
			Monitor.Enter(GetInitLock());
			result = true;
		}
		return result;
	}

	[DebuggerStepThrough]
	internal static bool TryExitLock()
	{
		bool result = false;
		if (HasHandleTarget())
		{
			Monitor.Exit(GetInitLock());
			result = true;
		}
		return result;
	}

	[DebuggerStepThrough]
	internal static bool EnsureLockAndCheck()
	{
		EnsureLockInitialized();
		return HasHandleTarget();
	}

	[DebuggerStepThrough]
	internal static void ReleaseInitLock()
	{
		// When the last user releases, InitLockCount reaches 0 and FreeInitLock runs.
		InitLockCount--;
		if (InitLockCount == 0)
		{
			FreeInitLock();
		}
	}

	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		// Allocates 128 bytes, room for 32 four-byte entries, and stores the encoded start as both
		// begin and end, so the list starts empty. The result is 1 only when the lock check
		// succeeds.
		bool expected = true;
		int result = 0;
		if (EnsureLockAndCheck() == expected)
		{
			IntPtr buffer = Marshal.AllocHGlobal(128);
			__onexitbegin_m = (delegate*<void>*)(void*)_encode_pointer(buffer.ToPointer());
			__onexitend_m = __onexitbegin_m;
			__exit_list_size = 32u;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Same set-up for the app-domain exit list, except that the result is always 1, even when the
	/// allocation is skipped.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		bool expected = true;
		if (EnsureLockAndCheck() == expected)
		{
			IntPtr buffer = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)(void*)_encode_pointer(buffer.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = GetThisModuleHandle();
		RuntimeMethodHandle runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)(void*)methodToken);
		IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
		return (delegate*<void*>)(void*)functionPointer;
	}
}
namespace Microsoft.VisualC.MFC
{
	/// <summary>
	/// Exposes a native window handle to Windows Forms, for example as a dialog owner; it does not
	/// own or validate the handle.
	/// </summary>
	public class CWin32Window : System.Windows.Forms.IWin32Window
	{
		private unsafe HWND__* m_hWnd;

		public virtual unsafe IntPtr Handle => (IntPtr)m_hWnd;

		public unsafe CWin32Window(HWND__* hWnd)
		{
			m_hWnd = hWnd;
		}
	}
}
