/*
 * Stand-in for ATL's CString (CStringW). The handle is the (int) address of the chars; a heap
 * block from Module1.@new holds an int length @0, an int capacity @4 and the null-terminated
 * chars @8. A zero handle is the empty string.
 */
using System.Runtime.InteropServices;

namespace ATL
{
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct AtlStringHandle
	{
	}
	// The same storage seen as the char buffer.
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct AtlCharBuffer
	{
	}
}

internal static unsafe partial class Module1
{
	private static int atlEmptyString;

	// The chars (a shared empty string when the handle is 0).
	internal static char* GetCharBufferData(ATL.AtlCharBuffer* s)
	{
		int chars = *(int*)s;
		if (chars != 0)
		{
			return (char*)chars;
		}
		if (atlEmptyString == 0)
		{
			System.Threading.Interlocked.CompareExchange(ref atlEmptyString, (int)@new(2u), 0);
		}
		return (char*)atlEmptyString;
	}

	// Assigns text (null = empty); returns nonzero when the content changed, 0 when it was equal.
	internal static int AtlStringSet(ATL.AtlStringHandle* s, char* text)
	{
		int length = 0;
		if (text != null)
		{
			while (text[length] != '\0')
			{
				length++;
			}
		}
		int old = *(int*)s;
		int oldLength = old == 0 ? 0 : *(int*)(old - 8);
		if (oldLength == length)
		{
			int i = 0;
			while (i < length && ((char*)old)[i] == text[i])
			{
				i++;
			}
			if (i == length)
			{
				return 0;
			}
		}
		int chars = 0;
		if (length != 0)
		{
			byte* block = (byte*)@new((uint)(8 + (length + 1) * 2));
			*(int*)block = length;
			*(int*)(block + 4) = length;
			chars = (int)(block + 8);
			for (int i = 0; i < length; i++)
			{
				((char*)chars)[i] = text[i];
			}
		}
		*(int*)s = chars;
		if (old != 0)
		{
			delete((void*)(old - 8));
		}
		return 1;
	}
}
