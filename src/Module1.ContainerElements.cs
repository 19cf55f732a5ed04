/*
 * The module's own container pieces: the view cache's HelpInfo copy constructor, the item
 * command destructor, and the ++ steps of the notify trees' const_iterators.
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

	// NotifyTree::const_iterator ++ (HandleTree nodes, _Isnil @69), used by AdvanceIterator and NextIterator.
	internal static void IncrementNotifyTreeIterator(std.NotifyTree.const_iterator* it)
	{
		StepTreeIterator(it, 69, true);
	}

	// NotifyList::const_iterator ++ (HandleTreeNode nodes, _Isnil @73), used by NextIterator and NormalizeConstIterator.
	internal static void IncrementNotifyListIterator(std.NotifyList.const_iterator* it)
	{
		StepTreeIterator(it, 73, true);
	}
}
