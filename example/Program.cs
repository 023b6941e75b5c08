using System;
using System.ComponentModel.Design;
using System.IO;
using QuavaNex.VisualStudio.CATSCMBase;

namespace QuavaNex.VisualStudio.CATNewBase.Example
{
	/// <summary>
	/// The host's part: hands in the services, shows the after-events and starts one wizard in FOLDER.
	/// </summary>
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			var kinds = new[] { "fw", "mod", "data" };
			if (args.Length != 2 || Array.IndexOf(kinds, args[0]) < 0)
			{
				Console.Error.WriteLine("usage: Example fw|mod|data FOLDER");
				return 2;
			}
			var folder = Path.GetFullPath(args[1]);
			// There is no IDE here, so no service is offered and no file opens in an editor.
			CatToolServices.Instance.ServiceProvider = new ServiceContainer();
			// The workspace, where the build tools run.
			Environment.CurrentDirectory = folder;
			CatEventManager.Instance().AfterEvent += (sender, e) => Console.WriteLine("{0}: {1}", e.Command, e.FilePaths);

			NewCreateAdaptor wizard;
			if (args[0] == "fw") wizard = new NewFwCreate(folder);
			else if (args[0] == "mod") wizard = new NewModCreate(folder);
			else wizard = new NewDataCreate(folder);
			wizard.Execute();
			return 0;
		}
	}
}
