/*
 * Checks the 64-bit integer parsers, scanner and math helpers exported by Module1. Inputs cover
 * decimal text with exponents and engineering suffixes, binary and octal forms, overflow rejection
 * and culture independence. The checked sum and arithmetic calls report overflow with a zero
 * result code.
 */
using System;
using System.Globalization;
using System.Threading;
using Xunit;

public unsafe class Int64Tests
{
    /// <summary>
    /// Wraps any parser that returns 1 on success into a nullable result; the value is copied out
    /// before the Native pool is disposed, and any other return code becomes null.
    /// </summary>
    static long? Parse(Func<IntPtr, IntPtr, int> parse, string text)
    {
        using (Native n = new Native())
        {
            long value;
            return parse((IntPtr)n.Str(text), (IntPtr)(&value)) == 1 ? value : (long?)null;
        }
    }

    [Fact]
    public void DecimalTextWithExponentOrEngineeringSuffix()
    {
        Func<IntPtr, IntPtr, int> parse = (s, r) => Module1.StrtoInt64((sbyte*)s, (long*)r);
        // Suffix k scales by 1000 and M by a million; 1E30 exceeds the long range and is rejected
        // just like non-numeric text.
        Assert.Equal(1500, Parse(parse, "1.5k"));
        Assert.Equal(3000000, Parse(parse, "3M"));
        Assert.Equal(-2000, Parse(parse, "-2E3"));
        Assert.Equal(42, Parse(parse, "42"));
        Assert.Null(Parse(parse, "1E30"));
        Assert.Null(Parse(parse, "x"));
    }

    [Fact]
    public void BinaryAndOctal()
    {
        Assert.Equal(11, Parse((s, r) => Module1.StrtoInt64_B((sbyte*)s, (long*)r), "1011"));
        // Digit 2 is outside binary and digit 8 is outside octal, so both parses fail.
        Assert.Null(Parse((s, r) => Module1.StrtoInt64_B((sbyte*)s, (long*)r), "12"));
        Assert.Equal(15, Parse((s, r) => Module1.StrtoInt64_Q((sbyte*)s, (long*)r), "17"));
        Assert.Null(Parse((s, r) => Module1.StrtoInt64_Q((sbyte*)s, (long*)r), "8"));
    }

    [Fact]
    public void ScannedNumberKeepsTheRestOfTheText()
    {
        using (Native n = new Native())
        {
            sbyte* text = n.Str("  42e1 rest");
            sbyte* next;
            long value;
            int len;
            // Leading spaces count toward len: 6 covers the two spaces and 42e1, next points at
            // the space before rest, and 42e1 gives 420. The scan leaves the input bytes
            // unchanged.
            Assert.Equal(1, Module1.SC_StrtoInt64(text, &next, &value, &len));
            Assert.Equal(420, value);
            Assert.Equal(6, len);
            Assert.True(next == text + 6);
            Assert.Equal("  42e1 rest", new string(text));
            Assert.Equal(0, Module1.SC_StrtoInt64(n.Str("9e99"), &next, &value, &len));
            // An empty string ends at its terminating zero, whatever follows it.
            sbyte* empty = n.Str("\0 7");
            Assert.Equal(0, Module1.SC_StrtoInt64(empty, &next, &value, &len));
            Assert.True(value == 0 && next == empty);
        }
    }

    [Fact]
    public void NumbersReadTheSameUnderACommaDecimalCulture()
    {
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        // German culture uses a comma as the decimal separator, yet the parsers and the trig
        // function must still read a dot. The finally block restores the culture so later tests on
        // this thread aren't affected.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal(1500, Parse((s, r) => Module1.StrtoInt64((sbyte*)s, (long*)r), "1.5k"));
            using (Native n = new Native())
            {
                sbyte* next;
                long value;
                int len;
                Assert.Equal(1, Module1.SC_StrtoInt64(n.Str("2.5e1"), &next, &value, &len));
                Assert.Equal(25, value);
            }
            Assert.Equal(Math.Sin(7 - 2 * Math.PI), Module1.Int64TrigFunc(26, 7), 9);
            Assert.Equal(Math.Log(2.0) + Math.Log(1e12), Module1.Int64TrigFunc(39, 1000000000000), 6);
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void TrigSumAndMath()
    {
        // The expected sine is taken of 7 − 2π, the same angle reduced into range, and is compared
        // to 9 places.
        Assert.Equal(Math.Sin(7 - 2 * Math.PI), Module1.Int64TrigFunc(26, 7), 9);
        Assert.Equal(1.0, Module1.Int64TrigFunc(27, 0), 9);
        // The expected values follow log(x + √(x²+1)), which is odd in x; for 1e12 the +1 is
        // negligible, so x + √ is about 2x, giving log 2 + log 1e12, checked only to 6 places.
        Assert.Equal(Math.Log(3 + Math.Sqrt(10)), Module1.Int64TrigFunc(39, 3), 9);
        Assert.Equal(-Math.Log(3 + Math.Sqrt(10)), Module1.Int64TrigFunc(39, -3), 9);
        Assert.Equal(Math.Log(2.0) + Math.Log(1e12), Module1.Int64TrigFunc(39, 1000000000000), 6);
        Assert.Equal(Math.Log(2 + Math.Sqrt(3)), Module1.Int64TrigFunc(40, 2), 9);
        Assert.Equal(-1.0, Module1.Int64TrigFunc(30, 2));

        long[] values = { long.MaxValue, 1 };
        long sum = 5;
        fixed (long* data = values)
        {
            // The sum is overwritten, not accumulated: with one element, 5 is replaced by
            // MaxValue. With two elements, MaxValue + 1 overflows and the call returns 0.
            Assert.Equal(1, Module1.Int64SumFunc(data, &sum, 1));
            Assert.Equal(long.MaxValue, sum);
            Assert.Equal(0, Module1.Int64SumFunc(data, &sum, 2));
        }

        long result;
        // Op codes 100, 101 and 102 give 40+2, 40−2 and 40×2. MaxValue×2 overflows and returns 0,
        // as does code 103 with these operands.
        Assert.Equal(1, Module1.Int64MathFunc(100, 40, 2, &result));
        Assert.Equal(42, result);
        Assert.Equal(1, Module1.Int64MathFunc(101, 40, 2, &result));
        Assert.Equal(38, result);
        Assert.Equal(1, Module1.Int64MathFunc(102, 40, 2, &result));
        Assert.Equal(80, result);
        Assert.Equal(0, Module1.Int64MathFunc(102, long.MaxValue, 2, &result));
        Assert.Equal(0, Module1.Int64MathFunc(103, 1, 2, &result));
    }
}
