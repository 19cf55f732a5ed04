/*
 * Exercises the module's startup and shutdown state: a guarded load, exit callback dispatch,
 * rollback after a failed load, and the startup-pending and loader-lock checks. All of these tests
 * share static module state. Each one therefore starts from Reset, and the class sits in its own
 * collection.
 */
using System;
using Xunit;

[Collection("startup")]
public unsafe class StartupTests
{
	static int exits;
	static void CountExit() => exits++;

	/// <summary>
	/// Returns every static flag, counter and reason these tests read to its starting value.
	/// MaxValue leaves both reasons unset.
	/// </summary>
	static void Reset()
	{
		Module1.PerProcessInitialized = Module1.NativeInitialized = Module1.OwnsNativeStartup = false;
		Module1.UserCount = 0;
		Module1.__native_startup_state = __enative_startup_state.uninitialized;
		Module1.__native_dllmain_reason = Module1.__native_vcclrit_reason = uint.MaxValue;
		Module1.ResetInitialized();
		Module1.ResetUninitialized();
	}

	static LanguageSupport* NewLanguageSupport() => Module1.ConstructLanguageSupport((LanguageSupport*)Module1.@new(4u));

	[Fact]
	public void LoadThenProcessExitRunsEachExitCallbackOnce()
	{
		Reset();
		// Both counters start at 1, so the test can see the load raise them to 2 and the exit
		// bring them back to 1.
		Module1.afxDllAttached = Module1.afxRawDllAttached = 1;
		LanguageSupport* ls = NewLanguageSupport();
		Module1.RunGuardedLoad(ls);
		Assert.Equal((1, 2, 2), (Module1.UserCount, Module1.afxDllAttached, Module1.afxRawDllAttached));
		Assert.False(Module1.IsNativeStartupPending());
		exits = 0;
		for (int i = 0; i < 20; i++)
			Assert.Equal(0, Module1._atexit_m(&CountExit));
		// Two process-exit events plus a direct exit callback must still run each callback once
		// and drop the user count to 0.
		Module1.OnProcessExit(null, EventArgs.Empty);
		Module1.OnProcessExit(null, EventArgs.Empty);
		Module1.ExitCallback(null);
		Assert.Equal((20, 0, 1, 1), (exits, Module1.UserCount, Module1.afxDllAttached, Module1.afxRawDllAttached));
		Assert.True(Module1.InitLockHandle == null && Module1.IsNativeStartupPending());
		Module1.DisposeLanguageSupport(ls);
		Module1.delete(ls);
		// Restores the counters to 0, since Reset does not touch them.
		Module1.afxDllAttached = Module1.afxRawDllAttached = 0;
	}

	[Fact]
	public void FailingStageReportsItsMessageAndRollsBackTheUserCount()
	{
		Reset();
		Module1.__native_dllmain_reason = 1; // inside DllMain attach: the loader lock is held
		LanguageSupport* ls = NewLanguageSupport();
		int p = (int)ls;
		var e = Assert.Throws<ModuleLoadException>(() => Module1.RunGuardedLoad((LanguageSupport*)p));
		// With the lock held, a load stage fails. The ModuleLoadException carries that stage's
		// message over an InvalidOperationException, and the user count goes back to 0.
		Assert.Equal("The C++ module failed to load while attempting to initialize the default appdomain.\n", e.Message);
		Assert.IsType<InvalidOperationException>(e.InnerException);
		Assert.Equal(0, Module1.UserCount);
		Module1.DisposeLanguageSupport(ls);
		Module1.delete(ls);
		Reset();
	}

	[Fact]
	public void StartupPendingAndLoaderLockCases()
	{
		Reset();
		// Startup stays pending until the startup state is initialized; setting the per-process
		// flag alone does not clear it.
		Assert.True(Module1.IsNativeStartupPending());
		Module1.PerProcessInitialized = true;
		Assert.True(Module1.IsNativeStartupPending());
		Module1.__native_startup_state = __enative_startup_state.initialized;
		Assert.False(Module1.IsNativeStartupPending());
		// Of the cases checked, only dllmain reason 1 with a vcclrit reason other than 0 counts as
		// inside the loader lock.
		Assert.True(Module1.IsOutsideLoaderLock());
		Module1.__native_dllmain_reason = 1;
		Assert.False(Module1.IsOutsideLoaderLock());
		Module1.__native_vcclrit_reason = 0;
		Assert.True(Module1.IsOutsideLoaderLock());
		Module1.__native_vcclrit_reason = uint.MaxValue;
		Module1.__native_dllmain_reason = 2;
		Assert.True(Module1.IsOutsideLoaderLock());
		Reset();
	}
}
