/*
 * Stand-in for oleaut32's BSTR functions. A BSTR is a length-prefixed UTF-16 block from
 * Module1.@new: a 4-byte byte length, then the chars and a terminating null; the BSTR value is the
 * (int) address of the first char, and 0 is the empty BSTR.
 */
internal static unsafe partial class Module1
{
	internal static int SysAllocStringLen(char* s, uint length)
	{
		byte* block = (byte*)@new(length * 2u + 6u);
		*(uint*)block = length * 2u;
		char* chars = (char*)(block + 4);
		if (s != null)
		{
			for (uint i = 0; i < length; i++)
			{
				chars[i] = s[i];
			}
		}
		chars[length] = '\0';
		return (int)chars;
	}

	internal static void SysFreeString(uint bstr)
	{
		if (bstr != 0)
		{
			delete((byte*)bstr - 4);
		}
	}

	internal static uint SysStringLen(int bstr)
	{
		return bstr == 0 ? 0u : *(uint*)((byte*)bstr - 4) / 2u;
	}
}
