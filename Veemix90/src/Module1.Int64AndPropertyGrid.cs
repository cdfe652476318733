/*
 * Exposes static helpers for native callers in three groups: 64-bit integer parsing and
 * arithmetic, GCHandle-based control of a WinForms property grid and its proxy objects, and thin
 * pass-throughs to IDE services such as the window manager, status bar and process-statistics
 * logger. Native code never holds managed objects directly. It receives a void* made from a
 * GCHandle, passes it back to later calls, and ends with ReleaseGCHandlePointer. Strings go out as
 * ANSI HGlobal memory that ReleaseStringToHGlobalAnsiPointer frees. The numeric helpers compute in
 * decimal so intermediate values may pass the long range, and the parsers and arithmetic helpers
 * report success as 1 and failure as 0.
 */
using Agilent.Vee.InstrumentSampleFinder;
using Agilent.Vee.Services;
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Security;
using Agilent.Vee.Ide.Dialogs;
using Agilent.Vee.ProcessStatistics;
using Agilent.Vee.Ide.Services;
using Agilent.Vee.Ide.ToolWindows;
using Agilent.Vee.ObjectModel;
using Agilent.Vee.ObjectProperties;

internal partial class Module1
{
	/// <summary>
	/// Resolves the GCHandle pointer to an InstrSampleXmlInfo and returns its logical instrument
	/// name as newly allocated ANSI memory. The caller owns that memory and must hand it to
	/// ReleaseStringToHGlobalAnsiPointer. A null pointer, a handle without a target, or an empty or
	/// null name throw instead of returning null.
	/// </summary>
	internal unsafe static sbyte* InstrSampleXmlInfoLogicalInstrumentName(void* instrSampleXmlInfo)
	{
		if (instrSampleXmlInfo == null)
		{
			throw new ArgumentNullException("instrSampleXmlInfo");
		}
		// Casting back to GCHandle only works for a pointer made from GCHandle.Alloc, and the
		// object stays reachable until the native side frees that handle.
		object target = ((GCHandle)(IntPtr)instrSampleXmlInfo).Target;
		if (target == null)
		{
			throw new ArgumentNullException("info");
		}
		InstrSampleXmlInfo info = (InstrSampleXmlInfo)target;
		if (info == null)
		{
			throw new ArgumentNullException("info");
		}
		string text = info.LogicalInstrName;
		if (text == null || text.Length == 0)
		{
			throw new ArgumentNullException("info logicalInstrName null");
		}
		return (sbyte*)Marshal.StringToHGlobalAnsi(text).ToPointer();
	}

	/// <summary>
	/// Frees memory from Marshal.StringToHGlobalAnsi, such as the name returned above; a null
	/// pointer throws rather than being ignored.
	/// </summary>
	internal unsafe static void ReleaseStringToHGlobalAnsiPointer(sbyte* ptr)
	{
		if (ptr == null)
		{
			throw new ArgumentNullException("voidPtr");
		}
		Marshal.FreeHGlobal(new IntPtr(ptr));
	}

