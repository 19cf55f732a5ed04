/*
 * Stand-in for the C++ standard library's string and container helpers (MSVC 2005, 32-bit
 * layouts) that the module calls: std::wstring construction, assignment, comparison and
 * destruction, vector<HelpInfo> allocation, checked red-black tree iterator steps, and list range
 * insertion.
 *
 * std::wstring (std.ElementType, 28 bytes): +0 int container proxy (0); +4 union of an inline
 * buffer of 8 wchar_t and an int pointer to heap chars; +20 uint size; +24 uint capacity (7 while
 * inline; zeroed raw storage reads as empty too). Chars are null-terminated; heap buffers come
 * from Module1.@new and hold capacity + 1 chars.
 */
using System;

internal static unsafe partial class Module1
{
	private static char* WStringChars(std.ElementType* s)
	{
		return *(uint*)((byte*)s + 24) > 7u ? (char*)*(int*)((byte*)s + 4) : (char*)((byte*)s + 4);
	}

	// Makes room for `length` chars (old content is dropped) and returns the char buffer.
	private static char* WStringReserve(std.ElementType* s, uint length)
	{
		uint capacity = *(uint*)((byte*)s + 24);
		if (length <= 7u && capacity <= 7u)
		{
			*(uint*)((byte*)s + 24) = 7u;
			return (char*)((byte*)s + 4);
		}
		if (length <= capacity)
		{
			return (char*)*(int*)((byte*)s + 4);
		}
		uint grown = length | 7u;
		if (grown < capacity + capacity / 2u)
		{
			grown = capacity + capacity / 2u;
		}
		char* buffer = (char*)@new((grown + 1u) * 2u);
		if (capacity > 7u)
		{
			delete((void*)*(int*)((byte*)s + 4));
		}
		*(int*)((byte*)s + 4) = (int)buffer;
		*(uint*)((byte*)s + 24) = grown;
		return buffer;
	}

	private static void WStringSet(std.ElementType* s, char* chars, uint length)
	{
		char* buffer = WStringReserve(s, length);
		Buffer.MemoryCopy(chars, buffer, length * 2u, length * 2u);
		buffer[length] = '\0';
		*(uint*)((byte*)s + 20) = length;
	}

	// Copy-constructs *src into raw storage at dst.
	internal static void AssignStdWString(std.ElementType* dst, std.ElementType* src)
	{
		for (int i = 0; i < 28; i++)
		{
			((byte*)dst)[i] = 0;
		}
		WStringSet(dst, WStringChars(src), *(uint*)((byte*)src + 20));
	}

	internal static void DestroyStdWString(std.ElementType* s)
	{
		if (*(uint*)((byte*)s + 24) > 7u)
		{
			delete((void*)*(int*)((byte*)s + 4));
		}
		*(uint*)((byte*)s + 24) = 7u;
		*(uint*)((byte*)s + 20) = 0u;
		*(char*)((byte*)s + 4) = '\0';
	}

	// operator=
	internal static std.ElementType* StdWStringAssign(std.ElementType* dst, std.ElementType* src)
	{
		if (dst != src)
		{
			WStringSet(dst, WStringChars(src), *(uint*)((byte*)src + 20));
		}
		return dst;
	}

	internal static uint StdWStringLength(std.ElementType* s)
	{
		return *(uint*)((byte*)s + 20);
	}

	// operator==: the SetItemHelp* callers use it as the "help text unchanged" test.
	internal static bool StdWStringEqual(std.ElementType* a, std.ElementType* b)
	{
		uint length = *(uint*)((byte*)a + 20);
		if (length != *(uint*)((byte*)b + 20))
		{
			return false;
		}
		char* x = WStringChars(a);
		char* y = WStringChars(b);
		for (uint i = 0; i < length; i++)
		{
			if (x[i] != y[i])
			{
				return false;
			}
		}
		return true;
	}

	internal static void StdWStringFromString(std.ElementType* dst, string s)
	{
		fixed (char* chars = s)
		{
			WStringSet(dst, chars, (uint)s.Length);
		}
	}

	internal static string StdWStringToString(std.ElementType* s)
	{
		return new string(WStringChars(s), 0, (int)*(uint*)((byte*)s + 20));
	}

	// vector<CmxuViewCache::HelpInfo> element storage (84-byte elements, uninitialized).
	internal static CmxuViewCache.HelpInfo* Allocate(std.HelpInfoAllocator* al, uint count)
	{
		return (CmxuViewCache.HelpInfo*)@new(count * 84u);
	}

	// _Destroy_range: each HelpInfo holds three wide strings.
	internal static void DestroyRange(CmxuViewCache.HelpInfo* first, CmxuViewCache.HelpInfo* last, std.HelpInfoAllocator* al)
	{
		for (byte* p = (byte*)first; p != (byte*)last; p += 84)
		{
			for (int i = 0; i < 84; i += 28)
			{
				DestroyStdWString((std.ElementType*)(p + i));
			}
		}
	}

