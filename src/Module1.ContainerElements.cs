/*
 * The module's own container pieces: the view cache's HelpInfo copy constructor, the item
 * command destructor, and the obfuscated ++ steps of the notify trees' const_iterators.
 */
internal static unsafe partial class Module1
{
	// CmxuViewCache::HelpInfo copy constructor into raw storage: three wide strings @0, @28, @56.
	internal static void CopyConstruct(CmxuViewCache.HelpInfo* dst, CmxuViewCache.HelpInfo* src)
	{
		int done = 0;
		try
		{
			for (; done < 84; done += 28)
			{
				AssignStdWString((std.ElementType*)((byte*)dst + done), (std.ElementType*)((byte*)src + done));
			}
		}
		catch
		{
			while (done > 0)
			{
				done -= 28;
				DestroyStdWString((std.ElementType*)((byte*)dst + done));
			}
			throw;
		}
	}

	// CmxuItemCommand destructor: its four wide strings (text, tooltip, status text, help topic).
	internal static void DestroyItemCommand(CmxuItemCommand* cmd)
	{
		for (int i = 84; i >= 0; i -= 28)
		{
			DestroyStdWString((std.ElementType*)((byte*)cmd + i));
		}
	}

	// NotifyTree::const_iterator ++ (HandleTree nodes, _Isnil @69), used by AdvanceIterator.
	internal static void dwd(std.NotifyTree.const_iterator* it)
	{
		StepTreeIterator(it, 69, true);
	}

	// NotifyList::const_iterator ++ (HandleTreeNode nodes, _Isnil @73), used by NextIterator.
	internal static void dwr(std.NotifyList.const_iterator* it)
	{
		StepTreeIterator(it, 73, true);
	}

	// NotifyTree::const_iterator ++, used by NextConstIterator.
	internal static void dws(std.NotifyTree.const_iterator* it)
	{
		StepTreeIterator(it, 69, true);
	}
}
