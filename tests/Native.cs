/*
 * Redirects file descriptor 2 into a temporary file while an action runs, so that text native code
 * writes to standard error comes back as a string.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Tests
{
	/// <summary>Captures what native code (the winmm stand-in) writes to file descriptor 2.</summary>
	public static class Native
	{
		[DllImport("libc")] private static extern int dup(int fd);
		[DllImport("libc")] private static extern int dup2(int fd, int fd2);
		[DllImport("libc")] private static extern int close(int fd);
		[DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags, int mode);

		public static string CaptureStderr(Action action)
		{
			string file = Path.GetTempFileName();
			int saved = dup(2);
			int fd = open(file, 1 | 0x400 /* O_WRONLY | O_APPEND */, 0);
			// Descriptor 2 now refers to the temp file, so the extra descriptor can close at once;
			// the saved copy restores the real stderr even when the action throws.
			dup2(fd, 2);
			close(fd);
			try
			{
				action();
			}
			finally
			{
				dup2(saved, 2);
				close(saved);
			}
			return File.ReadAllText(file);
		}
	}
}