	/// <summary>
	/// Parses a number-like prefix of a null-terminated ANSI string into a long and returns 1 on
	/// success or 0 otherwise. Only recognised characters are copied into a scratch buffer, so
	/// trailing text is ignored, and an optional single-letter suffix scales the value. Example:
	/// "2.5k" copies "2.5", sets scale to 1000 and stores 2500.
	/// </summary>
	internal unsafe static int StrtoInt64(sbyte* str, long* result)
	{
		sbyte* copy = (sbyte*)malloc(strlen(str) + 1u);
		sbyte* read = str;
		sbyte* write = copy;
		// Stays 1 unless a suffix letter is found. A suffix is looked for only when no exponent
		// was read, so in "1e3k" parsing ends after the exponent, the k is dropped, and the result
		// is 1000.
		double scale = 1.0;
		if (*read == '-')
		{
			*write = *read;
			write++;
			read++;
		}
		while (*read >= '0' && *read <= '9')
		{
			*write = *read;
			write++;
			read++;
		}
		if (*read == '.')
		{
			*write = *read;
			write++;
			read++;
			while (*read >= '0' && *read <= '9')
			{
				*write = *read;
				write++;
				read++;
			}
		}
		// Upper-cases the current character inline so that e/E and d/D all start an exponent part,
		// which is copied with its optional sign and digits.
		if ((('a' <= *read && *read <= 'z') ? *read - 'a' + 'A' : *read) == 'E' || (('a' <= *read && *read <= 'z') ? *read - 'a' + 'A' : *read) == 'D')
		{
			*write = *read;
			write++;
			read++;
			switch ((int)*read)
			{
			case '-':
			case '+':
				*write = *read;
				write++;
				read++;
				break;
			}
			while (*read >= '0' && *read <= '9')
			{
				*write = *read;
				write++;
				read++;
			}
		}
		else
		{
			// Where both cases of a letter appear, they give different factors (M is 1e6, m is
			// 0.001); K and k both give 1000. The suffix itself is not copied into the buffer, so
			// it never reaches the parser.
			switch ((int)*read)
			{
			case 'G':
				scale = 1000000000.0;
				break;
			case 'K':
				scale = 1000.0;
				break;
			case 'M':
				scale = 1000000.0;
				break;
			case 'P':
				scale = 1E+15;
				break;
			case 'T':
				scale = 1E+12;
				break;
			case 'X':
				scale = 1E+18;
				break;
			case 'Y':
				scale = 1E+24;
				break;
			case 'Z':
				scale = 1E+21;
				break;
			case 'a':
				scale = 1E-18;
				break;
			case 'f':
				scale = 1E-15;
				break;
			case 'k':
				scale = 1000.0;
				break;
			case 'm':
				scale = 0.001;
				break;
			case 'n':
				scale = 1E-09;
				break;
			case 'p':
				scale = 1E-12;
				break;
			case 'u':
				scale = 1E-06;
				break;
			case 'y':
				scale = 1E-24;
				break;
			case 'z':
				scale = 1E-21;
				break;
			}
		}
		*write = 0;
		string text = new string(copy);
		bool ok = true;
		decimal value = default(decimal);
		// The invariant culture makes '.' the decimal point whatever the user's locale. On failure
		// TryParse leaves value at 0, so the scaling below multiplies zero and the parsed flag
		// decides the outcome.
		bool parsed = decimal.TryParse(text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out value);
		value = value * Convert.ToDecimal(scale);
		if (!parsed)
		{
			ok = false;
		}
		else
		{
			// The range check runs on the decimal before conversion, so an out-of-range value
			// returns 0 with *result untouched. Convert.ToInt64 then rounds half to even: "2.5"
			// gives 2 and "1.5" gives 2.
			if (value > long.MaxValue || value < long.MinValue)
			{
				ok = false;
			}
			else
			{
				*result = Convert.ToInt64(value);
			}
		}
		free(copy);
		return ok ? 1 : 0;
	}

	/// <summary>
	/// Copies leading characters 0-9 and converts them as base 2. A digit other than 0 or 1 makes
	/// Convert.ToInt64 throw, and the function returns 0. A full 64-digit pattern is read as two's
	/// complement, so 64 ones give -1.
	/// </summary>
	internal unsafe static int StrtoInt64_B(sbyte* str, long* result)
	{
		bool ok = true;
		sbyte* copy = (sbyte*)malloc(strlen(str) + 1u);
		sbyte* read = str;
		sbyte* write = copy;
		// Accepts 2-9 here as well, leaving their rejection to the base-2 conversion.
		while (*read >= '0' && *read <= '9')
		{
			*write = *read;
			write++;
			read++;
		}
		*write = 0;
		string value = new string(copy);
		try
		{
			*result = Convert.ToInt64(value, 2);
		}
		catch (Exception)
		{
			ok = false;
		}
		free(copy);
		return ok ? 1 : 0;
	}

