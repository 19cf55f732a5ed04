/*
 * Checks the module's BSTR, ATL string and wide-string vector helpers on blocks taken from @new,
 * filling the native layouts by hand. Each wide string takes 28 bytes. A vector's begin, end and
 * capacity-end pointers are written straight into its fourth, fifth and sixth ints.
 */
using System;
using Xunit;

namespace mswUI.Tests
{
	// BSTRs, CString assignment and the wide-string vector helpers, on @new memory.
	public unsafe class StringTests
	{
		/// <summary>
		/// Lays the strings out contiguously as 28-byte elements, so pointer arithmetic on the
		/// result steps from one string to the next.
		/// </summary>
		static std.ElementType* Strings(params string[] values)
		{
			var p = (std.ElementType*)Module1.@new((uint)(28 * values.Length));
			for (int i = 0; i < values.Length; i++)
				Module1.StdWStringFromString(p + i, values[i]);
			return p;
		}

		static string Str(std.ElementType* s) => Module1.StdWStringToString(s);

		[Fact]
		public void BstrDataLivesUntilTheLastReferenceGoes()
		{
			var b = (_bstr_t*)Module1.@new(4);
			var s = (sbyte*)Module1.@new(4);
			s[0] = (sbyte)'a'; s[1] = (sbyte)'b'; s[2] = (sbyte)'c';
			Module1.CreateBstrFromString(b, s);
			var data = (_bstr_t.Data_t*)*(int*)b;
			// The data block's pointer is the first int of the _bstr_t, and "abc" gives length 3.
			Assert.Equal(3u, Module1.GetBStrLength((CniBStr*)data));
			((int*)data)[2] = 2; // a second _bstr_t shares the data
			// Freeing the wrapper clears its pointer but leaves the shared data readable. The
			// release that drops the last reference returns 0.
			Module1.FreeBstr(b);
			Assert.Equal(0, *(int*)b);
			Assert.Equal(3u, Module1.GetBStrLength((CniBStr*)data));
			Assert.Equal(0u, Module1.ReleaseBstrData(data));
		}

		[Fact]
		public void BstrFromNullIsEmpty()
		{
			var b = (_bstr_t*)Module1.@new(4);
			Module1.CreateBstrFromString(b, null);
			// A null source gives length 0.
			Assert.Equal(0u, Module1.GetBStrLength((CniBStr*)*(int*)b));
			Module1.FreeBstr(b);
		}

		[Fact]
		public void AtlStringAssignReportsOnlyRealChanges()
		{
			var a = (ATL.AtlStringHandle*)Module1.@new(4);
			var b = (ATL.AtlStringHandle*)Module1.@new(4);
			Assert.False(Module1.AtlStringAssign(a, b)); // empty to empty
			fixed (char* t = "Item 1") Module1.AtlStringSet(b, t);
			// Assign returns true only when the text changes. Afterwards the two handles hold
			// different pointers with the same text.
			Assert.True(Module1.AtlStringAssign(a, b));
			Assert.False(Module1.AtlStringAssign(a, b));
			Assert.NotEqual(*(int*)a, *(int*)b);
			Assert.Equal("Item 1", new string(Module1.GetCharBufferData((ATL.AtlCharBuffer*)a)));
		}

		[Fact]
		public void VectorInsertAtFrontShiftsOverlappingRangeAndTidies()
		{
			var src = Strings("b", "c", "a string longer than seven", "z");
			var v = (std.WStringVector*)Module1.@new(24);
			var e = (std.ElementType*)Module1.@new(5 * 28);
			for (int i = 0; i < 3; i++)
				Module1.ConstructElementAt(null, e + i, src + i);
			((int*)v)[3] = (int)e; ((int*)v)[4] = (int)(e + 3); ((int*)v)[5] = (int)(e + 5);
			int vp = (int)v;
			Assert.ThrowsAny<Exception>(() => { Module1.ElementAt((std.WStringVector*)vp, 3); });

			// insert(begin(), "z"): construct the new last from the old last, shift [0,2) to [1,3).
			Module1.ConstructElementAt(null, e + 3, e + 2);
			// CopyBackward moves [e, e + 2) so that it ends at e + 3, and returns the new start e
			// + 1. This leaves slot 0 free for the assigned "z".
			Assert.True(Module1.CopyBackward(e, e + 2, e + 3) == e + 1);
			Module1.StdWStringAssign(e, src + 3);
			((int*)v)[4] = (int)(e + 4);
			string[] expected = { "z", "b", "c", "a string longer than seven" };
			for (uint i = 0; i < 4; i++)
				Assert.Equal(expected[i], Str(Module1.ElementAt(v, i)));

			// Destroying [1, 4) and moving end back to e + 1 leaves element 3 empty. Tidy then
			// clears the begin pointer.
			Module1.Destroy(v, e + 1, e + 4);
			((int*)v)[4] = (int)(e + 1);
			Assert.Equal(0u, Module1.StdWStringLength(e + 3));
			Module1.Tidy(v);
			Assert.Equal(0, ((int*)v)[3]);
			Assert.Equal("b", Str(src)); // the sources are untouched
		}

		[Fact]
		public void HandleRangeCopiesBackwardIntoAnOverlappingRange()
		{
			// Handles are 4-byte slots, as in the module.
			var h = (int*)Module1.@new(6 * 4);
			for (int i = 0; i < 5; i++) h[i] = i;
			// Copies the five handles so that the range ends at h + 6. Going backward lets the
			// overlap shift each value up one slot, and the returned start is h + 1.
			Assert.True(Module1.CopyRangeBackward((HWND__**)h, (HWND__**)(h + 5), (HWND__**)(h + 6)) == (HWND__**)(h + 1));
			for (int i = 0; i < 5; i++) Assert.Equal(i, h[i + 1]);
		}
	}
}
