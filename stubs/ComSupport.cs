/*
 * Stand-in for the COM support library (comsupp): _bstr_t's shared data block, its char* -> BSTR
 * conversion, the release of its cached char* copy, and _com_issue_error.
 */
using System.Runtime.InteropServices;
using System.Text;

// _bstr_t holds a pointer to its shared Data_t.
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct _bstr_t
{
	// BSTR m_wstr @0, char* m_str @4 (made on demand, freed with ReleaseBuffer), refcount @8.
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	internal struct Data_t
	{
	}
}

internal static unsafe partial class Module1
{
	internal static void _com_issue_error(int hr)
	{
		throw new COMException("COM error 0x" + hr.ToString("X8"), hr);
	}

	// _bstr_t::Data_t(const char*): the multibyte text (UTF-8 here) as a new BSTR; null gives 0.
	internal static int ConvertStringToBSTR(sbyte* s)
	{
		if (s == null)
		{
			return 0;
		}
		int length = 0;
		while (s[length] != 0)
		{
			length++;
		}
		string text = Encoding.UTF8.GetString((byte*)s, length);
		fixed (char* chars = text)
		{
			return SysAllocStringLen(chars, (uint)text.Length);
		}
	}

	// operator delete[] of Data_t::m_str.
	internal static void ReleaseBuffer(void* p)
	{
		delete(p);
	}
}
