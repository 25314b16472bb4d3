using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DevEnv
{
	/// <summary>
	/// devenv: the Visual Studio stand-in. Visual Studio itself cannot run here; this program does only its part
	/// for the Design Patterns package (see MainForm).
	/// Usage: devenv EXTENSION_FOLDER PROJECT_FILE (.csproj C#, .vbproj VB, .vcxproj C++)
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static int Main(string[] args)
		{
			if (args.Length != 2 || !File.Exists(Path.Combine(args[0], "DesignPatterns.dll")) || !File.Exists(args[1]))
			{
				Console.Error.WriteLine("usage: devenv EXTENSION_FOLDER PROJECT_FILE\n  EXTENSION_FOLDER holds DesignPatterns.dll; PROJECT_FILE is a .csproj, .vbproj or .vcxproj");
				return 2;
			}
			// the version check reads the update server's stand-in beside this program, never an outside host
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\DesignPatterns\VS2019"))
			{
				if (key.GetValue("UpdateUrl") == null)
					key.SetValue("UpdateUrl", new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update-server", "latest.xml")).AbsoluteUri);
			}
			Application.EnableVisualStyles();
			Application.Run(new MainForm(args[0], args[1]));
			return 0;
		}
	}
}