	/// <summary>
	/// Follows the same scheme in base 8: digits 8 and 9 are copied but make the conversion throw,
	/// which returns 0 with *result unchanged.
	/// </summary>
	internal unsafe static int StrtoInt64_Q(sbyte* str, long* result)
	{
		bool ok = true;
		sbyte* copy = (sbyte*)malloc(strlen(str) + 1u);
		sbyte* read = str;
		sbyte* write = copy;
		while (*read >= '0' && *read <= '9')
		{
			*write = *read;
			write++;
			read++;
		}
		*write = 0;
		string value = new string(copy);
		try
		{
			*result = Convert.ToInt64(value, 8);
		}
		catch (Exception)
		{
			ok = false;
		}
		free(copy);
		return ok ? 1 : 0;
	}

	/// <summary>
	/// Scans one number token from ptr (leading whitespace, sign, digits, fraction, exponent)
	/// within roughly the first 100 characters, then parses it to a long. *next reports where
	/// scanning stopped and *len how many characters were consumed. Example: "  12.7e1x" stops at
	/// 'x', gives *len 8 and *value 127, and returns 1.
	/// </summary>
	internal unsafe static int SC_StrtoInt64(sbyte* ptr, sbyte** next, long* value, int* len)
	{
		sbyte* p = ptr;
		sbyte* last = p + 99;
		// Starts as 1, so the early returns below for an over-long token report 1 with the preset
		// outputs; only a parse or range failure sets 0.
		int result = 1;
		*value = 0L;
		*next = p;
		// Treats any character at or below space, tabs and newlines included, as whitespace; the
		// terminator ends the loop.
		while (*p != 0 && *p <= ' ')
		{
			// The post-increment compares the old position, so the limit trips only when stepping
			// past ptr + 99.
			if (p++ > last)
			{
				return result;
			}
		}
		if (*p == '+' || *p == '-')
		{
			if (p++ > last)
			{
				return result;
			}
		}
		while (*p >= '0' && *p <= '9')
		{
			if (p++ > last)
			{
				return result;
			}
		}
		if (*p == '.')
		{
			if (p++ > last)
			{
				return result;
			}
			while (*p >= '0' && *p <= '9')
			{
				if (p++ > last)
				{
					return result;
				}
			}
		}
		if ((('a' <= *p && *p <= 'z') ? *p - 'a' + 'A' : *p) == 'D' || (('a' <= *p && *p <= 'z') ? *p - 'a' + 'A' : *p) == 'E')
		{
			if (p++ > last)
			{
				return result;
			}
			if (*p == '-' || *p == '+')
			{
				if (p++ > last)
				{
					return result;
				}
			}
			while (*p >= '0' && *p <= '9')
			{
				if (p++ > last)
				{
					return result;
				}
			}
		}
		*next = p;
		// Temporarily writes a terminator after the token so that strlen measures just the scanned
		// text, leading whitespace included. The saved byte is restored before returning, so ptr
		// must point to writable memory.
		sbyte saved = *p;
		*p = 0;
		*len = (int)strlen(ptr);
		sbyte* copy = (sbyte*)malloc((uint)(*len + 1));
		memcpy(copy, ptr, (uint)(*len));
		copy[*len] = 0;
		string text = new string(copy);
		decimal number = default(decimal);
		// TryParse accepts the leading whitespace the scanner kept. For "abc", p stays at ptr,
		// *len is 0, parsing the empty string fails, and 0 is returned with *next at ptr.
		bool parsed = decimal.TryParse(text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out number);
		if (!parsed)
		{
			result = 0;
		}
		else
		{
			if (number > long.MaxValue || number < long.MinValue)
			{
				result = 0;
			}
			else
			{
				*value = Convert.ToInt64(number);
			}
		}
		*p = saved;
		free(copy);
		return result;
	}

