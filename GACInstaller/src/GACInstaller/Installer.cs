/*
 * Installs the assembly whose path is the first command-line argument into the global assembly
 * cache, and reports the outcome as the process exit code: 0 on success, otherwise -1.
 */
using System;
using System.IO;

namespace GACInstaller
{
	class Installer
	{
		[STAThread]

		static void Main(string[] args)
		{
			// Stays -1 unless GacInstall returns without throwing.
			int ErrorLevel = -1;

			if (args.Length > 0 && args[0] != null)
			{
				try
				{
				
					//Check MWArray.dll path
					if (System.IO.File.Exists(args[0]))
					{			
						System.EnterpriseServices.Internal.Publish p =  new System.EnterpriseServices.Internal.Publish();
						p.GacInstall(args[0]);
						ErrorLevel = 0;
					}
					else
					{
						System.Console.WriteLine("*** Error: MWArray assembly not found.\n");	
					}
				}
				catch(Exception ex)
				{
					System.Console.WriteLine("*** Error: MWArray assembly failed to install in GAC:\n{0}\n", ex);
				}
				finally
				{
					// Runs after success, a missing file or a caught exception, so each of these
					// ends the process with ErrorLevel.
					System.Environment.Exit(ErrorLevel);
				}
			}
			else
			{
				System.Console.WriteLine("*** Error: no MWArray assembly path given.\n");
				System.Environment.Exit(ErrorLevel);
			}
		}
	}
}
