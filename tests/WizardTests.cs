using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using QuavaNex.VisualStudio.CATNewBase;
using QuavaNex.VisualStudio.CATSCMBase;
using QuavaNex.VisualStudio.CATWSDialog;
using QuavaNex.VisualStudio.CATWSInterop;
using Xunit;

namespace QuavaNex.VisualStudio.CATNewBase.Tests
{
	public class WizardTests
	{
		public WizardTests()
		{
			// The host's part, as the example does it.
			CatToolServices.Instance.ServiceProvider = new ServiceContainer();
		}

		internal static string NewFolder()
		{
			var folder = Path.Combine(Path.GetTempPath(), "CATNewBase.Tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		static IEnumerable<Control> All(Control parent)
		{
			return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
		}

		static T Find<T>(Control parent, string text) where T : Control
		{
			return All(parent).OfType<T>().First(c => c.Text == text);
		}

		/// <summary>
		/// Once the wizard shows, fills it and clicks the button.
		/// </summary>
		static void Answer(string button, Action<Form> fill)
		{
			EventHandler idle = null;
			idle = (sender, e) =>
			{
				var form = Application.OpenForms.OfType<CatWizardForm>().FirstOrDefault(f => f.Visible);
				if (form == null) return;
				Application.Idle -= idle;
				fill(form);
				Find<Button>(form, button).PerformClick();
			};
			Application.Idle += idle;
		}

		[Fact]
		public void NewDataMakesAFolderForEachCheckedOsAndNothingOnCancel()
		{
			var folder = NewFolder();
			Answer("OK", form =>
			{
				Find<RadioButton>(form, "Internal").Checked = true;
				var os = All(form).OfType<CheckedListBox>().Single();
				os.SetItemChecked(0, true);
				os.SetItemChecked(1, true);
			});
			new NewDataCreate(folder).Execute();
			Assert.Equal(new[] { "CNext.internal_linux", "CNext.internal_win" }, Directory.GetDirectories(folder).Select(Path.GetFileName).OrderBy(n => n));

			var untouched = NewFolder();
			Answer("Cancel", form => Find<RadioButton>(form, "Internal").Checked = true);
			new NewDataCreate(untouched).Execute();
			Assert.Empty(Directory.GetFileSystemEntries(untouched));
		}

		[Fact]
		public void NewModuleWritesItsImakefileAndSendsItsPath()
		{
			var folder = NewFolder();
			string paths = null;
			EventHandler<CatAfterEventArgs> after = (sender, e) => paths = e.FilePaths;
			CatEventManager.Instance().AfterEvent += after;
			try
			{
				Answer("OK", form => All(form).OfType<TextBox>().Single().Text = "Foo.m");
				new NewModCreate(folder).Execute();
			}
			finally
			{
				CatEventManager.Instance().AfterEvent -= after;
			}
			var imakefile = File.ReadAllText(Path.Combine(folder, "Foo.m", "Imakefile.mk"));
			Assert.Contains("Module Foo", imakefile);
			Assert.Contains("SHARED LIBRARY", imakefile);
			Assert.Equal(Path.Combine(folder, "Foo.m\\Imakefile.mk") + ";", paths);
		}

		static void CreateFramework(string folder, bool test)
		{
			Answer("OK", form =>
			{
				All(form).OfType<TextBox>().Single().Text = "Foo";
				if (!test) return;
				All(form).OfType<ComboBox>().Single(c => c.Items.Contains("Test")).SelectedItem = "Test";
				Find<CheckBox>(form, "With web content").Checked = true;
			});
			Environment.CurrentDirectory = folder;
			new NewFwCreate(folder).Execute();
		}

		[Fact]
		public void NewFrameworkWritesAnXmlIdentityCardAboveTheBuildLevelAndAHeaderOtherwise()
		{
			var assembly = typeof(InfFileEngine).Assembly.Location;
			var stubs = Path.Combine(assembly.Substring(0, assembly.LastIndexOf("code", StringComparison.Ordinal)), "stubs");
			var path = Environment.GetEnvironmentVariable("PATH");
			var current = Environment.CurrentDirectory;
			try
			{
				Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + path);
				Environment.SetEnvironmentVariable("mkmkbuild", "621200000");
				var folder = NewFolder();
				CreateFramework(folder, true);
				// mkICBatch is not modal: wait for its change.
				var card = Path.Combine(folder, "Foo.tst", "IdentityCard", "IdentityCard.xml");
				for (int i = 0; i < 100 && !(File.Exists(card) && File.ReadAllText(card).Contains("VENWebBuildTools")); i++) Thread.Sleep(100);
				Assert.Contains("<ToolPrerequisite name=\"VENWebBuildTools\"/>", File.ReadAllText(card));

				Environment.SetEnvironmentVariable("mkmkbuild", null);
				folder = NewFolder();
				CreateFramework(folder, false);
				Assert.Contains("framework Foo", File.ReadAllText(Path.Combine(folder, "Foo", "IdentityCard", "IdentityCard.h")));
				Assert.False(File.Exists(Path.Combine(folder, "Foo", "IdentityCard", "IdentityCard.xml")));
			}
			finally
			{
				Environment.SetEnvironmentVariable("PATH", path);
				Environment.SetEnvironmentVariable("mkmkbuild", null);
				Environment.CurrentDirectory = current;
			}
		}

		[Fact]
		public void HookClicksTheNamedButtonOfAFormShowingOneOfTheTexts()
		{
			using (var form = new Form())
			using (var giveUp = new Timer { Interval = 10000 })
			{
				form.Controls.Add(new Label { Text = "Foo.h was modified outside the environment.", AutoSize = true });
				form.Controls.Add(new Button { Text = "No", DialogResult = DialogResult.No, Top = 40 });
				form.Controls.Add(new Button { Text = "Yes", DialogResult = DialogResult.Yes, Top = 80 });
				giveUp.Tick += (sender, e) => form.Close();
				giveUp.Start();
				WindowsInterop.Hook(null, new List<string> { "modified outside the environment" }, new List<string> { "Reload", "Yes" }, 3000);
				Assert.Equal(DialogResult.Yes, form.ShowDialog());
			}
		}

		[Fact]
		public void ContextItemNameIsCutOnlyWhenItHoldsToolsData()
		{
			Assert.Equal("x.txt", new CatContextParams("", "Prj", "", "dir", "a/ToolsData/x.txt", "inst").ItemName);
			Assert.Equal("a/Tools/x.txt", new CatContextParams("", "Prj", "", "dir", "a/Tools/x.txt", "inst").ItemName);
			Assert.Throws<ArgumentNullException>(() => new CatContextParams(null));
		}
	}
}
