// Stand-in for System.EnterpriseServices: Mono's Publish.GacInstall throws
// NotImplementedException, so this one hands the install on to Mono's gacutil.
using System.Diagnostics;

namespace System.EnterpriseServices.Internal
{
    public class Publish
    {
        /// <summary>
        /// Unlike the .NET Framework's GacInstall, this one needs a gacutil executable that can be
        /// found on the PATH.
        /// </summary>
        public void GacInstall(string AssemblyPath)
        {
            ProcessStartInfo start = new ProcessStartInfo("gacutil", "-i \"" + AssemblyPath + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process gacutil = Process.Start(start))
            {
                string output = gacutil.StandardOutput.ReadToEnd() + gacutil.StandardError.ReadToEnd();
                gacutil.WaitForExit();
                if (gacutil.ExitCode != 0)
                {
                    throw new InvalidOperationException(output.Trim());
                }
            }
        }
    }
}
