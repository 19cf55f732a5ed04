/*
 * Stand-in for user32's string-resource loading (LoadStringW) from the module's resource table.
 * The table is the string table embedded in this assembly (src/Strings.resx, named by id).
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;

internal static unsafe partial class Module1
{
	private static readonly object stringTableLock = new object();
	private static Dictionary<uint, string> stringTable;

	/// <summary>
	/// Copies the string resource (at most bufferMax - 1 chars, then a null) into the buffer and
	/// returns the number of chars copied; 0 when the module has no such string.
	/// </summary>
	internal static int LoadStringW(HINSTANCE__* hInstance, uint id, char* buffer, int bufferMax)
	{
		if (bufferMax <= 0)
		{
			return 0;
		}
		*buffer = '\0';
		if ((nint)hInstance != Marshal.GetHINSTANCE(typeof(Module1).Module))
		{
			return 0;
		}
		lock (stringTableLock)
		{
			if (stringTable == null)
			{
				stringTable = new Dictionary<uint, string>();
				using (Stream stream = typeof(Module1).Assembly.GetManifestResourceStream("mswUI.src.Strings.resources"))
				using (var reader = new ResourceReader(stream))
				{
					foreach (DictionaryEntry entry in reader)
					{
						stringTable[uint.Parse((string)entry.Key)] = (string)entry.Value;
					}
				}
			}
		}
		if (!stringTable.TryGetValue(id, out string text))
		{
			return 0;
		}
		int length = System.Math.Min(text.Length, bufferMax - 1);
		for (int i = 0; i < length; i++)
		{
			buffer[i] = text[i];
		}
		buffer[length] = '\0';
		return length;
	}
}