	internal static void ThrowLengthError()
	{
		throw new InvalidOperationException("vector<T> too long");
	}

	// Red-black tree in-order successor (links @0 left, @4 parent, @8 right; isnil at the given
	// offset). Stepping past end() is out of range.
	internal static int TreeSuccessorNode(int node, int isnil)
	{
		if (*((byte*)node + isnil) != 0)
		{
			_invalid_parameter_noinfo();
			return node;
		}
		int next = *(int*)(node + 8);
		if (*((byte*)next + isnil) == 0)
		{
			while (*((byte*)*(int*)next + isnil) == 0)
			{
				next = *(int*)next;
			}
			return next;
		}
		int parent;
		while (*((byte*)(parent = *(int*)(node + 4)) + isnil) == 0 && node == *(int*)(parent + 8))
		{
			node = parent;
		}
		return parent;
	}

	// Predecessor: end() goes to the rightmost node (the head's right link); stepping before
	// begin() is out of range.
	internal static int TreePredecessorNode(int node, int isnil)
	{
		if (*((byte*)node + isnil) != 0)
		{
			return *(int*)(node + 8);
		}
		int prev = *(int*)node;
		if (*((byte*)prev + isnil) == 0)
		{
			while (*((byte*)*(int*)(prev + 8) + isnil) == 0)
			{
				prev = *(int*)(prev + 8);
			}
			return prev;
		}
		int parent;
		while (*((byte*)(parent = *(int*)(node + 4)) + isnil) == 0 && node == *(int*)parent)
		{
			node = parent;
		}
		if (*((byte*)parent + isnil) != 0)
		{
			_invalid_parameter_noinfo();
			return node;
		}
		return parent;
	}

	// Checked iterator step: container proxy @0 must be set, node @4 moves.
	internal static void StepTreeIterator(void* it, int isnil, bool forward)
	{
		if (*(int*)it == 0)
		{
			_invalid_parameter_noinfo();
			return;
		}
		int node = *((int*)it + 1);
		*((int*)it + 1) = forward ? TreeSuccessorNode(node, isnil) : TreePredecessorNode(node, isnil);
	}

	internal static void AdvanceIterator(std.CookieSet.const_iterator* it)
	{
		StepTreeIterator(it, 21, true);
	}

	internal static void AdvanceIterator(std.DataItemCache.const_iterator* it)
	{
		StepTreeIterator(it, 41, true);
	}

	internal static void RetreatIterator(std.CookieSet.const_iterator* it)
	{
		StepTreeIterator(it, 21, false);
	}

	internal static void RetreatIterator(std.DataItemCache.const_iterator* it)
	{
		StepTreeIterator(it, 41, false);
	}

	// vector<ViewInfo*>::const_iterator::operator*
	internal static CmxuViewCache.ViewInfo** Deref(std.ViewInfoConstIterator* it)
	{
		if (*(int*)it == 0 || *((int*)it + 1) == 0)
		{
			_invalid_parameter_noinfo();
		}
		return (CmxuViewCache.ViewInfo**)*((int*)it + 1);
	}

	// list::_Insert(where, first, last, forward_iterator_tag), std.ListContainer layout: proxy @0
	// (its @0 points back to the list), _Myhead @4, _Mysize @8; nodes _Next @0, _Prev @4, value @8.
	// Copies the values of [first, last) into new nodes before where; on failure the nodes
	// inserted so far are removed again.
	internal static void InsertRangeForward(std.ListContainer* c, std.ListContainer.ListIterator where, std.ListContainer.ListIterator first, std.ListContainer.ListIterator last, std.forward_iterator_tag tag)
	{
		int* w = (int*)&where;
		int* f = (int*)&first;
		int* l = (int*)&last;
		if (w[0] == 0 || w[0] != *(int*)c || f[0] == 0 || f[0] != l[0])
		{
			_invalid_parameter_noinfo();
			return;
		}
		int sourceHead = *(int*)(*(int*)f[0] + 4);
		int at = w[1];
		int added = 0;
		try
		{
			for (int node = f[1]; node != l[1]; node = *(int*)node)
			{
				if (node == sourceHead)
				{
					_invalid_parameter_noinfo();
					return;
				}
				int fresh = (int)@new(12u);
				int prev = *(int*)(at + 4);
				*(int*)fresh = at;
				*(int*)(fresh + 4) = prev;
				*(int*)(fresh + 8) = *(int*)(node + 8);
				*(int*)prev = fresh;
				*(int*)(at + 4) = fresh;
				*(int*)((byte*)c + 8) += 1;
				added++;
			}
		}
		catch
		{
			for (; added > 0; added--)
			{
				int gone = *(int*)(at + 4);
				*(int*)(at + 4) = *(int*)(gone + 4);
				*(int*)*(int*)(gone + 4) = at;
				delete((void*)gone);
				*(int*)((byte*)c + 8) -= 1;
			}
			throw;
		}
	}
}
