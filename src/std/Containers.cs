/*
 * The module's instantiations of the C++ library containers (32-bit MSVC 2005 layouts), with the
 * nested iterator and node types the code names, and the module's own container element types.
 * Sizes are the x86 sizes wherever the code reads fields by byte offset; marker, allocator and
 * comparator types are empty because the code only passes pointers to them.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace std
{
	// Tree containers: container proxy @0, _Myhead @24 (sentinel node: parent = root, left =
	// leftmost, right = rightmost, _Isnil set), _Mysize @28. Iterators: container proxy @0, node @4.
	[StructLayout(LayoutKind.Sequential, Size = 32), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct CookieSet
	{
		[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct iterator
		{
		}
		[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct const_iterator
		{
		}
	}
	[StructLayout(LayoutKind.Sequential, Size = 32), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct DataItemCache
	{
		[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct iterator
		{
		}
		[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct const_iterator
		{
		}
	}
	[StructLayout(LayoutKind.Sequential, Size = 32), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ViewInfoMap
	{
		[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct const_iterator
		{
		}
	}
	[StructLayout(LayoutKind.Sequential, Size = 32), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct CommandMap
	{
		[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct const_iterator
		{
		}
	}
	[StructLayout(LayoutKind.Sequential, Size = 32), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct NiimMap
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 32), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct IdSet
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 32), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct NiimTree
	{
		// Iterator-like pair returned by insert: container @0, node @4.
		[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct InsertCommitData
		{
		}
	}
	[StructLayout(LayoutKind.Sequential, Size = 32), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ListStorage
	{
		[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct const_iterator
		{
		}
	}
	// list<int-sized value>: container proxy @0 (a ContainerProxy block whose @0 points back to the
	// list; iterators hold it as their container), _Myhead @4 (sentinel node), _Mysize @8.
	// Nodes (12 bytes): _Next @0, _Prev @4, value @8. The sentinel's _Next is the first element.
	[StructLayout(LayoutKind.Sequential, Size = 12), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ListContainer
	{
		// Container proxy @0, node @4.
		[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct ListIterator
		{
		}
	}
	[StructLayout(LayoutKind.Sequential, Size = 32), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct DispatchTree
	{
		[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct const_iterator
		{
		}
	}
	// Tree of HandleTreeNode nodes (window handle -> selected-item info).
	[StructLayout(LayoutKind.Sequential, Size = 32), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct NotifyList
	{
		[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct iterator
		{
		}
		[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct const_iterator
		{
		}
	}
	// Tree of HandleTree nodes (window handle -> item id).
	[StructLayout(LayoutKind.Sequential, Size = 32), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct NotifyTree
	{
		[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct iterator
		{
		}
		[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct const_iterator
		{
		}
	}

	// Tree nodes keep the x86 offsets every int-based accessor uses (left @0, parent @4, right @8,
	// value @12); on a 64-bit runtime a pointer-typed link read through -> spans 8 bytes, so only
	// its low 4 bytes are the link: read it as (int) or through the 4-byte offset.
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct CookieTreeVal
	{
		// value CookieRecipe* @12, _Color @20, _Isnil @21.
		[StructLayout(LayoutKind.Explicit, Size = 24), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal unsafe struct _Node
		{
			[FieldOffset(0)] internal _Node* _Left;
			[FieldOffset(4)] internal _Node* _Parent;
			[FieldOffset(8)] internal _Node* _Right;
			[FieldOffset(21)] internal byte _Isnil;
		}
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct DataItemTreeVal
	{
		// value DataItemValue @12..@40, _Color @40, _Isnil @41.
		[StructLayout(LayoutKind.Explicit, Size = 44), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal unsafe struct _Node
		{
			[FieldOffset(0)] internal _Node* _Left;
			[FieldOffset(4)] internal _Node* _Parent;
			[FieldOffset(8)] internal _Node* _Right;
		}
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ViewInfoTreeVal
	{
		// value @12, _Color @16, _Isnil @17.
		[StructLayout(LayoutKind.Explicit, Size = 20), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal unsafe struct _Node
		{
			[FieldOffset(0)] internal _Node* _Left;
			[FieldOffset(4)] internal _Node* _Parent;
			[FieldOffset(8)] internal _Node* _Right;
			[FieldOffset(17)] internal byte _Isnil;
		}
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct NiimTreeVal
	{
		// value NiimPair @12..@84, _Color @84, _Isnil @85.
		[StructLayout(LayoutKind.Explicit, Size = 88), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal unsafe struct _Node
		{
			[FieldOffset(0)] internal _Node* _Left;
			[FieldOffset(4)] internal _Node* _Parent;
			[FieldOffset(8)] internal _Node* _Right;
			[FieldOffset(85)] internal byte _Isnil;
		}
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct CommandTreeVal
	{
		// value CommandPair @12..@132, _Color @132, _Isnil @133.
		[StructLayout(LayoutKind.Explicit, Size = 136), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal unsafe struct _Node
		{
			[FieldOffset(0)] internal _Node* _Left;
			[FieldOffset(4)] internal _Node* _Parent;
			[FieldOffset(8)] internal _Node* _Right;
			[FieldOffset(133)] internal byte _Isnil;
		}
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct IdTreeVal
	{
		// value @12, _Color @20, _Isnil @21.
		[StructLayout(LayoutKind.Explicit, Size = 24), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal unsafe struct _Node
		{
			[FieldOffset(0)] internal _Node* _Left;
			[FieldOffset(4)] internal _Node* _Parent;
			[FieldOffset(8)] internal _Node* _Right;
			[FieldOffset(21)] internal byte _Isnil;
		}
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct AuxTreeVal
	{
		[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct _Node
		{
		}
	}
	// Nodes below are read only through 4-byte offsets: links @0 left, @4 parent, @8 right.
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct TreeNode
	{
		// _Color @24, _Isnil @25.
		[StructLayout(LayoutKind.Sequential, Size = 28), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct _Node
		{
		}
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct TreeNodeSlot
	{
		[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct _Node
		{
		}
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct DispatchTreeNode
	{
		// _Color @24, _Isnil @25.
		[StructLayout(LayoutKind.Sequential, Size = 28), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct _Node
		{
		}
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct HandleTreeNode
	{
		// SelectedInfoSlot @12..@72; the teardown and iterator steps take @73 as _Isnil.
		[StructLayout(LayoutKind.Sequential, Size = 76), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct _Node
		{
		}
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct HandleTree
	{
		// NiimSlot @12..@68; the teardown and iterator steps take @69 as _Isnil.
		[StructLayout(LayoutKind.Sequential, Size = 72), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct _Node
		{
		}
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ListNode
	{
		[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct _Node
		{
		}
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct rq
	{
		// left @0, right @8, _Isnil @21.
		[StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct _Node
		{
		}
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct rr
	{
		[StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct _Node
		{
		}
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct rs
	{
		[StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
		internal struct _Node
		{
		}
	}

	// vector<CmxuViewCache::HelpInfo>: allocator @8, _Myfirst @12, _Mylast @16, _Myend @20.
	[StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct HelpInfoVector
	{
	}
	// Container proxy @0, HelpInfo* @4.
	[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct HelpInfoIterator
	{
	}
	// vector<wstring>: _Myfirst @12, _Mylast @16, _Myend @20; elements are 28-byte ElementType.
	[StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct WStringVector
	{
	}
	// vector<CmxuViewCache::ViewInfo*> iterators: container proxy @0, element pointer @4.
	[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ViewInfoIterator
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ViewInfoConstIterator
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct TreeIterator
	{
	}
	// deque<T*>: _Map @16, _Mapsize @20, _Myoff @24, _Mysize @28.
	[StructLayout(LayoutKind.Sequential, Size = 32), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct PointerDeque
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 32), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct RingBuffer
	{
	}
	// vector<CmxuNotifyTarget::BaseDispatch*>: container proxy @0, first @12, last @16, end @20.
	[StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct RangeContainer
	{
	}
	// Container proxy @0, position @4.
	[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct RangePair
	{
	}
	// HWND @0, CmxuNotifyTarget::NotifySelectedInfo @4.
	[StructLayout(LayoutKind.Sequential, Size = 60), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct SelectedInfoSlot
	{
	}
	// HWND @0, NiimGuid @4.
	[StructLayout(LayoutKind.Sequential, Size = 56), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct NiimSlot
	{
	}
	// NiimGuid @0, then the mapped value.
	[StructLayout(LayoutKind.Sequential, Size = 72), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct NiimPair
	{
	}
	// Key @0, CmxuItemCommand @4.
	[StructLayout(LayoutKind.Sequential, Size = 120), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct CommandPair
	{
	}
	// Node value storage: a CookieRecipe* / a DataItemValue.
	[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct CookieNodeValue
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 28), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct DataItemNodeValue
	{
	}
	// Holders of one pointer @0 (an aux container or a block the guard frees).
	[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct MapStorage
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct BufferOg
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct AuxProxyGuard
	{
	}
	// Back-pointer to the owner @0.
	[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct _Aux_cont
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct BufferOb
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct BufferOc
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct BufferOd
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct BufferOe
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct BufferOh
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ListStorageHandle
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ProxyGuard1
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ProxyGuard2
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ProxyGuard3
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ProxyGuard4
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ProxyGuard5
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ProxyGuard6
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ProxyGuard7
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ProxyGuard8
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ProxyGuard9
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ProxyGuard10
	{
	}
	[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ProxyGuard11
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct forward_iterator_tag
	{
	}

	// Allocators, comparators and other markers: only pointers to them are passed.
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct HelpInfoAllocator
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct TreeAllocator
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct AuxAllocator
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct AuxNodeAllocator
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct CommandNodeAllocator
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ContainerProxyAllocator
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct CookieLess
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct CookieNodeAllocator
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct CopyBlock
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct CopyHandle
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct CopyTag
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct DataItemLess
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct DataItemNodeAllocator
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct DispatchTreeAllocator
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct HandleComparer
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct IdNodeAllocator
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ListAllocator
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct MapNodeAllocator
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct NiimNodeAllocator
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct PointerComparer
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ViewInfoNodeAllocator
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ViewInfoPtrAllocator
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct HandleTreeNodeAllocator
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct HandleTreeAllocator
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct DispatchPtrAllocator
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct pg
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct pl
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct pt
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct HandleAllocator
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct HandlePtrAllocator
	{
	}
}

// View cache window: CWnd with m_hWnd @32 (the only field the code reads).
[StructLayout(LayoutKind.Sequential, Size = 36), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct CmxuViewCache
{
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct ViewInfo
	{
	}
	[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct CookieRecipe
	{
	}
	// Three wide strings (std.ElementType) @0, @28, @56.
	[StructLayout(LayoutKind.Sequential, Size = 84), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
	internal struct HelpInfo
	{
	}
}
// Value of the data-item map: the key is the first int (compared unsigned).
[StructLayout(LayoutKind.Sequential, Size = 28), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct DataItemValue
{
}
// Container proxy block: back-pointer to the owning container @0.
[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct ContainerProxy
{
}
// Value part of std.CommandPair (at +4): wide strings (std.ElementType) for the text @0, tooltip
// @28, status text @56 and help topic @84, then the image index @112.
[StructLayout(LayoutKind.Sequential, Size = 116), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct CmxuItemCommand
{
}
