/*
 * Stand-in for the host's shared managed library: the progress state enum whose values the
 * module's start-up flags use.
 */
internal static class Progress
{
	internal enum State
	{
		UNINITIALIZED
	}
}
