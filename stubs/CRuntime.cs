/*
 * Stand-in for the C runtime and the C++/CLI start-up runtime that the module links against.
 * The heap (operator new/delete) hands out blocks from an arena mapped below 2 GiB, because the
 * module keeps pointers in 4-byte ints; freed blocks go to a free list and are reused.
 * Exit lists (process, appdomain) hold pointers encoded with a per-process cookie; the first
 * commit sizes them in 4-byte slots (32 slots, 128 bytes), so on a 64-bit runtime they hold half
 * as many 8-byte entries and grow by reallocation. The native exit list is what _cexit runs.
 * A failed module load throws ModuleLoadException with the failing stage's message.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>The module could not be loaded; NestedException is a failure of the rollback.</summary>
internal class ModuleLoadException : Exception
{
	internal ModuleLoadException(string message, Exception inner, Exception nested = null) : base(message, inner)
	{
		NestedException = nested;
	}

	internal Exception NestedException { get; }
}

internal static unsafe partial class Module1
{
	[DllImport("libc", SetLastError = true)]
	private static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);

	private const int ArenaSize = 64 << 20;
	private static readonly object heapLock = new object();
	private static byte* arenaNext;
	private static byte* arenaEnd;
	// Free blocks, each a header of two ints (size, next free block) before the user data.
	private static int freeList;

	private static void MapArena()
	{
		for (long hint = 0x10000000; hint < 0x70000000; hint += 0x08000000)
		{
			IntPtr p = mmap(new IntPtr(hint), new UIntPtr(ArenaSize), 3, 0x22, -1, IntPtr.Zero);
			if (p != new IntPtr(-1) && (long)p + ArenaSize <= 0x7fffffff)
			{
				arenaNext = (byte*)p;
				arenaEnd = arenaNext + ArenaSize;
				return;
			}
		}
		throw new OutOfMemoryException("no address range below 2 GiB for the module heap");
	}

	internal static void* @new(uint size)
	{
		uint need = (size + 15u) & ~7u;
		lock (heapLock)
		{
			int* link = null;
			for (int block = freeList; block != 0; block = *((int*)block + 1))
			{
				if ((uint)*(int*)block >= need)
				{
					if (link == null) freeList = *((int*)block + 1); else *link = *((int*)block + 1);
					for (byte* b = (byte*)block + 8; b < (byte*)block + *(int*)block; b++) *b = 0;
					return (byte*)block + 8;
				}
				link = (int*)block + 1;
			}
			if (arenaNext == null) MapArena();
			if (arenaNext + need > arenaEnd) throw new OutOfMemoryException();
			byte* fresh = arenaNext;
			arenaNext += need;
			*(int*)fresh = (int)need;
			return fresh + 8;
		}
	}

	internal static void delete(void* p)
	{
		if (p == null) return;
		lock (heapLock)
		{
			int* block = (int*)((byte*)p - 8);
			block[1] = freeList;
			freeList = (int)block;
		}
	}

	// Placement delete: the storage belongs to the caller, so nothing is freed.
	internal static void delete(void* p, void* place)
	{
	}

	internal static int memmove_s(void* dest, uint destSize, void* src, uint count)
	{
		if (count == 0) return 0;
		if (dest == null || src == null) return 22; // EINVAL
		if (destSize < count) return 34; // ERANGE
		byte* d = (byte*)dest, s = (byte*)src;
		// A destination above an overlapping source is copied from the end, so no byte is read after it is written.
		if (d > s && d < s + count) for (uint i = count; i-- > 0;) d[i] = s[i];
		else for (uint i = 0; i < count; i++) d[i] = s[i];
		return 0;
	}

	/// <summary>Whether c starts a two-byte character in the ANSI code page (never in UTF-8 or single-byte ones).</summary>
	internal static int isleadbyte(int c)
	{
		Encoding ansi = Encoding.Default;
		if (c < 0x80 || c > 0xff || ansi.IsSingleByte || ansi.CodePage == 65001) return 0;
		char[] chars = new char[2];
		return ansi.GetDecoder().GetChars(new[] { (byte)c }, 0, 1, chars, 0, false) == 0 ? 1 : 0;
	}

	internal static void _invalid_parameter_noinfo()
	{
		throw new InvalidOperationException("Invalid parameter: checked iterator failure.");
	}

	private static IntPtr pointerCookie;

	internal static void* _encode_pointer(void* p)
	{
		if (pointerCookie == IntPtr.Zero)
		{
			IntPtr cookie = (IntPtr)(nint)(((long)Environment.TickCount * 0x9E3779B1L ^ Environment.ProcessorCount) | 1);
			System.Threading.Interlocked.CompareExchange(ref pointerCookie, cookie, IntPtr.Zero);
		}
		return (void*)((nint)p ^ (nint)pointerCookie);
	}

	internal static void* _decode_pointer(void* p) => _encode_pointer(p);

	/// <summary>Appends to the process exit list that _initatexit_m set up; 0 on success, -1 without a list.</summary>
	internal static int _atexit_m(delegate*<void> func)
	{
		if (!TryEnterLock()) return -1;
		try
		{
			if (__exit_list_size == 0) return -1;
			byte* begin = (byte*)_decode_pointer(__onexitbegin_m), end = (byte*)_decode_pointer(__onexitend_m);
			if (end + sizeof(void*) > begin + __exit_list_size * 4u)
			{
				byte* grown = (byte*)Marshal.ReAllocHGlobal((IntPtr)begin, (IntPtr)(__exit_list_size * 8u)).ToPointer();
				end = grown + (end - begin);
				begin = grown;
				__exit_list_size *= 2u;
				__onexitbegin_m = _encode_pointer(begin);
			}
			*(void**)end = _encode_pointer(func);
			__onexitend_m = _encode_pointer(end + sizeof(void*));
			return 0;
		}
		finally
		{
			TryExitLock();
		}
	}

	// Runs an exit list last entry first, once (entries added meanwhile run too), then frees it
	// and releases the init lock that its set-up took.
	private static void RunExitList(ref void* begin, ref void* end, ref uint slots)
	{
		if (slots == 0) return;
		for (;;)
		{
			void** first = (void**)_decode_pointer(begin), last = (void**)_decode_pointer(end);
			if (last <= first) break;
			end = _encode_pointer(last - 1);
			((delegate*<void>)_decode_pointer(last[-1]))();
		}
		Marshal.FreeHGlobal((IntPtr)_decode_pointer(begin));
		begin = end = null;
		slots = 0;
		ReleaseInitLock();
	}

	internal static void _exit_callback() => RunExitList(ref __onexitbegin_m, ref __onexitend_m, ref __exit_list_size);

	internal static void _app_exit_callback() => RunExitList(ref __onexitbegin_app_domain, ref __onexitend_app_domain, ref __exit_list_size_app_domain);

	private static readonly Stack<IntPtr> nativeExitList = new Stack<IntPtr>();

	internal static int atexit(delegate*<void> func)
	{
		lock (nativeExitList) nativeExitList.Push((IntPtr)func);
		return 0;
	}

	/// <summary>Runs the native exit list, last entry first, and flushes the standard streams.</summary>
	internal static void _cexit()
	{
		for (;;)
		{
			IntPtr func;
			lock (nativeExitList)
			{
				if (nativeExitList.Count == 0) break;
				func = nativeExitList.Pop();
			}
			((delegate*<void>)func)();
		}
		Console.Out.Flush();
		Console.Error.Flush();
	}

	internal static void ChainException(Exception inner, Exception nested)
	{
		throw new ModuleLoadException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", inner, nested);
	}

	internal static void ReportErrorWithException(string message, Exception inner)
	{
		throw new ModuleLoadException(message, inner);
	}

	private static readonly List<EventHandler> shutdownHandlers = new List<EventHandler>();
	private static bool shutdownHooked;

	/// <summary>Runs handler once at process exit or appdomain unload; a handler already registered is not added again.</summary>
	internal static void RegisterShutdownHandler(EventHandler handler)
	{
		lock (shutdownHandlers)
		{
			if (!shutdownHooked)
			{
				AppDomain.CurrentDomain.ProcessExit += RunShutdownHandlers;
				AppDomain.CurrentDomain.DomainUnload += RunShutdownHandlers;
				shutdownHooked = true;
			}
			if (!shutdownHandlers.Contains(handler)) shutdownHandlers.Add(handler);
		}
	}

	private static void RunShutdownHandlers(object sender, EventArgs e)
	{
		EventHandler[] handlers;
		lock (shutdownHandlers)
		{
			handlers = shutdownHandlers.ToArray();
			shutdownHandlers.Clear();
		}
		for (int i = handlers.Length - 1; i >= 0; i--) handlers[i](sender, e);
	}
}
