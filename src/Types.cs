/*
 * The module's own native classes, declared by size and read by byte offset like those in
 * src/std/mswUI.cs. Offsets named in the comments are the ones the module's functions use.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace msclr.delegate_map.@internal
{
	/// <summary>Delegate-map sink holder: GCHandle of the managed proxy at +4.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct fn { }
}

[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct CmxuActionStack { }
/// <summary>Context handed to the context-update worker: the count of updates it has run +0.</summary>
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct CmxuContext { }
/// <summary>Hidden window that runs queued notifications: HWND +32, reference count +124 (1 when made).</summary>
[StructLayout(LayoutKind.Sequential, Size = 128), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct CmxuDispatchWnd { }
/// <summary>
/// The explorer frame window: HWND +32, active item +340, flags +448/+451/+741, created +528,
/// managed explorer control (GCHandle) +600, shown +827; the sub-object at +84 reaches the HWND at -52.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 840), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct CmxuExplorerFrame
{
	[StructLayout(LayoutKind.Sequential, Size = 56)] internal struct ItemViewInfo { }
	[StructLayout(LayoutKind.Sequential, Size = 56)] internal struct StatusBarTextInfo { }
	/// <summary>tagMSG* +0, event +4, handled +8, reference count +12.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct PretranslateMsgInfo { }
}
/// <summary>
/// Help strings with their context ids (and is-alternate flags): active help +0/+28/+32, topic
/// +36/+64/+68, alternate +72/+100/+104; floating help +108/+136, topic +140/+168, alternate
/// +172/+200. A topic overrides the alternate, which overrides the help; +69 forces the topics.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 204), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct CmxuHelpInfo { }
/// <summary>Help window base: HWND +32, frame HWND +84 (takes the focus back), HTML view +88 (released on destroy).</summary>
[StructLayout(LayoutKind.Sequential, Size = 96), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct CmxuItemHelpBase { }
[StructLayout(LayoutKind.Sequential, Size = 96), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct CmxuItemHelpFloatingFrame { }
/// <summary>Help pane: HWND +32, owner help window +100 (read as a whole pointer, hence 108 bytes).</summary>
[StructLayout(LayoutKind.Sequential, Size = 108), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct CmxuItemHelpPane { }
/// <summary>
/// Help window: HWND +32, pane windows +88 and +104 (their text: the active and the floating help)
/// with their selected flags +96/+112 (a selected pane keeps its 27-pixel caption in the splitter)
/// and floating flags +97/+113, splitter (CniSplitterWnd*) +116, current item +120, splitter ratio
/// saved while a pane is selected +128, help info +140, layout deferral count +344.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 352), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct CmxuItemHelpWnd { }
/// <summary>Item tool bar; its ToolBarWrapper interface sits at +8.</summary>
[StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct CmxuItemToolBar { }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct CmxuMaxObserver { }
/// <summary>Patents dialog: control window +116.</summary>
[StructLayout(LayoutKind.Sequential, Size = 160), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct CmxuPatentsDlg { }
/// <summary>Rename dialog: name (CString) +116, edit control window +120 (its HWND +152).</summary>
[StructLayout(LayoutKind.Sequential, Size = 160), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct CmxuRenameItemDlg { }
/// <summary>Splash screen window: HWND +32, timer id +176.</summary>
[StructLayout(LayoutKind.Sequential, Size = 184), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct CmxuSplashScreen { }
[StructLayout(LayoutKind.Sequential, Size = 20), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct CmxuViewWithHelp { }
[StructLayout(LayoutKind.Sequential, Size = 40), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct CmxuWnd { }
[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct DebugLogHost { }
internal struct AppWrapper { }
internal struct ObserverWrapper { }
internal struct ToolBarWrapper { }
internal struct PrimaryWrapper { }
internal struct SecondaryWrapper { }
internal struct GenericWrapper { }
/// <summary>Current-item holder of the help window: the item at +0.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct ItemHolder { }
/// <summary>Holds the application interface (ImxApp*) at +0.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct AppHolder { }

/// <summary>
/// Notification target: vtable +0 (8-byte slots: 0 NotifySelectionDelayed, 1 NotifyItemSelected).
/// Each dispatch is vtable +0 (its class's; slot 0 its delivery, if any), target +4 (0 in a clone),
/// item id +12 (owned).
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 64), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct CmxuNotifyTarget
{
	[StructLayout(LayoutKind.Sequential, Size = 64)] internal struct BaseDispatch { }
	[StructLayout(LayoutKind.Sequential, Size = 56)] internal struct NotifySelectedInfo { }
	[StructLayout(LayoutKind.Sequential, Size = 64)] internal struct NotifyAddItemDispatch { }
	[StructLayout(LayoutKind.Sequential, Size = 64)] internal struct NotifyRemoveItemDispatch { }
	[StructLayout(LayoutKind.Sequential, Size = 64)] internal struct NotifyRemovingItemDispatch { }
	/// <summary>Attribute count +64, attributes +68 (the caller's array).</summary>
	[StructLayout(LayoutKind.Sequential, Size = 72)] internal struct NotifyItemAttributeChangeDispatch { }
	/// <summary>Context window +64, immediate +68.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 72)] internal struct NotifyItemSelectedDispatch { }
	/// <summary>Context window +64.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 68)] internal struct NotifyDelayedSelectedDispatch { }
	/// <summary>Values +64, +68, +72 (the constructor takes them as +64, +72, +68).</summary>
	[StructLayout(LayoutKind.Sequential, Size = 76)] internal struct NotifyUpdateUIDispatch { }
	/// <summary>Active views only +64, asynchronous +68, message +72, parameters +76 and +80.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 84)] internal struct NotifyUpdateItemViewsDispatch { }
	/// <summary>Context +64, help type +68, help path +72, help context id +100.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 104)] internal struct NotifySetActiveHelpDispatch { }
	/// <summary>View id +64, context +84, help type +88, help path +92, help context id +120.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 124)] internal struct NotifySetActiveViewHelpDispatch { }
}
