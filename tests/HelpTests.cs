/*
 * Drives the item help window and its help-info block through the module's exported functions,
 * reaching private fields by fixed byte offsets into raw @new memory. Help info sits 140 bytes
 * into the window. The two pane wrappers are read through the pointers at offsets 88 and 104, and
 * the splitter through the pointer at 116. Setters go through the shared Set table, so a theory
 * can pick plain, alternate or topic help by index.
 */
using System.Threading;
using Xunit;
using HelpType = __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016;

// Item help info and the help window's panes and splitter.
[Collection("help")]
public unsafe class HelpTests
{
	delegate bool Setter(CmxuHelpInfo* h, HelpType type, std.ElementType* help, uint id);
	/// <summary>
	/// Ordered plain, alternate, topic. The override test relies on this order, with each index
	/// overriding the ones before it. The change test uses (setter + 1) % 3 to reach a different
	/// setter.
	/// </summary>
	static readonly Setter[] Set = { Module1.SetItemHelp, Module1.SetItemHelpAlternate, Module1.SetItemHelpTopic };

	/// <summary>
	/// Builds a wide string in a fresh 28-byte block, the element size the string helpers use, so
	/// it can be passed as help text.
	/// </summary>
	static std.ElementType* W(string s)
	{
		var p = (std.ElementType*)Module1.@new(28);
		Module1.StdWStringFromString(p, s);
		return p;
	}

	static CmxuHelpInfo* Info(void* w) => (CmxuHelpInfo*)((byte*)w + 140);
	/// <summary>
	/// Reads the pointer stored at offset at, then the window handle 32 bytes into the object it
	/// points to.
	/// </summary>
	static HWND__* Pane(CmxuItemHelpWnd* w, int at) => *(HWND__**)(*(int*)((byte*)w + at) + 32);
	static Win32Window Win(CmxuItemHelpWnd* w, int at) => Module1.GetWindow(Pane(w, at));

	[Fact]
	public void HelpWindowShowsTheItemsHelpOnceTheUpdateEnds()
	{
		CmxuItemHelpWnd* w = Module1.CreateItemHelpWnd(null);
		var item = (ItemHolder*)Module1.@new(4);
		*(int*)item = 7;
		Module1.UpdateHelpForItem(w, item);
		// Deferring twice nests. After the first release, the active pane is still empty. Only the
		// second release lays out the help set in between.
		Module1.SetLayoutDeferred(w, true);
		Module1.SetLayoutDeferred(w, true);
		Module1.SetItemHelp(Info(w), HelpType.mxHelpType_Active, W("intro.htm"), 5);
		// Topic help, set after plain help of the same type, is what the active pane ends up
		// showing.
		Module1.SetItemHelpTopic(Info(w), HelpType.mxHelpType_Active, W("steps.htm"), 9);
		Module1.SetItemHelp(Info(w), HelpType.mxHelpType_Floating, W("float.htm"), 3);
		Module1.SetLayoutDeferred(w, false);
		Assert.Equal("", Win(w, 88).Text);
		Module1.SetLayoutDeferred(w, false);
		Assert.Equal("steps.htm", Win(w, 88).Text);
		Assert.Equal("float.htm", Win(w, 104).Text);
		var s = (CniSplitterWnd*)*(int*)((byte*)w + 116);
		s->Ratio[0] = 0.25;
		// WM_SIZE (5) with lParam 0x00C80064 packs width 100 and height 200, so the 0.25 ratio
		// gives a first pane size of 25.
		Module1.SendMessageW(*(HWND__**)((byte*)w + 32), 5, 0, 0x00C80064);
		Assert.Equal(25, s->Size[0]);
		// Updating with the same item keeps the help. Changing the item's first int to 8 and
		// updating again clears both the content and the active context id.
		Module1.UpdateHelpForItem(w, item);
		Assert.True(Module1.HasHelpContent(w));
		*(int*)item = 8;
		Module1.UpdateHelpForItem(w, item);
		Assert.False(Module1.HasHelpContent(w));
		Assert.Equal(0u, Module1.GetActiveHelpContextId(Info(w)));
	}

	[Theory]
	[InlineData(false, 1)]
	[InlineData(false, 2)]
	[InlineData(false, 3)]
	[InlineData(true, 1)]
	[InlineData(true, 2)]
	[InlineData(true, 3)]
	public void TopicOverridesAlternateOverridesPlainHelp(bool floating, int levels)
	{
		CmxuHelpInfo* h = Info(Module1.@new(352));
		for (int i = 0; i < levels; i++)
			Set[i](h, floating ? HelpType.mxHelpType_Floating : (HelpType)(i % 2 * 2), W("abc".Substring(i, 1)), (uint)i + 1);
		// The last setter applied wins. For example, levels 3 sets a/1, b/2, c/3 and expects c and
		// 3.
		Assert.Equal("abc".Substring(levels - 1, 1), Module1.StdWStringToString(floating ? Module1.GetFloatingHelpInfo(h) : Module1.GetActiveHelpInfo(h)));
		Assert.Equal((uint)levels, floating ? Module1.GetFloatingHelpContextId(h) : Module1.GetActiveHelpContextId(h));
		// Expected true only for non-floating levels 1 and 3, and false when floating or at level
		// 2.
		Assert.Equal(!floating && levels != 2, Module1.GetActiveHelpIsAlternate(h));
	}

