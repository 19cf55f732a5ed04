/*
 * Module load and unload: the module's own start-up stages behind RunGuardedLoad. The native part
 * (the MFC DLL state) and the per-process part (the module's managed initializers, which fill the
 * process exit list) run once per process in the default appdomain; the per-appdomain part and the
 * unload registration run for each load. The init lock is kept in a GCHandle held by InitLockHandle.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

/// <summary>
/// The module's start-up object: its only field is the GCHandle slot with the message of the
/// stage in progress.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct LanguageSupport
{
	internal StringHandleSlot ErrorMessage;
}
[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct StringHandleSlot
{
}
[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct fv
{
}
[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct sr
{
}
[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct ManagedHandle
{
}
[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct ManagedHandleSlot
{
}
internal class ThisModule
{
}
internal enum __enative_startup_state
{
	uninitialized,
	initializing,
	initialized
}
internal static unsafe partial class Module1
{
	internal static bool PerProcessInitialized;
	internal static bool NativeInitialized;
	internal static int UserCount;
	internal static bool OwnsNativeStartup;
	internal static uint __exit_list_size;
	// The exit-list ends hold delegate*<void>* values; they are declared void* because the Mono
	// runtime here aborts on a field whose type is a pointer to a function pointer.
	internal static void* __onexitbegin_m;
	internal static void* __onexitend_m;
	internal static uint __native_dllmain_reason = uint.MaxValue;
	internal static uint __native_vcclrit_reason = uint.MaxValue;
	internal static __enative_startup_state __native_startup_state;
	internal static void* __onexitbegin_app_domain;
	internal static void* __onexitend_app_domain;
	internal static uint __exit_list_size_app_domain;
	// Set once the load stages have run; swapped to 1 by the first process-exit unload.
	internal static int Initialized;
	internal static int Uninitialized;
	internal static bool IsLoading;
	internal static Progress.State PrimaryProgress;
	internal static Progress.State SecondaryProgress;
	internal static Progress.State TertiaryProgress;
	internal static Progress.State FallbackProgress;
	internal static void* InitLockHandle;
	internal static int InitLockCount;

	// The module's initializer tables: native (the MFC DLL state) and per-process (global objects
	// whose destructors go to the process exit list). Entries are function pointers (delegate*<void>,
	// kept as IntPtr: the runtime here has no arrays of function-pointer type); zero is an empty slot.
	private static readonly IntPtr[] nativeInitializers = { (IntPtr)(delegate*<void>)&ConstructPostDllMain };
	private static readonly IntPtr[] perProcessInitializers = { (IntPtr)(delegate*<void>)&RegisterRawDllExit, (IntPtr)(delegate*<void>)&RegisterExitHandler };
	private static PostDllMain* postDllMain;

	private static bool HasInitializers(IntPtr[] table)
	{
		foreach (IntPtr initializer in table)
		{
			if (initializer != IntPtr.Zero) return true;
		}
		return false;
	}

	private static void RunInitializers(IntPtr[] table)
	{
		foreach (IntPtr initializer in table)
		{
			if (initializer != IntPtr.Zero) ((delegate*<void>)initializer)();
		}
	}

	// The native global: attaches the MFC DLL state; its destructor goes to the native exit list,
	// which _cexit runs.
	private static void ConstructPostDllMain()
	{
		postDllMain = InitDllMain((PostDllMain*)@new(8u));
		atexit(&DestroyPostDllMain);
	}

	private static void DestroyPostDllMain()
	{
		ShutdownDllMain(postDllMain);
		delete(postDllMain);
		postDllMain = null;
	}

	/// <summary>The module has per-process managed initializers.</summary>
	internal static bool HasPerProcessInitializers()
	{
		return HasInitializers(perProcessInitializers);
	}

	/// <summary>The module has native initializers.</summary>
	internal static bool HasNativeInitializers()
	{
		return HasInitializers(nativeInitializers);
	}

	/// <summary>
	/// Initializes the default appdomain's share of the module, once per process: the native part
	/// (refused under the loader lock, that is inside DllMain attach or detach) and then the
	/// per-process part with its exit list.
	/// </summary>
	internal static void InitializeDefaultDomain()
	{
		if (HasNativeInitializers() && !NativeInitialized)
		{
			if (!IsOutsideLoaderLock())
			{
				throw new InvalidOperationException("Managed code cannot be initialized under the loader lock.");
			}
			if (__native_startup_state == __enative_startup_state.initializing)
			{
				throw new InvalidOperationException("Native start-up of the module was re-entered.");
			}
			if (__native_startup_state == __enative_startup_state.uninitialized)
			{
				__native_startup_state = __enative_startup_state.initializing;
				RunInitializers(nativeInitializers);
				__native_startup_state = __enative_startup_state.initialized;
				OwnsNativeStartup = true;
			}
			NativeInitialized = true;
		}
		if (HasPerProcessInitializers() && !PerProcessInitialized)
		{
			if (_initatexit_m() == 0)
			{
				throw new InvalidOperationException("The process exit list could not be set up.");
			}
			RunInitializers(perProcessInitializers);
			PerProcessInitialized = true;
		}
	}

	/// <summary>
	/// Load body run by RunGuardedLoad: default appdomain (native and per-process parts), then the
	/// appdomain's exit list and the unload events. Each stage first records its failure message.
	/// </summary>
	internal static void RunLoadStages(LanguageSupport* languageSupport)
	{
		ReportDefaultAppDomainLoadFailure(languageSupport);
		SetHandleMessage((StringHandleSlot*)languageSupport, "The C++ module failed to load during appdomain initialization.\n");
		_initatexit_app_domain();
		RegisterUnloadEvents(languageSupport);
		Initialized = 1;
	}

	/// <summary>
	/// Uninitializes the default appdomain's share when the last user has left: the process exit
	/// list and, if this module started the native part, the native exit list (MFC DLL detach).
	/// </summary>
	internal static void UninitializeDefaultDomain()
	{
		if (PerProcessInitialized || NativeInitialized)
		{
			ExitCallback(null);
		}
	}

	internal static void AllocInitLock(object lockObject)
	{
		InitLockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(lockObject)).ToPointer();
	}

	internal static object GetInitLock()
	{
		if (InitLockHandle == null) return null;
		return GCHandle.FromIntPtr(new IntPtr(InitLockHandle)).Target;
	}

	internal static void FreeInitLock()
	{
		if (InitLockHandle != null)
		{
			GCHandle.FromIntPtr(new IntPtr(InitLockHandle)).Free();
			InitLockHandle = null;
		}
	}
}
