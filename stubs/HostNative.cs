/*
 * Stand-in for the host program's native API that the module calls: the application object
 * (start, stop, QueryInterface), item ids (NIIM: GUID, instance and a path string on the heap),
 * the message wait, the debug-message sink, the HTML view, the two-pane splitter and input
 * streams (a stream handle is a GCHandle to a System.IO.Stream), plus the shared id, rectangle
 * and interface types of its headers.
 */
global using ProviderDataType = __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0031;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct CmxApp { } // refcount +4, started +8, context id +12
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct CmxMaxApp { }
[StructLayout(LayoutKind.Sequential, Size = 52)] internal struct NiimGuid { } // GUID +0, instance +16, path (wchar*) +20
[StructLayout(LayoutKind.Sequential, Size = 52)] internal struct CNIIM { }
[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct _mxViewID { public Guid Id; public int Instance; }
[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct _mxCmdID { }
[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct CmxCmdID { }
internal struct CniBStr { }
[StructLayout(LayoutKind.Sequential, Size = 28)] internal struct CniInStream { } // stream +4, byte order +24
internal struct CniStreamBase { internal enum ByteOrder { LittleEndian, BigEndian } }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CniRect { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CniSize { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CniHTMLView { } // initialised count +0
internal unsafe struct CniSplitterWnd { public fixed int Window[2]; public fixed byte Visible[2]; public fixed double Ratio[2]; public fixed int Size[2]; }
internal struct IEnumNIIM { }
internal struct ImxApp { }
internal struct ImxEnumActions { }
internal struct ImxItemUI { }
internal struct ImxQueueableJob { }
internal struct ImxStatusbarSite { }
internal struct ImxToolbar { }
internal struct SelectedItemList { }
internal struct SelectedItemSet { }
internal enum __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016 { mxHelpType_Alternate, mxHelpType_Floating, mxHelpType_Active }
internal enum __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0031 { mxImageType_None, mxImageType_Info, mxImageType_Warning, mxImageType_Error, mxImageType_Question, mxImageType_Icon }
internal enum __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0032 { mxWizard_New }

internal static unsafe partial class Module1
{
	internal static readonly Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");
	internal static readonly List<string> debugMessages = new List<string>();
	private static int startedApps;

	internal static int MxApplicationStart(CmxApp* app, uint contextID)
	{
		if (*(int*)((byte*)app + 8) != 0) return 1; // S_FALSE: already started
		*(int*)((byte*)app + 8) = 1;
		*(uint*)((byte*)app + 12) = contextID;
		Interlocked.Increment(ref startedApps);
		return 0;
	}

	internal static void MxApplicationStop(CmxApp* app)
	{
		if (*(int*)((byte*)app + 8) != 0)
		{
			*(int*)((byte*)app + 8) = 0;
			Interlocked.Decrement(ref startedApps);
		}
	}

	internal static bool IsMxInitialized() => startedApps > 0;

	/// <summary>The application object answers for IUnknown (and its own interfaces, none of which the module asks for).</summary>
	internal static int AppQueryInterface(CmxApp* app, _GUID* iid, void** ppv)
	{
		if (*(Guid*)iid == IID_IUnknown)
		{
			*(int*)ppv = (int)app;
			Interlocked.Increment(ref *(int*)((byte*)app + 4));
			return 0;
		}
		*(int*)ppv = 0;
		return unchecked((int)0x80004002);
	}

	internal static void NIIMInit(NiimGuid* id, Guid guid, int instance, string path)
	{
		*(Guid*)id = guid;
		*(int*)((byte*)id + 16) = instance;
		*(int*)((byte*)id + 20) = 0;
		if (path == null) return;
		char* text = (char*)@new((uint)(path.Length + 1) * 2);
		for (int i = 0; i < path.Length; i++) text[i] = path[i];
		*(int*)((byte*)id + 20) = (int)text;
	}

	internal static void NIIMCopy(NiimGuid* dst, NiimGuid* src)
	{
		char* path = (char*)*(int*)((byte*)src + 20);
		NIIMInit(dst, *(Guid*)src, *(int*)((byte*)src + 16), path == null ? null : new string(path));
	}

	internal static string NIIMPath(NiimGuid* id) => *(int*)((byte*)id + 20) == 0 ? null : new string((char*)*(int*)((byte*)id + 20));

	/// <summary>The item id's destructor: frees its path and clears it.</summary>
	internal static void NIIMCleanup(NiimGuid* id)
	{
		delete((void*)*(int*)((byte*)id + 20));
		for (int i = 0; i < 52; i++) ((byte*)id)[i] = 0;
	}

	internal static bool AreEqual(CNIIM* a, NiimGuid* b) =>
		*(Guid*)a == *(Guid*)b && *(int*)((byte*)a + 16) == *(int*)((byte*)b + 16) && NIIMPath((NiimGuid*)a) == NIIMPath(b);

	/// <summary>Waits until one of the events (an array of 32-bit handles) is set; the index, or 258 on time-out.</summary>
	internal static uint NiMsgWaitForObjects2(void** handles, uint count, uint timeoutMs)
	{
		var events = new WaitHandle[count];
		for (int i = 0; i < count; i++) events[i] = (WaitHandle)GetKernelObject((void*)((int*)handles)[i]);
		int index = WaitHandle.WaitAny(events, (int)timeoutMs);
		return index == WaitHandle.WaitTimeout ? 258u : (uint)index;
	}

	internal static void mxwDisplayDebugMsgW(int traceLevel, char* fileName, int lineNumber, char* functionName, char* msg)
	{
		string line = $"{new string(fileName)}({lineNumber}): {new string(functionName)}: [{traceLevel}] {new string(msg)}";
		lock (debugMessages) debugMessages.Add(line);
		System.Diagnostics.Trace.WriteLine(line);
	}

	internal static void HtmlViewInitialize(CniHTMLView* view) => (*(int*)view)++;

	internal static double SplitterGetRatio(CniSplitterWnd* s, int pane) => s->Ratio[pane];

	/// <summary>Sets the share (ratio of total) of the pane that shows hWnd; the other pane gets the rest.</summary>
	internal static void SplitterSetRatio(CniSplitterWnd* s, HWND__* hWnd, double total, double ratio, bool redraw)
	{
		int pane = s->Window[1] == (int)hWnd ? 1 : 0;
		s->Ratio[pane] = ratio;
		s->Ratio[1 - pane] = 1.0 - ratio;
		s->Size[pane] = (int)(total * ratio);
		s->Size[1 - pane] = (int)(total * (1.0 - ratio));
	}

	internal static void SplitterSetSize(CniSplitterWnd* s, int pane, int size, bool redraw) => s->Size[pane] = size;

	internal static void SplitterSetVisible(CniSplitterWnd* s, int pane, bool visible, bool flag, bool redraw) => s->Visible[pane] = (byte)(visible ? 1 : 0);

	/// <summary>Reads up to count bytes from the stream behind the handle; the number read.</summary>
	internal static uint NiStreamRead(int stream, void* buffer, uint count)
	{
		var s = (Stream)GCHandle.FromIntPtr(new IntPtr(stream)).Target;
		byte[] bytes = new byte[count];
		int read = s.Read(bytes, 0, (int)count);
		Marshal.Copy(bytes, 0, (IntPtr)buffer, read);
		return (uint)read;
	}
}
