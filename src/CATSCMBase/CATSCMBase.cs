using System;
using System.Diagnostics;
using System.IO;

namespace QuavaNex.VisualStudio.CATSCMBase
{
	/// <summary>
	/// The tools shared by the wizards: the host's services, the environment and the outside commands.
	/// </summary>
	public class CatToolServices
	{
		public static readonly CatToolServices Instance = new CatToolServices();

		/// <summary>
		/// Handed in by the host.
		/// </summary>
		public IServiceProvider ServiceProvider { get; set; }

		/// <summary>
		/// The value of that environment variable, null when it is unset.
		/// </summary>
		public string GetEnvValue(string name)
		{
			return Environment.GetEnvironmentVariable(name);
		}

		/// <summary>
		/// Runs the command line through the system shell in the current folder; waits for its end when modal.
		/// </summary>
		public void ExecuteDosCommand(CatDosCommand command)
		{
			bool windows = Path.DirectorySeparatorChar == '\\';
			var startInfo = new ProcessStartInfo(windows ? "cmd.exe" : "/bin/sh", (windows ? "/c " : "-c ") + "\"" + command.CommandLine + "\"")
			{
				UseShellExecute = false,
				WorkingDirectory = Environment.CurrentDirectory
			};
			using (var process = Process.Start(startInfo))
			{
				if (command.IsModal) process.WaitForExit();
			}
		}
	}

	public enum cmdEnvironment
	{
		Root
	}

	public class CatDosCommand
	{
		public string CommandLine { get; private set; }
		public bool IsModal { get; set; }
		public bool RegisterTrace { get; set; }
		public bool CanBeRestarted { get; set; }
		public bool SilentError { get; set; }
		public cmdEnvironment _ExecEnvironment { get; set; }

		/// <summary>
		/// The tool and the title name the command in the host's traces, which are not kept here.
		/// </summary>
		public CatDosCommand(string tool, string commandLine, string title)
		{
			CommandLine = commandLine;
		}
	}

	public enum CATCommands
	{
		RefreshPackage
	}

	public class CatAfterEventArgs : EventArgs
	{
		/// <summary>
		/// The written paths, joined by ";".
		/// </summary>
		public string FilePaths { get; private set; }
		public string Text { get; private set; }
		public CATCommands Command { get; private set; }
		public int Status { get; private set; }

		public CatAfterEventArgs(string filePaths, string text, CATCommands command, int status)
		{
			FilePaths = filePaths;
			Text = text;
			Command = command;
			Status = status;
		}
	}

	/// <summary>
	/// Tells the host what a command did; the host subscribes to AfterEvent.
	/// </summary>
	public class CatEventManager
	{
		static readonly CatEventManager TheInstance = new CatEventManager();

		public event EventHandler<CatAfterEventArgs> AfterEvent;

		public static CatEventManager Instance()
		{
			return TheInstance;
		}

		public void SendAfterEvent(CatAfterEventArgs args)
		{
			var handler = AfterEvent;
			if (handler != null) handler(this, args);
		}
	}
}

namespace QuavaNex.VisualStudio.CATSCMBase.Properties
{
	public sealed class Settings : System.Configuration.ApplicationSettingsBase
	{
		public static Settings Default { get; } = (Settings)Synchronized(new Settings());

		[System.Configuration.UserScopedSetting]
		[System.Configuration.DefaultSettingValue("My Company")]
		public string companyName
		{
			get { return (string)this["companyName"]; }
		}
	}
}