	/// <summary>
	/// Maps a radian angle onto about -π..π by subtracting the nearest whole number of turns. This
	/// is computed in decimal because a double cannot hold every long exactly. Example: a64 = 4
	/// gives 0.637 turns, which rounds to 1, and the result is 4 - 2π ≈ -2.283.
	/// </summary>
	internal static double ReduceAngle(long a64)
	{
		decimal pi = decimal.Parse("3.1415926535897932384626433832795", CultureInfo.InvariantCulture);
		decimal twoPi = 2 * pi;
		decimal turns = Convert.ToDecimal(a64) / twoPi;
		long wholeTurns = Convert.ToInt64(turns);
		decimal fraction = turns - wholeTurns;
		return Convert.ToDouble(twoPi * fraction);
	}

	/// <summary>
	/// Int64Sin, Int64Cos and Int64Tan all reduce the angle first, so Math receives a small
	/// argument instead of a huge long converted to double.
	/// </summary>
	internal static double Int64Sin(long a64)
	{
		double argument = ReduceAngle(a64);
		return Math.Sin(argument);
	}

	internal static double Int64Cos(long a64)
	{
		double argument = ReduceAngle(a64);
		return Math.Cos(argument);
	}

	internal static double Int64Tan(long a64)
	{
		double argument = ReduceAngle(a64);
		return Math.Tan(argument);
	}

	/// <summary>
	/// Computes ln(a64) as ln(c) + ln(a64 / c) for the fixed constant c, splitting a large decimal
	/// into two factors that each convert to double before the logarithm is taken.
	/// </summary>
	internal static double LogLargeDecimal(decimal a64)
	{
		decimal value = decimal.Parse("3037000499.9760496922867524030306", CultureInfo.InvariantCulture);
		decimal d = a64 / value;
		return Math.Log(Convert.ToDouble(value)) + Math.Log(Convert.ToDouble(d));
	}

	/// <summary>
	/// Inverse hyperbolic sine, using odd symmetry: the magnitude is processed and the sign
	/// restored at the end. long.MinValue has no positive long counterpart, so it is negated as a
	/// decimal instead. For large x, asinh(x) ≈ ln(2x) = ln 2 + ln x.
	/// </summary>
	internal static double Int64Asinh(long a64)
	{
		double result;
		if (a64 == long.MinValue)
		{
			result = -(Math.Log(2.0) + LogLargeDecimal(-(decimal)a64));
		}
		else
		{
			long magnitude;
			double asinh;
			if (a64 < 0)
			{
				magnitude = -a64;
			}
			else
			{
				magnitude = a64;
			}
			// Up to 3037000499 the square still fits in a long, so the exact formula ln(x +
			// sqrt(x² + 1)) is used; above that the square would overflow.
			if (magnitude > 3037000499L)
			{
				asinh = Math.Log(2.0) + LogLargeDecimal(magnitude);
			}
			else
			{
				double d = Math.Sqrt((double)(magnitude * magnitude + 1L));
				asinh = Math.Log((double)magnitude + d);
			}
			if (a64 < 0)
			{
				asinh = -asinh;
			}
			result = asinh;
		}
		return result;
	}

	/// <summary>
	/// Inverse hyperbolic cosine. Above 2^32 it uses ln 2 + ln x. Otherwise it uses ln(x +
	/// sqrt(x-1)·sqrt(x+1)), taking the root as two factors so x² is never formed. Math.Sqrt yields
	/// NaN for any input below 1, and 1 gives 0.
	/// </summary>
	internal static double Int64Acosh(long a64)
	{
		double result;
		if (a64 > 4294967296L)
		{
			result = Math.Log(2.0) + LogLargeDecimal(a64);
		}
		else
		{
			double x = a64;
			result = Math.Log(x + Math.Sqrt(x - 1.0) * Math.Sqrt(x + 1.0));
		}
		return result;
	}

