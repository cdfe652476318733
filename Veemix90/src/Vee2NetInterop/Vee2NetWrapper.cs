using System;
using System.IO;

namespace Agilent.Vee.Vee2NetInterop
{
	/// <summary>
	/// Holds VEE's one Vee2Net object and the application base directory that
	/// assemblies are queried and copied from.
	/// </summary>
	internal class Vee2NetWrapper
	{
		internal static Vee2NetWrapper g_vee2NetWrapper = new Vee2NetWrapper();

		private Vee2Net vee2Net;
		private string appBaseDir;

		/// <summary>
		/// The object is created on first use. After ReleaseVee2NetObject, the next call creates a
		/// new one.
		/// </summary>
		internal Vee2Net GetVee2NetObject()
		{
			if (vee2Net == null)
				vee2Net = new Vee2Net();
			return vee2Net;
		}

		internal void ReleaseVee2NetObject()
		{
			vee2Net = null;
		}

		internal void SetAppBaseDir(string dir)
		{
			appBaseDir = dir;
		}

		internal string GetAppBaseDir()
		{
			// Only null falls back to the current domain's base directory. An empty string set
			// through SetAppBaseDir is returned as is.
			return appBaseDir != null ? appBaseDir : AppDomain.CurrentDomain.BaseDirectory;
		}

		/// <summary>
		/// Lets a new AppDomain, whose base is the application base directory, find vee2net where VEE keeps it.
		/// </summary>
		internal static void IntializeVeeResolver(AppDomain appDomain)
		{
#pragma warning disable 618
			// AppendPrivatePath is obsolete, which is why warning 618 is disabled around this
			// call.
			appDomain.AppendPrivatePath(Path.GetDirectoryName(typeof(Vee2Net).Assembly.Location));
#pragma warning restore 618
		}
	}
}
