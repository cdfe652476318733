/*
 * Covers runtime helpers exported by Module1: saving and loading DIB images as JPEG, and turning
 * named resource bitmaps into DIBs. It also covers finding instrument samples from an IDN string,
 * periodic process statistics logging, error report files and the WinForms message-loop wrappers.
 * Native buffers returned by the loaders are released with Module1.free, and the test frees the
 * GCHandles handed out by the sample finder. Static settings that a test changes are put back at
 * its end.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Agilent.Vee.Diagnostics.ErrorReporting;
using Agilent.Vee.Ide;
using Agilent.Vee.ProcessStatistics;
using Agilent.Vee.VeerunInterop;
using Xunit;

public unsafe class RuntimeTests
{
    /// <summary>
    /// Reads width, height and bit depth from a returned header so a whole header can be compared
    /// in one line.
    /// </summary>
    static int[] Size(tagBITMAPINFOHEADER* h) => new[] { h->biWidth, h->biHeight, h->biBitCount };

    [Fact]
    public void SavesADibAsJpegAndLoadsItBackBottomUp()
    {
        string dir = Native.TempDir(), file = Path.Combine(dir, "pic.jpg");
        // 16×16 pixels at 24 bits make 48-byte rows, already a multiple of 4, so there is no
        // padding. The loop sets one byte per pixel: rows 0 to 7 (the first 384 bytes) get byte 0,
        // blue in BGR order, and rows 8 to 15 get byte 2, red. A positive biHeight means
        // bottom-up, so the first stored rows are the bottom of the picture.
        byte[] dib = new byte[16 * 48];
        for (int i = 0; i < dib.Length; i += 3)
            dib[i + (i < dib.Length / 2 ? 0 : 2)] = 255;
        tagBITMAPINFOHEADER header = new tagBITMAPINFOHEADER { biSize = 40, biWidth = 16, biHeight = 16, biPlanes = 1, biBitCount = 24 };
        using (Native n = new Native())
        {
            fixed (byte* pixels = dib)
            {
                // Returns 1 on success and 0 when the target folder doesn't exist.
                Assert.Equal(1, Module1.VeeSaveImage(n.Str(file), &header, pixels));
                Assert.Equal(0, Module1.VeeSaveImage(n.Str(Path.Combine(dir, "no", "pic.jpg")), &header, pixels));
            }
            using (Bitmap saved = new Bitmap(file))
            {
                Assert.Equal(ImageFormat.Jpeg, saved.RawFormat);
                // The top row of the saved image is red and the bottom row is blue, which confirms
                // the bottom-up reading; the thresholds leave room for JPEG loss.
                Assert.True(saved.GetPixel(8, 0).R > 200 && saved.GetPixel(8, 15).B > 200);
            }

            byte* data = null;
            tagBITMAPINFOHEADER* loaded = (tagBITMAPINFOHEADER*)Module1.LoadImageFromFile(n.Str(file), &data);
            Assert.Equal(new[] { 16, 16, 24 }, Size(loaded));
            // The loaded data is bottom-up again: the first stored row is blue (byte 0 high, byte
            // 2 low), and row 15 at offset 15×48 is red.
            Assert.True(data[0] > 200 && data[2] < 60 && data[15 * 48 + 2] > 200 && data[15 * 48] < 60);
            Module1.free(loaded);
            Module1.free(data);
            data = null;
            // A missing file returns null and leaves data untouched.
            Assert.True(Module1.LoadImageFromFile(n.Str(Path.Combine(dir, "none.jpg")), &data) == null && data == null);
        }
    }

    [Fact]
    public void ResourceImagesAndTheBlankPlaceholder()
    {
        // A new Bitmap starts fully transparent; only pixel (0,1), in the bottom row, is lime.
        Bitmap picture = new Bitmap(3, 2);
        picture.SetPixel(0, 1, Color.Lime);
        IdeResourcesInterop.Images["VeeTestPicture"] = picture;
        using (Native n = new Native())
        {
            byte* data = null;
            tagBITMAPINFOHEADER* header = (tagBITMAPINFOHEADER*)Module1.LoadImageFromResource(n.Str("VeeTestPicture"), &data);
            Assert.Equal(new[] { 3, 2, 32 }, Size(header));
            // 3×2 pixels × 4 bytes gives 24. Rows are 12 bytes, and the first stored row is image
            // row 1, so bytes 0 to 3 are lime in BGRA order (0,255,0,255). Byte 12 starts image
            // row 0, which is still transparent, with its alpha at byte 15 zero.
            Assert.Equal(24u, header->biSizeImage);
            Assert.Equal(new byte[] { 0, 255, 0, 255, 0, 0 }, new[] { data[0], data[1], data[2], data[3], data[12], data[15] });
            Module1.free(header);
            Module1.free(data);

            // Unknown names get a 16×16 32-bit placeholder; the first and last of its 1024 bytes
            // are zero.
            header = (tagBITMAPINFOHEADER*)Module1.LoadImageFromResource(n.Str("NoSuchPicture"), &data);
            Assert.Equal(new[] { 16, 16, 32 }, Size(header));
            Assert.Equal(0, data[0] | data[16 * 16 * 4 - 1]);
            Module1.free(header);
            Module1.free(data);

            // The managed path returns a GDI bitmap handle that reads top-down, so the lime pixel
            // is back at (0,1).
            using (Bitmap back = Image.FromHbitmap((IntPtr)Module1.LoadManagedImageFromResource(n.Str("VeeTestPicture"))))
                Assert.Equal(Color.Lime.ToArgb(), back.GetPixel(0, 1).ToArgb());
        }
        // The resource table is static; removing the entry keeps it from reaching other tests.
        IdeResourcesInterop.Images.Remove("VeeTestPicture");
    }

    [Fact]
    public void FindsAndLoadsAnInstrumentsSampleByIdn()
    {
        string examples = Native.TempDir(), programs = Path.Combine(Native.TempDir(), "programs");
        Directory.CreateDirectory(Path.Combine(examples, "scope"));
        File.WriteAllText(Path.Combine(examples, "scope", "a.vee"), "program");
        // Two sample entries: one has a logical name and a program under scope, the other has no
        // name and a program file that doesn't exist.
        File.WriteAllText(Path.Combine(examples, "samples.xml"), "<S><InstrumentSample LogicalInstrumentName=\"Scope1\" Manufacturer=\"Agilent\" "
            + "Model=\"DSO5012A\" Program=\"scope/a.vee\"/><InstrumentSample Manufacturer=\"X\" Model=\"Y\" Program=\"gone.vee\"/></S>");
        using (Native n = new Native())
        {
            void* finder = Module1.CreateInstrSampleFinder(n.Str(examples), 0);
            // The IDN text is matched on its first two comma fields, manufacturer and model,
            // ignoring case.
            void* info = Module1.InstrSampleFinderXmlFileInfoForIdn(finder, n.Str("AGILENT,dso5012a,MY123,1.0"), null);
            Assert.Equal("Scope1", Native.Take(Module1.InstrSampleXmlInfoLogicalInstrumentName(info)));
            // Loading copies the program into the programs folder under its file name only, a.vee.
            Module1.LoadInstrumentSample(info, n.Str("veeio.vxe"), n.Str(examples), n.Str(programs));
            Assert.Equal("program", File.ReadAllText(Path.Combine(programs, "a.vee")));

            void* nameless = Module1.InstrSampleFinderXmlFileInfoForIdn(finder, n.Str("x,y"), null);
            // The entry without a logical name throws when its name is read, and loading it files
            // a report whose title names the missing program.
            Assert.Throws<ArgumentNullException>(() => Module1.InstrSampleXmlInfoLogicalInstrumentName(nameless));
            Module1.LoadInstrumentSample(nameless, n.Str(""), n.Str(examples), n.Str(programs));
            Assert.Contains("gone.vee", VeerunNativeMethods.Reports.Last().Title);
            // An unknown model, text with only one field, a null finder and a missing examples
            // folder all give null.
            Assert.True(Module1.InstrSampleFinderXmlFileInfoForIdn(finder, n.Str("Agilent,Other,1,1"), null) == null);
            Assert.True(Module1.InstrSampleFinderXmlFileInfoForIdn(finder, n.Str("Agilent"), null) == null);
            Assert.True(Module1.InstrSampleFinderXmlFileInfoForIdn(null, n.Str("x,y"), null) == null);
            Assert.True(Module1.CreateInstrSampleFinder(n.Str(Path.Combine(examples, "none")), 0) == null);
            Assert.Throws<ArgumentNullException>(() => Module1.InstrSampleXmlInfoLogicalInstrumentName(null));
            Assert.Throws<ArgumentNullException>(() => Module1.LoadInstrumentSample(null, null, null, null));
            // The finder and info values are GCHandle pointers that the caller must free.
            foreach (IntPtr handle in new[] { (IntPtr)finder, (IntPtr)info, (IntPtr)nameless })
                GCHandle.FromIntPtr(handle).Free();
        }
    }

    [Fact]
    public void ProcessStatsAreLoggedEveryNIterationsOrWhenForced()
    {
        StringWriter log = new StringWriter();
        ProcessStatsLogger.Log = log;
        try
        {
            // With N = 3 and interval logging off, iterations 4 and 8 are skipped, 6 is logged as
            // a multiple of 3, and 7 is logged because it is forced.
            Module1.set_ForceOutputEveryNIterations(3);
            Module1.set_ForceOutputOnInterval(0);
            Assert.Equal(3, Module1.get_ForceOutputEveryNIterations());
            Module1.LogProcessStats(4);
            Module1.LogProcessStats(6);
            Module1.LogProcessStatsEx(7, true);
            Module1.LogProcessStatsEx(8, false);
            string[] lines = log.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("iter 6: working set ", lines[0]);
            Assert.StartsWith("iter 7: ", lines[1]);
            Module1.set_ForceOutputOnInterval(250);
            Assert.Equal(250, Module1.get_ForceOutputOnInterval());
        }
        finally
        {
            // Both settings and the log writer are static, so they are restored even if an assert
            // fails.
            Module1.set_ForceOutputEveryNIterations(0);
            Module1.set_ForceOutputOnInterval(0);
            ProcessStatsLogger.Log = Console.Error;
        }
    }

    [Fact]
    public void ErrorReportCarriesDumpStackAndInfo()
    {
        ErrorReporter.ReportFolder = Native.TempDir();
        using (Native n = new Native())
        {
            // Each argument becomes one labelled line in the report file; a null argument leaves
            // the label with nothing after it.
            Module1.excptnSendErrorReport(n.Str("vee.dmp"), n.Str("stack.dmp"), n.Str("Access violation"));
            Assert.Equal(new[] { "Minidump: vee.dmp", "Call stack: stack.dmp", "Error info: Access violation" }, File.ReadAllLines(ErrorReporter.LastReportPath));
            Module1.excptnSendErrorReport(null, null, null);
            Assert.Equal(new[] { "Minidump: ", "Call stack: ", "Error info: " }, File.ReadAllLines(ErrorReporter.LastReportPath));
        }
        ErrorReporter.ReportFolder = Path.GetTempPath();
    }

    [Fact]
    public void DoEventsRunsQueuedWorkAndExitClosesTheForms()
    {
        Form form = new Form();
        form.Show();
        bool ran = false;
        // BeginInvoke only queues the delegate; it runs when DoEvents pumps the form's messages.
        form.BeginInvoke((Action)(() => ran = true));
        Module1.dotnetApplicationDoEvents();
        Assert.True(ran);
        // Exit closes and disposes the open form.
        Module1.dotnetApplicationExit();
        Assert.True(form.IsDisposed);
        // Mono's Application.Exit leaves a quit message that would end this thread's next modal loop: drain it.
        Module1.dotnetApplicationDoEvents();
    }
}