	[Theory]
	[InlineData(0, 2)]
	[InlineData(0, 1)]
	[InlineData(1, 2)]
	[InlineData(1, 1)]
	[InlineData(2, 2)]
	[InlineData(2, 1)]
	public void SettersTellWhetherTheShownHelpChanged(int setter, int type)
	{
		CmxuHelpInfo* h = Info(Module1.@new(352));
		var t = (HelpType)type;
		// A setter returns true when the text or id changes. It returns false for an identical
		// repeat, even when a different setter repeats the same values.
		Assert.True(Set[setter](h, t, W("x"), 4));
		Assert.False(Set[setter](h, t, W("x"), 4));
		Assert.True(Set[setter](h, t, W("x"), 5));
		Assert.True(Set[setter](h, t, W("y"), 5));
		Assert.False(Set[(setter + 1) % 3](h, t, W("y"), 5));
		// Setting empty text with id 0 through plain help reports true on both calls.
		Assert.True(Module1.SetItemHelp(h, t, W(""), 0));
		Assert.True(Module1.SetItemHelp(h, t, W(""), 0));
	}

	[Theory]
	[InlineData(true, true, true)]
	[InlineData(true, false, false)]
	[InlineData(false, true, false)]
	public void HelpContentNeedsActiveAndFloatingHelp(bool active, bool floating, bool expected)
	{
		// A raw 352-byte block, not a created window. Content counts only when both active and
		// floating help have been set.
		var w = (CmxuItemHelpWnd*)Module1.@new(352);
		if (active) Module1.SetItemHelpAlternate(Info(w), HelpType.mxHelpType_Active, W("a"), 1);
		if (floating) Module1.SetItemHelpTopic(Info(w), HelpType.mxHelpType_Floating, W("f"), 2);
		Assert.Equal(expected, Module1.HasHelpContent(w));
	}

	[Fact]
	public void CopyHelpInfoCopiesEveryField()
	{
		byte* a = (byte*)Module1.@new(204), b = (byte*)Module1.@new(204);
		for (int i = 0; i < 6; i++)
		{
			// Four 36-byte entries at 0, 36, 72 and 108, then two 32-byte entries at 140 and 172,
			// each a wide string with an int 28 bytes in.
			int at = i < 4 ? 36 * i : 140 + 32 * (i - 4);
			Module1.StdWStringFromString((std.ElementType*)(a + at), "help" + i);
			*(int*)(a + at + 28) = i + 1;
		}
		// Sets the single bytes just after the first three entries' ints, so the byte comparison
		// below covers these flag bytes as well as the strings and ids.
		a[32] = a[68] = a[69] = a[104] = 1;
		Module1.CopyHelpInfo((CmxuHelpInfo*)b, (CmxuHelpInfo*)a);
		for (int i = 0; i < 204; i++)
			Assert.Equal(a[i], b[i]);
	}

	// A click (WM_NOTIFY) toggles the pane and clears the other; unselecting restores the ratio.
	[Theory]
	[InlineData("2", true, false, "0 1 50 27 True True")]
	[InlineData("1", true, false, "1 0 27 50 False False")]
	[InlineData("22", true, false, "0 0 25 75 True False")]
	[InlineData("2", true, true, "0 0 50 50 True False")]
	[InlineData("2", false, false, "0 0 50 50 True False")]
	public void SelectingAPaneTogglesItInTheSplitter(string clicks, bool help, bool floated, string expected)
	{
		CmxuItemHelpWnd* w = Module1.CreateItemHelpWnd(null);
		Module1.SetItemHelp(Info(w), HelpType.mxHelpType_Active, W("a"), 1);
		if (help) Module1.SetItemHelp(Info(w), HelpType.mxHelpType_Floating, W("f"), 2);
		*((byte*)w + 97) = (byte)(floated ? 1 : 0);
		var s = (CniSplitterWnd*)*(int*)((byte*)w + 116);
		s->Ratio[0] = 0.25;
		foreach (char c in clicks)
			Module1.SendMessageW(Pane(w, c == '1' ? 88 : 104), 0x4E, 0, 0);
		bool Shown(int at) => (Win(w, at).Style & 0x10000000) != 0;
		// The expected string lists both visible flags, both sizes, then whether each pane has
		// WS_VISIBLE. In case "22", the second click on pane 2 clears its selection and restores
		// the 0.25 ratio as sizes 25 and 75.
		Assert.Equal(expected, $"{s->Visible[0]} {s->Visible[1]} {s->Size[0]} {s->Size[1]} {Shown(88)} {Shown(104)}");
	}

	[Theory]
	[InlineData(97)]
	[InlineData(113)]
	public void HelpIsVisibleOnlyWhileTheApplicationRuns(int floatingFlag)
	{
		var w = (CmxuItemHelpWnd*)Module1.@new(352);
		var app = (CmxApp*)Module1.@new(24);
		Module1.MxApplicationStart(app, 1);
		Assert.False(Module1.HasVisibleHelp(w));
		*((byte*)w + floatingFlag) = 1;
		Assert.True(Module1.HasVisibleHelp(w));
		Module1.MxApplicationStop(app);
		// Other test classes may run an application meanwhile.
		Assert.True(SpinWait.SpinUntil(() => !Module1.HasVisibleHelp(w), 5000));
	}
}
