/*
 * Stand-in for the host's managed UI library: the explorer (docking) control with its views, tools,
 * tooltip, menus, batched changes and a message-filter event, the view and tool descriptions, the
 * managed view id, the event and message argument types and the shared image list (a list of icon
 * handles).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

/// <summary>Managed view id: the view's GUID and instance.</summary>
internal struct ViewId : IEquatable<ViewId>
{
	internal readonly Guid Id;
	internal readonly int Instance;

	internal ViewId(Guid id, int instance)
	{
		Id = id;
		Instance = instance;
	}

	public bool Equals(ViewId other) => Id == other.Id && Instance == other.Instance;
}

/// <summary>A view docked in the explorer: visibility, pinned (else auto-hidden), options and its place in the layout.</summary>
internal sealed class ViewInfo
{
	internal ViewId Id;
	internal string Name;
	internal bool Visible = true, Pinned = true, CanClose = true, CanFloat = true, CanPin = true;
	// Set by the frame's layout: place among the docked views, among the auto-hide tabs, close button shown.
	internal int DockIndex = -1, TabIndex = -1;
	internal bool CloseButton;

	public override string ToString() =>
		$"{Name} ({(Visible ? "visible" : "hidden")}, {(Pinned ? "pinned" : "auto-hidden")}" +
		(DockIndex >= 0 ? $", dock {DockIndex}" : "") + (TabIndex >= 0 ? $", tab {TabIndex}" : "") +
		$", {(CanClose ? "c" : "-")}{(CanFloat ? "f" : "-")}{(CanPin ? "p" : "-")}{(CloseButton ? " [x]" : "")})";
}

/// <summary>A tool of the explorer: its command id and keyboard shortcut.</summary>
internal sealed class ToolInfo
{
	internal int CommandId;
	internal Keys Shortcut;
}

internal class EventArgsWithView : EventArgs
{
	internal ViewInfo View;
}

internal enum BeginChangeType
{
	Layout
}

/// <summary>A message offered to the control's filter; a handler sets Handled to swallow it.</summary>
internal class MessageHandler : EventArgs
{
	internal IntPtr HWnd, WParam, LParam;
	internal int Msg;
	internal bool Handled;
}

internal static class SharedImageList
{
	/// <summary>Adds the icon and returns its index; a null handle is not an icon.</summary>
	internal static int AddIcon(List<IntPtr> list, IntPtr hIcon)
	{
		if (hIcon == IntPtr.Zero) throw new ArgumentException("Not a valid icon handle.", nameof(hIcon));
		list.Add(hIcon);
		return list.Count - 1;
	}
}

/// <summary>The explorer control a frame owns.</summary>
internal sealed class ExplorerControl
{
	internal readonly List<ViewInfo> Views = new List<ViewInfo>();
	internal readonly List<ToolInfo> Tools = new List<ToolInfo>();
	internal List<IntPtr> ImageList { get; } = new List<IntPtr>();
	internal bool CanClosePanes { get; set; }
	internal bool MenuShown;
	internal ViewInfo ActiveView;
	internal bool ToolTipShown;
	internal int ToolTipX, ToolTipY, ToolTipImageType, ToolTipImageIndex = -1;
	internal string ToolTipTitle, ToolTipText;
	private readonly Stack<BeginChangeType> changes = new Stack<BeginChangeType>();
	internal volatile int CompletedBatches;

	/// <summary>Raised for each message of the control's thread before it is dispatched.</summary>
	internal event EventHandler<MessageHandler> FilterMessage;

	internal ViewInfo AddView(ViewId id, string name)
	{
		var view = new ViewInfo { Id = id, Name = name };
		Views.Add(view);
		return view;
	}

	internal bool FindView(ViewId id, out ViewInfo view)
	{
		view = Views.FirstOrDefault(v => v.Id.Equals(id));
		return view != null;
	}

	internal void HideView(ViewInfo view) => view.Visible = false;

	internal void PinView(ViewInfo view) => view.Pinned = true;

	internal void AutoHideView(ViewInfo view) => view.Pinned = false;

	internal void UpdateViewOptions(ViewInfo view, bool canClose, bool canFloat, bool canPin)
	{
		view.CanClose = canClose;
		view.CanFloat = canFloat;
		view.CanPin = canPin;
	}

	internal void ShowToolTip(int x, int y, string title, string text, int imageType, int imageIndex)
	{
		ToolTipShown = true;
		ToolTipX = x;
		ToolTipY = y;
		ToolTipTitle = title;
		ToolTipText = text;
		ToolTipImageType = imageType;
		ToolTipImageIndex = imageIndex;
	}

	internal void HideToolTip() => ToolTipShown = false;

	internal bool IsMenuShown() => MenuShown;

	internal void CloseMenus() => MenuShown = false;

	/// <summary>Batches nest; the outermost EndChanges completes a batch.</summary>
	internal void BeginChanges(BeginChangeType type) => changes.Push(type);

	internal void EndChanges(BeginChangeType type)
	{
		if (changes.Count == 0 || changes.Peek() != type) throw new InvalidOperationException($"EndChanges({type}) without BeginChanges({type}).");
		changes.Pop();
		if (changes.Count == 0) CompletedBatches++;
	}

	/// <summary>Offers a message to the filter's handlers; whether one handled it.</summary>
	internal bool PreFilterMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
	{
		var message = new MessageHandler { HWnd = hWnd, Msg = msg, WParam = wParam, LParam = lParam };
		FilterMessage?.Invoke(this, message);
		return message.Handled;
	}

	public override string ToString() =>
		$"views [{string.Join("; ", Views)}], close panes {(CanClosePanes ? "on" : "off")}, tooltip " +
		(ToolTipShown ? $"\"{ToolTipTitle}\"/\"{ToolTipText}\" at {ToolTipX},{ToolTipY} type {ToolTipImageType} image {ToolTipImageIndex}" : "hidden") +
		$", menus {(MenuShown ? "open" : "closed")}, {ImageList.Count} icons, {CompletedBatches} layout batches";
}
