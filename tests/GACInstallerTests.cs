/*
 * Runs GACInstaller.exe from the test output folder under mono as a separate process, then checks
 * its exit code and its combined stdout and stderr. One test emits a new strong-named assembly,
 * installs it, and confirms with gacutil -l; it uninstalls the assembly and deletes its folder in
 * finally. The other test checks the error text and exit code for a missing path, no argument, and
 * a file that is not an assembly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Security.Cryptography;
using Xunit;

public class GACInstallerTests
{
    static readonly string Installer = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GACInstaller.exe");

    /// <summary>
    /// Stdout is read to its end before stderr, and the two texts are joined into output before the
    /// exit code is taken.
    /// </summary>
    static int Run(string file, string arguments, out string output)
    {
        ProcessStartInfo start = new ProcessStartInfo(file, arguments);
        start.UseShellExecute = false;
        start.RedirectStandardOutput = true;
        start.RedirectStandardError = true;
        using (Process process = Process.Start(start))
        {
            output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
            process.WaitForExit();
            return process.ExitCode;
        }
    }

    [Fact]
    public void InstallsAStrongNamedAssemblyIntoTheGac()
    {
        // An 8-hex-digit random suffix gives each run a fresh assembly name, so an earlier install
        // cannot satisfy the gacutil check.
        string name = "GacInstallerProbe" + Guid.NewGuid().ToString("N").Substring(0, 8);
        string dir = Path.Combine(Path.GetTempPath(), name);
        Directory.CreateDirectory(dir);
        AssemblyName assemblyName = new AssemblyName(name) { Version = new Version(1, 0, 0, 0) };
        using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
        {
            // A 1024-bit RSA key exported as a CSP blob gives the assembly a strong name, which a
            // GAC install requires.
            assemblyName.KeyPair = new StrongNameKeyPair(rsa.ExportCspBlob(true));
        }
        AssemblyBuilder builder = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Save, dir);
        builder.DefineDynamicModule(name + ".dll", name + ".dll");
        builder.Save(name + ".dll");
        string output;
        try
        {
            // Both paths are quoted so that folders with spaces reach the installer as single
            // arguments.
            Assert.Equal(0, Run("mono", "\"" + Installer + "\" \"" + Path.Combine(dir, name + ".dll") + "\"", out output));
            Run("gacutil", "-l " + name, out output);
            Assert.Contains(name + ", Version=1.0.0.0", output);
        }
        finally
        {
            Run("gacutil", "-u " + name, out output);
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void MissingOrBadAssemblyGivesErrorAndMinusOne()
    {
        string output;
        // The installer exits with -1, which a process exit code reports as 255, the low byte.
        Assert.Equal(255, Run("mono", "\"" + Installer + "\" /no/such/MWArray.dll", out output));
        Assert.Contains("*** Error: MWArray assembly not found.", output);
        Assert.Equal(255, Run("mono", "\"" + Installer + "\"", out output));
        Assert.Contains("*** Error: no MWArray assembly path given.", output);

        // GetTempFileName creates an empty file, so the path exists but does not hold an assembly.
        string notAnAssembly = Path.GetTempFileName();
        try
        {
            Assert.Equal(255, Run("mono", "\"" + Installer + "\" \"" + notAnAssembly + "\"", out output));
            Assert.Contains("*** Error: MWArray assembly failed to install in GAC:", output);
        }
        finally
        {
            File.Delete(notAnAssembly);
        }
    }
}
