/*
 * UI tests for the rename and patents dialogs, for the rename dialog's data exchange, and for
 * showing a Windows Forms form with a native owner. Modal calls block the test thread, so the user
 * thread finds the dialog's control through Module1's windows table. That thread is joined only
 * after the modal call returns.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static Module1;

// The dialogs run modally on the test thread; a "user" thread waits for the control, looks at it,
// types into it and presses a button.
[Collection("Dialogs")]
public unsafe class DialogTests
{
	/// <summary>
	/// The control is polled every 10 ms under the windows lock until it exists and its parent has
	/// the dialog class "#32770". The button id is posted as the wParam of WM_COMMAND (0x111).
	/// </summary>
	static Thread User(int controlId, string typed, uint button, Action<Win32Window> look)
	{
		var user = new Thread(() =>
		{
			Win32Window control = null;
			while (control == null)
			{
				Thread.Sleep(10);
				lock (windows) control = windows.Values.FirstOrDefault(w => w.Id == controlId && GetWindow((HWND__*)w.Parent)?.ClassName == "#32770");
			}
			SendMessageW((HWND__*)control.Parent, 0u, 0u, 0); // returns once the dialog is initialised and waits for input
			look(control);
			if (typed != null)
			{
				// The typed text is copied into native memory of 2 bytes per character plus 2 and
				// sent as WM_SETTEXT (0x0C).
				char* text = (char*)@new((uint)typed.Length * 2 + 2);
				for (int i = 0; i < typed.Length; i++) text[i] = typed[i];
				SendMessageW((HWND__*)control.Handle, 0x0Cu, 0u, (int)text);
			}
			PostMessageW((HWND__*)control.Parent, 0x111u, button, 0);
		});
		user.Start();
		return user;
	}

	[Theory]
	[InlineData(1u, "Step 2")]
	[InlineData(2u, null)]
	public void RenameShowsTheNameSelectedAndReturnsTheEditedOneOnOk(uint button, string expected)
	{
		string shown = null;
		Thread user = User(11141, "Step 2", button, w => shown = $"{w.ClassName} {w.Text} {w.SelStart}-{w.SelEnd}");
		// OK (1) returns the typed name; Cancel (2) returns null.
		Assert.Equal(expected, RenameItemDialog("Step 1"));
		user.Join();
		// The edit must show the current name with all six characters of "Step 1" selected.
		Assert.Equal("Edit Step 1 0-6", shown);
	}

	[Theory]
	[InlineData(0, "Old")]
	[InlineData(1, "New")]
	public void RenameDataExchangeLoadsAndSaves(int save, string expected)
	{
		var dlg = (CmxuRenameItemDlg*)@new(160);
		HWND__* h = CreateWindowW("#32770", "", 0, null, 0, null);
		WindowAttachHandle((CWnd*)dlg, h);
		CreateWindowW("Edit", "New", 0, h, 11141, null);
		// The dialog's name string lives at offset 116 and its edit control handle at offset 152.
		fixed (char* text = "Old") AtlStringSet((ATL.AtlStringHandle*)((byte*)dlg + 116), text);
		// The exchange object holds the save flag at byte 0 and the dialog at byte 4.
		var pDX = (CDataExchange*)@new(8);
		*(int*)pDX = save;
		*(int*)((byte*)pDX + 4) = (int)dlg;
		// Loading (0) pushes "Old" into the edit; saving (1) pulls "New" from it. Either way, the
		// string and the edit end equal.
		RenameDialogDataExchange(dlg, pDX);
		Assert.Equal(expected, new string(GetCharBufferData((ATL.AtlCharBuffer*)((byte*)dlg + 116))));
		Assert.Equal(expected, GetWindow(*(HWND__**)((byte*)dlg + 152)).Text);
		DestroyWindow(h);
	}

	[Fact]
	public void PatentsDialogShowsTheNotice()
	{
		string shown = null;
		Thread user = User(11068, null, 1u, w => shown = w.Text);
		Assert.Equal(1, PatentsDialog());
		user.Join();
		char* notice = (char*)@new(512);
		// The notice must match string resource 13001, read into 256 characters (512 bytes).
		LoadStringW(AfxGetInstanceHandleHelper(), 13001u, notice, 256);
		Assert.Equal(new string(notice), shown);
		Assert.Contains("patent", shown);
	}

	class Owner : Microsoft.VisualC.MFC.CWin32Window
	{
		public IntPtr Given;
		public Owner(HWND__* hWnd) : base(hWnd) { }
		/// <summary>
		/// Records the handle WinForms reads from the owner.
		/// </summary>
		public override IntPtr Handle => Given = base.Handle;
	}

	[Fact]
	public void FormShownWithANativeOwnerIsGivenItsHandle()
	{
		HWND__* native = CreateWindowW("#32770", "", 0, null, 0, null);
		var owner = new Owner(native);
		using (var form = new Form())
		{
			var timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += (s, e) => { timer.Stop(); form.Close(); };
			form.Shown += (s, e) => timer.Start();
			// The timer closes the form 100 ms after it is shown; closing a modal form this way
			// gives Cancel.
			Assert.Equal(DialogResult.Cancel, form.ShowDialog(owner));
		}
		Assert.Equal((IntPtr)native, owner.Given);
		// Closing the form must leave the native owner window alive.
		Assert.NotNull(GetWindow(native));
		DestroyWindow(native);
	}
}
