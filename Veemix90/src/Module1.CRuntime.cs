using System;
using System.Runtime.InteropServices;

// The C runtime calls and globals that the C++ module used. Memory comes from and goes back to
// Marshal.AllocHGlobal / FreeHGlobal, so what Module1 hands out the caller frees with free() and the reverse.
internal unsafe partial class Module1
{
	// The IntelliPrompt member-list pool that the engine fills: where it writes its next item, the pool, its number of items.
	internal static _IntelliPromptMemberListPoolItem* memberListPoolNextItem;
	internal static _IntelliPromptMemberListPoolItem* memberListPool;
	internal static int memberListPoolSize;

	// The text last returned by GetDotNetScipText.
	internal static sbyte* scpiEditBoxText;

	/// <summary>
	/// A zero-byte request still gets a one-byte block, so every call returns a distinct pointer
	/// that free() can release.
	/// </summary>
	internal static void* malloc(uint size)
	{
		return Marshal.AllocHGlobal((IntPtr)(long)Math.Max(size, 1u)).ToPointer();
	}

	internal static void* calloc(uint count, uint size)
	{
		uint bytes = count * size;
		byte* p = (byte*)malloc(bytes);
		for (uint i = 0; i < bytes; i++)
			p[i] = 0;
		return p;
	}

	internal static void free(void* p)
	{
		if (p != null)
			Marshal.FreeHGlobal((IntPtr)p);
	}

	internal static void* memcpy(void* dest, void* src, uint count)
	{
		// Buffer.MemoryCopy takes the source first, the reverse of memcpy's order. count is passed
		// as both the destination size and the number of bytes to copy.
		Buffer.MemoryCopy(src, dest, count, count);
		return dest;
	}

	internal static uint strlen(sbyte* s)
	{
		uint n = 0;
		while (s[n] != 0)
			n++;
		return n;
	}

	// Returns 0, or 34 (ERANGE) with an empty destination when src does not fit.
	internal static int strcpy_s(sbyte* dest, uint size, sbyte* src)
	{
		return strncpy_s(dest, size, src, strlen(src));
	}

	// Copies at most count characters and a terminating null; 0 on success,
	// 22 (EINVAL) for no destination, 34 (ERANGE) with an empty destination when they do not fit.
	internal static int strncpy_s(sbyte* dest, uint size, sbyte* src, uint count)
	{
		if (dest == null || size == 0)
			return 22;
		uint n = 0;
		while (n < count && src[n] != 0)
			n++;
		// The terminator needs a byte of its own. With size 4, "abc" fits, but "abcd" gives ERANGE
		// and an empty destination.
		if (n >= size)
		{
			dest[0] = 0;
			return 34;
		}
		memcpy(dest, src, n);
		dest[n] = 0;
		return 0;
	}

	internal static int _stricmp(sbyte* a, sbyte* b)
	{
		int ca, cb;
		do
		{
			// Going through byte maps bytes 128-255 to U+0080-U+00FF instead of to negative
			// values. The loop stops at the first difference or at a shared terminator.
			ca = char.ToLowerInvariant((char)(byte)*a++);
			cb = char.ToLowerInvariant((char)(byte)*b++);
		} while (ca == cb && ca != 0);
		return ca - cb;
	}

	internal static int stricmp(sbyte* a, sbyte* b)
	{
		return _stricmp(a, b);
	}

	// The C runtime's strchr, which the C++ overload strchr hands on to.
	internal static sbyte* crt_strchr(sbyte* s, int c)
	{
		for (; ; s++)
		{
			// The match is tested before the terminator, so searching for 0 returns the terminator
			// itself.
			if (*s == (sbyte)c)
				return s;
			if (*s == 0)
				return null;
		}
	}

	// The C runtime's strrchr, which the C++ overload strrchr hands on to.
	internal static sbyte* crt_strrchr(sbyte* s, int c)
	{
		sbyte* last = null;
		for (; ; s++)
		{
			// As in crt_strchr, searching for 0 returns the terminator.
			if (*s == (sbyte)c)
				last = s;
			if (*s == 0)
				return last;
		}
	}
}
