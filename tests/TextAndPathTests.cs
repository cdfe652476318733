/*
 * Tests the string, path and RTF helpers on Module1 by handing them raw sbyte pointers and reading
 * the results back as managed strings. Native.Str makes the input strings, which stay usable until
 * the surrounding Native is disposed, and Native.Take turns a returned pointer into a string. The
 * relative-path cases cover a file below the working directory, a file above it, a different drive
 * and the drive root.
 */
using System;
using System.Windows.Forms;
using Xunit;

public unsafe class TextAndPathTests
{
    /// <summary>
    /// Wraps ComputeRelativePath so each case can pass and compare plain managed strings.
    /// </summary>
    static string Relative(string workingDir, string file)
    {
        using (Native n = new Native())
        {
            return Native.Take(Module1.ComputeRelativePath(n.Str(workingDir), n.Str(file)));
        }
    }

    [Fact]
    public void RelativePaths()
    {
        Assert.Equal(@"data\f.txt", Relative(@"C:\work\prog", @"C:\work\prog\data\f.txt"));
        // Three levels deep (a\b\c) to a file under a takes two "..\" steps, giving ..\..\x.txt.
        Assert.Equal(@"..\..\x.txt", Relative(@"C:\a\b\c", @"C:\a\x.txt"));
        // On a different drive no relative form exists, so the full path comes back.
        Assert.Equal(@"D:\a\f.txt", Relative(@"C:\a", @"D:\a\f.txt"));
        // A file at the drive root comes back rooted as \f.txt, not as ..\..\f.txt.
        Assert.Equal(@"\f.txt", Relative(@"C:\a\b", @"C:\f.txt"));
    }

    [Fact]
    public void StringsIntoBuffersAndCopies()
    {
        using (Native n = new Native())
        {
            sbyte* buffer = stackalloc sbyte[3];
            // A 3-byte buffer holds two characters plus the terminator, so "hello" is cut to "he".
            Module1.MarshalAndCopyStringToAnsiBuffer("hello", buffer, 3);
            Assert.Equal("he", new string(buffer));
            Module1.MarshalAndCopyStringToAnsiBuffer("", buffer, 3);
            Assert.Equal("", new string(buffer));

            // A null string gives a null pointer, while an empty string gives an empty string
            // rather than null.
            Assert.True(Module1.MarshalAndCopyStringToAnsi(null) == null);
            Assert.Equal("", Native.Take(Module1.MarshalAndCopyStringToAnsi("")));
            sbyte* text = n.Str("a.b.c");
            Assert.Equal("a.b.c", Native.Take(Module1.strcopy(text)));
            // strchr and strrchr return pointers into text itself, at the first and the last '.',
            // and null when the character is absent.
            Assert.Equal(".b.c", new string(Module1.strchr(text, '.')));
            Assert.Equal(".c", new string(Module1.strrchr(text, '.')));
            Assert.True(Module1.strchr(text, 'x') == null);

            string to;
            // The two ScalarConverter overloads go from pointer to string and back, so the round
            // trip must give the same text.
            Module1.ScalarConverter(text, out to);
            sbyte* back;
            Module1.ScalarConverter(to, &back);
            Assert.Equal("a.b.c", Native.Take(back));
            Assert.EndsWith("\\", Native.Take(Module1.GetUserDocumentPath()));

            // The native message becomes the Message of the thrown Exception.
            Assert.Equal("boom", Assert.Throws<Exception>(() => Module1.throwManagedException(n.Str("boom"))).Message);
        }
    }

    [Fact]
    public void TextToRtfKeepsTheText()
    {
        using (Native n = new Native())
        {
            // No HFONTs here: libgdiplus cannot read one back, and a null handle makes Font.FromHfont give its default font.
            sbyte* rtf;
            Module1.ConvertTextToRTF(n.Str("plain words"), null, 255, 0, 0, &rtf);
            string text = Native.Take(rtf);
            Assert.StartsWith(@"{\rtf", text);
            // RichTextBox parses the RTF back, and the trailing newline left by the paragraph end
            // is trimmed before the text is compared.
            Assert.Equal("plain words", new RichTextBox { Rtf = text }.Text.TrimEnd('\n'));
        }
    }
}