	/// <summary>
	/// Dispatches on op - 26: 26 is sine, 27 cosine, 28 tangent, 29 cotangent as 1/tan (0 gives
	/// positive infinity), 39 asinh and 40 acosh. Any other code returns -1.0.
	/// </summary>
	internal static double Int64TrigFunc(int op, long source)
	{
		double result;
		switch (op - 26)
		{
		case 0:
			result = Int64Sin(source);
			break;
		case 1:
			result = Int64Cos(source);
			break;
		case 2:
			result = Int64Tan(source);
			break;
		case 3:
			result = 1.0 / Int64Tan(source);
			break;
		case 13:
			result = Int64Asinh(source);
			break;
		case 14:
			result = Int64Acosh(source);
			break;
		default:
			result = -1.0;
			break;
		}
		return result;
	}

	/// <summary>
	/// Sums arrayLength longs in decimal, so running totals may leave the long range as long as the
	/// final sum returns to it. Because arrayLength is an int, the total stays below about 2e28 and
	/// cannot overflow decimal. A zero or negative length stores 0 and returns 1; an out-of-range
	/// sum returns 0 without writing *arraySum.
	/// </summary>
	internal unsafe static int Int64SumFunc(long* arrayData, long* arraySum, int arrayLength)
	{
		decimal d = 0;
		for (int i = 0; i < arrayLength; i++)
		{
			d += Convert.ToDecimal(*arrayData);
			arrayData++;
		}
		int result;
		if (d > long.MaxValue || d < long.MinValue)
		{
			result = 0;
		}
		else
		{
			*arraySum = Convert.ToInt64(d);
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Adds (100), subtracts (101) or multiplies (102) in decimal and stores the result only if it
	/// fits a long; any other code returns 0. Example: long.MaxValue + 1 becomes
	/// 9223372036854775808, fails the range check, and *target is left unchanged.
	/// </summary>
	internal unsafe static int Int64MathFunc(int aFunc, long source, long operand, long* target)
	{
		decimal d = default(decimal);
		bool result = true;
		if (aFunc == 100)
		{
			d = Convert.ToDecimal(source) + Convert.ToDecimal(operand);
		}
		else if (aFunc == 101)
		{
			d = Convert.ToDecimal(source) - Convert.ToDecimal(operand);
		}
		else if (aFunc == 102)
		{
			// Only multiplication can exceed decimal's range (two longs multiply to about 8.5e37
			// at most), so only it is guarded against OverflowException.
			try
			{
				d = Convert.ToDecimal(source) * Convert.ToDecimal(operand);
			}
			catch (Exception)
			{
				result = false;
			}
		}
		else
		{
			result = false;
		}
		if (result)
		{
			if (d > long.MaxValue || d < long.MinValue)
			{
				result = false;
			}
			else
			{
				*target = Convert.ToInt64(d);
			}
		}
		return result ? 1 : 0;
	}

	/// <summary>
	/// Forwards one reference entry to the IImportDotNetNamespacesView behind the GCHandle,
	/// converting the ANSI strings to managed strings. A handle with no target is skipped without
	/// error.
	/// </summary>
	internal unsafe static void NamespaceAddReferenceItem(void* controlPtr, sbyte* name, sbyte* assembly, [MarshalAs(UnmanagedType.U1)] bool isSelected)
	{
		IImportDotNetNamespacesView importDotNetNamespacesView = null;
		object target = ((GCHandle)(IntPtr)controlPtr).Target;
		if (target != null)
		{
			importDotNetNamespacesView = (IImportDotNetNamespacesView)target;
			if (importDotNetNamespacesView != null)
			{
				importDotNetNamespacesView.AddReferenceItem(new string(name), new string(assembly), isSelected);
			}
		}
	}

	internal static void ShowNamespaceDialog()
	{
		ImportDotNetNamespacesDialog importDotNetNamespacesDialog = new ImportDotNetNamespacesDialog();
		importDotNetNamespacesDialog.ShowDialog();
	}

	/// <summary>
	/// These accessors pass straight through to ProcessStatsLogger's static settings, so a value
	/// set here is shared by every caller in the process.
	/// </summary>
	internal static int get_ForceOutputEveryNIterations()
	{
		return ProcessStatsLogger.ForceOutputEveryNIterations;
	}

	internal static void set_ForceOutputEveryNIterations(int value)
	{
		ProcessStatsLogger.ForceOutputEveryNIterations = value;
	}

	internal static int get_ForceOutputOnInterval()
	{
		return ProcessStatsLogger.ForceOutputOnInterval;
	}

	internal static void set_ForceOutputOnInterval(int value)
	{
		ProcessStatsLogger.ForceOutputOnInterval = value;
	}

	internal static void LogProcessStats(int iter)
	{
		ProcessStatsLogger.LogStats(iter);
	}

	internal static void LogProcessStatsEx(int iter, [MarshalAs(UnmanagedType.U1)] bool forceOutput)
	{
		ProcessStatsLogger.LogStats(iter, forceOutput);
	}

	/// <summary>
	/// Creates the grid and sets its bounds, then reads Handle, which forces the window to exist so
	/// its HWND can be returned through pVeeRealWindowHandle. The returned pointer is a new
	/// GCHandle that keeps the grid alive until ReleaseGCHandlePointer frees it; every grid helper
	/// below expects that pointer.
	/// </summary>
	internal unsafe static void* CreateVeePropertyGrid(void** pVeeRealWindowHandle, void* propGridSiteView, int left, int right, int width, int height)
	{
		PropertyGrid propertyGrid = new VeePropertyGrid((IntPtr)propGridSiteView);
		propertyGrid.SetBounds(left, right, width, height);
		*pVeeRealWindowHandle = propertyGrid.Handle.ToPointer();
		return ((IntPtr)GCHandle.Alloc(propertyGrid)).ToPointer();
	}

	/// <summary>
	/// Returns null when the handle has no target; a null argument throws.
	/// </summary>
	internal unsafe static void* GetVeePropertyGridWindowHandle(void* aPropGrid)
	{
		if (aPropGrid == null)
		{
			throw new ArgumentNullException("aPropGrid");
		}
		object target = ((GCHandle)(IntPtr)aPropGrid).Target;
		if (target != null)
		{
			PropertyGrid propertyGrid = (PropertyGrid)target;
			if (propertyGrid != null)
			{
				return propertyGrid.Handle.ToPointer();
			}
		}
		return null;
	}

	internal unsafe static void SetVeePropertyGridBounds(void* aPropGrid, int left, int top, int width, int height)
	{
		if (aPropGrid == null)
		{
			throw new ArgumentNullException("aPropGrid");
		}
		object target = ((GCHandle)(IntPtr)aPropGrid).Target;
		if (target != null)
		{
			((PropertyGrid)target).SetBounds(left, top, width, height);
		}
	}

	/// <summary>
	/// Both arguments must be GCHandle pointers; nothing changes if either has no target.
	/// </summary>
	internal unsafe static void SetVeePropertyGridSelectedObject(void* aPropGrid, void* proxyPropertyClass)
	{
		if (aPropGrid == null)
		{
			throw new ArgumentNullException("aPropGrid");
		}
		if (proxyPropertyClass == null)
		{
			throw new ArgumentNullException("proxyPropertyClass");
		}
		object target = ((GCHandle)(IntPtr)aPropGrid).Target;
		object target2 = ((GCHandle)(IntPtr)proxyPropertyClass).Target;
		if (target != null && target2 != null)
		{
			((PropertyGrid)target).SelectedObject = target2;
		}
	}

	/// <summary>
	/// Each of the numMultiObjects entries must itself be a GCHandle pointer, such as one from
	/// CreateProxyClass; the grid receives their targets as one multi-selection.
	/// </summary>
	internal unsafe static void SetVeePropertyGridSelectedObjects(void* aPropGrid, void** proxyPropertyClasses, int numMultiObjects)
	{
		if (aPropGrid == null)
		{
			throw new ArgumentNullException("aPropGrid");
		}
		if (proxyPropertyClasses == null)
		{
			throw new ArgumentNullException("proxyPropertyClasses");
		}
		object target = ((GCHandle)(IntPtr)aPropGrid).Target;
		if (target != null)
		{
			object[] array = new object[numMultiObjects];
			for (int i = 0; i < numMultiObjects; i++)
			{
				array[i] = ((GCHandle)(IntPtr)proxyPropertyClasses[i]).Target;
			}
			((PropertyGrid)target).SelectedObjects = array;
		}
	}

	/// <summary>
	/// Setting SelectedObject to null empties the grid; the disable and enable helpers below use
	/// the same null-check pattern.
	/// </summary>
	internal unsafe static void ClearVeePropertyGridSelectedObject(void* aPropGrid)
	{
		if (aPropGrid == null)
		{
			throw new ArgumentNullException("aPropGrid");
		}
		object target = ((GCHandle)(IntPtr)aPropGrid).Target;
		if (target != null)
		{
			((PropertyGrid)target).SelectedObject = null;
		}
	}

	internal unsafe static void SetVeePropertyGridDisabled(void* aPropGrid)
	{
		if (aPropGrid == null)
		{
			throw new ArgumentNullException("aPropGrid");
		}
		object target = ((GCHandle)(IntPtr)aPropGrid).Target;
		if (target != null)
		{
			((PropertyGrid)target).Enabled = false;
		}
	}

	internal unsafe static void SetVeePropertyGridEnabled(void* aPropGrid)
	{
		if (aPropGrid == null)
		{
			throw new ArgumentNullException("aPropGrid");
		}
		object target = ((GCHandle)(IntPtr)aPropGrid).Target;
		if (target != null)
		{
			((PropertyGrid)target).Enabled = true;
		}
	}

	/// <summary>
	/// Frees a handle from CreateVeePropertyGrid or CreateProxyClass; after this the pointer must
	/// not be passed to any helper here.
	/// </summary>
	internal unsafe static void ReleaseGCHandlePointer(void* voidPtrFromGCHandleAlloc)
	{
		if (voidPtrFromGCHandleAlloc == null)
		{
			throw new ArgumentNullException("voidPtrFromGCHandleAlloc");
		}
		GCHandle gCHandle = (GCHandle)(IntPtr)voidPtrFromGCHandleAlloc;
		gCHandle.Free();
	}

	/// <summary>
	/// Wraps the native carrier pointer in a VeePropertyProxy and returns a GCHandle pointer, which
	/// can be passed to the grid's selected-object helpers.
	/// </summary>
	internal unsafe static void* CreateProxyClass(void* carrier)
	{
		VeePropertyProxy obj = new VeePropertyProxy((IntPtr)carrier);
		return ((IntPtr)GCHandle.Alloc(obj)).ToPointer();
	}

	/// <summary>
	/// Lets native code raise a plain Exception carrying its ANSI message.
	/// </summary>
	internal unsafe static void throwManagedException(sbyte* message)
	{
		throw new Exception(new string(message));
	}

	internal static void DebugAssertMcpp()
	{
	}

	/// <summary>
	/// Returns the main window's HWND, or null when the service lookup yields no window manager.
	/// </summary>
	internal unsafe static void* SWindowManager_ApplicationWindowHandle()
	{
		IWindowManager windowManager = (IWindowManager)ServiceManager.Instance.GetService(typeof(Agilent.Vee.ObjectModel.SWindowManager));
		void* result = null;
		if (windowManager != null)
		{
			result = windowManager.MainWindow.Handle.ToPointer();
		}
		return result;
	}

	internal static void SWindowManager_ActivateToolWindow_PropertiesWindow()
	{
		// Opens the Properties tool window by raising the command with that name.
		IdeApplication ideApplication = (IdeApplication)ServiceManager.Instance.GetService(typeof(Agilent.Vee.ObjectModel.SApplication));
		ideApplication.Commands.RaiseCommand("View.PropertiesWindow");
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool SWindowManager_ToolWindowExists_FindResults()
	{
		IWindowManager windowManager = (IWindowManager)ServiceManager.Instance.GetService(typeof(Agilent.Vee.ObjectModel.SWindowManager));
		bool result = false;
		if (windowManager != null)
		{
			result = windowManager.ToolWindows.Contains(ToolWindowId.FindResultsWindow);
		}
		return result;
	}

	internal static void SWindowManager_ActivateToolWindow_FindResults()
	{
		IWindowManager windowManager = (IWindowManager)ServiceManager.Instance.GetService(typeof(Agilent.Vee.ObjectModel.SWindowManager));
		if (windowManager != null)
		{
			windowManager.ToolWindows[ToolWindowId.FindResultsWindow].Activate();
		}
	}

	internal static void SWindowManager_RaiseClientViewChangedEvent()
	{
		// Fetches the internal interface through the same service key used for IWindowManager.
		IWindowManagerInternal windowManagerInternal = (IWindowManagerInternal)ServiceManager.Instance.GetService(typeof(Agilent.Vee.ObjectModel.SWindowManager));
		if (windowManagerInternal != null)
		{
			windowManagerInternal.RaiseClientViewChangedEvent();
		}
	}

	internal unsafe static void SWindowManager_UpdateWindowsTitleFromPP(sbyte* newTitle)
	{
		IWindowManagerInternal windowManagerInternal = (IWindowManagerInternal)ServiceManager.Instance.GetService(typeof(Agilent.Vee.ObjectModel.SWindowManager));
		if (windowManagerInternal != null)
		{
			windowManagerInternal.UpdateWindowsTitleFromPP(new string(newTitle));
		}
	}

	/// <summary>
	/// Returns the message length in characters whether or not a buffer is given, so a caller can
	/// pass null first to size its buffer. A result of 0 means no service or no message; copying is
	/// left to MarshalAndCopyStringToAnsiBuffer with bufferLength.
	/// </summary>
	internal unsafe static int SStatusBar_get_CurrentStatusMessage(sbyte* buffer, int bufferLength)
	{
		IStatusBar statusBar = (IStatusBar)ServiceManager.Instance.GetService(typeof(Agilent.Vee.ObjectModel.SStatusBar));
		string text = null;
		int result = 0;
		if (statusBar != null)
		{
			text = statusBar.CurrentStatusMessage;
			if (text != null)
			{
				result = text.Length;
				if (buffer != null)
				{
					MarshalAndCopyStringToAnsiBuffer(text, buffer, bufferLength);
				}
			}
		}
		return result;
	}

	internal static int SStatusBar_get_ProgressBarVisible()
	{
		IStatusBar statusBar = (IStatusBar)ServiceManager.Instance.GetService(typeof(Agilent.Vee.ObjectModel.SStatusBar));
		int result = 0;
		if (statusBar != null)
		{
			// Booleans cross the native boundary as int: 1 or 0 going out, and any non-zero value
			// coming in means visible.
			result = (statusBar.ProgressBarVisible ? 1 : 0);
		}
		return result;
	}

	internal static void SStatusBar_set_ProgressBarVisible(int value)
	{
		IStatusBar statusBar = (IStatusBar)ServiceManager.Instance.GetService(typeof(Agilent.Vee.ObjectModel.SStatusBar));
		if (statusBar != null)
		{
			statusBar.ProgressBarVisible = value != 0;
		}
	}
}
