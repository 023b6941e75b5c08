/*
 * Three NewCreateAdaptor subclasses each show a one-pane wizard, copy the choices out, dispose the
 * form and prepare Newpath and Dico before the base Execute runs. NewDataCreate only builds data
 * folders and turns the .inf step into a no-op. NewModCreate and NewFwCreate pick the .inf through
 * NAME from the module or framework kind, and they ask before going ahead when a matching folder
 * exists.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuavaNex.VisualStudio.CATSCMBase;
using QuavaNex.VisualStudio.CATWSDialog;
using QuavaNex.VisualStudio.CATWSInterop;

namespace QuavaNex.VisualStudio.CATNewBase
{
	public class NewDataCreate : NewCreateAdaptor
	{
		public NewDataCreate(string parentPath) : base(parentPath) {}

		protected override bool AskUserForCustomParameters()
		{
			var catCreateWizardForm = new CatWizardForm();
			var catCreateAdaptorPane = new CatNewDataPane();
			catCreateWizardForm.AddTab(catCreateAdaptorPane);
			catCreateWizardForm.Text = CATNewBase_nls.__3DS___NewData;
			catCreateWizardForm.StartDialog();

			if (catCreateWizardForm.ShowDialog() != DialogResult.OK)
			{
				catCreateWizardForm.Dispose();
				return false;
			}
			// Every scope starts from <parent>\CNext, and internal or specific data add
			// ".internal" or ".specifics". This Newpath is what Execute then stores as prjpath.
			Newpath = Path.Combine(Newpath, "CNext");

			switch (catCreateAdaptorPane.ScopeForData)
			{
				case DataScope.LocalData:
					// Local data returns early, so OS subfolders are never made.
					catCreateAdaptorPane.Dispose();
					catCreateWizardForm.Dispose();
					if (!Directory.Exists(Newpath)) Directory.CreateDirectory(Newpath);
					return true;
				case DataScope.InternalData:
					Newpath += ".internal";
					break;
				case DataScope.SpecificsData:
					Newpath += ".specifics";
					break;
			}

			var listOs = catCreateAdaptorPane.OsListforData;
			catCreateAdaptorPane.Dispose();
			catCreateWizardForm.Dispose();

			// One folder is made per selected OS with an "_" suffix, so OS "A" with internal scope
			// gives CNext.internal_A. An empty list makes the plain folder.
			if (listOs.Count > 0)
			{
				foreach (string os in listOs)
				{
					string dataPath = Newpath + "_" + os;
					if (!Directory.Exists(dataPath)) Directory.CreateDirectory(dataPath);
				}
			}
			else
			{
				if (!Directory.Exists(Newpath)) Directory.CreateDirectory(Newpath);
			}

			return true;
		}
		/// <summary>
		/// Returning true without an engine means no NAME key is needed and no template runs.
		/// </summary>
		protected override bool ExecuteInfFile() {return true;}
	}

	public class NewModCreate : NewCreateAdaptor
	{
		public NewModCreate(string parentPath) :base(parentPath){}
    
		protected override bool AskUserForCustomParameters()
		{
			var catCreateWizardForm = new CatWizardForm();
			var catCreateAdaptorPane = new CatNewModPane();
			catCreateWizardForm.AddTab(catCreateAdaptorPane);
			catCreateWizardForm.Text = catCreateAdaptorPane.TitleName;
			catCreateWizardForm.StartDialog();
			   
			if (catCreateWizardForm.ShowDialog() != DialogResult.OK)
			{
				catCreateWizardForm.Dispose(); 
				return false;
			}

			var moduleType = catCreateAdaptorPane.TypeOfModule;
			string moduleName = catCreateAdaptorPane._FWNameTb.Text;
			catCreateAdaptorPane.Dispose();
			catCreateWizardForm.Dispose();
			
			// "Foo.m" becomes "Foo", so the templates and the ".m*" check below get the bare name.
			if (moduleName.EndsWith(".m")) moduleName = moduleName.Substring(0, moduleName.Length-2);

			// CATModule is the default NAME. The web, web-in-extension and runtime-data cases
			// overwrite it through the indexer, because Add would throw on the existing key.
			Dico.Add("NAME", "CATModule");
			Dico.Add("PROJECT_NAME", moduleName);
			       
			// The registry key is only tested for existence, and the company value comes from
			// settings. When the key cannot be opened, no "company" entry is added.
			var registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows NT\\CurrentVersion");
			if (registryKey != null)
			{
				string companyName = CATSCMBase.Properties.Settings.Default.companyName;
				Dico.Add("company", companyName);
				registryKey.Close();
			}

			switch (moduleType)
			{
				case ModuleType.SharedLibrary:
					Dico.Add("MODULE_TYPE", "SHARED LIBRARY");
					break;
				case ModuleType.LoadModule:
					Dico.Add("MODULE_TYPE", "LOAD MODULE");
					break;
				case ModuleType.Archive:
					Dico.Add("MODULE_TYPE", "ARCHIVE");
					break;
				case ModuleType.None:
					Dico.Add("MODULE_TYPE", "NONE");
					break;
				case ModuleType.Web:
					Dico.Add("MODULE_TYPE", "WEB");
					Dico["NAME"] = "CATModuleMweb";
					break;
				case ModuleType.WebInExt:
					Dico.Add("MODULE_TYPE", "WEB");
					Dico["NAME"] = "CATModuleMwebExt";
					break;
				case ModuleType.RuntimeData:
					Dico.Add("MODULE_TYPE", "RUNTIME DATA");
					Dico["NAME"] = "CATModuleRes";
					break;
			}

			// This matches any folder whose name starts with the module name plus ".m", such as
			// "Foo.m" or "Foo.mweb". Answering No cancels the creation.
			if (Directory.GetDirectories(Newpath, Dico["PROJECT_NAME"] + ".m*").Count() > 0)
			{
				if (MessageBox.Show("a similar module already exists. Do you want to create this module ?", "Create module",
									  MessageBoxButtons.YesNo) == DialogResult.No)
					return false;
			}

			return true;
		}
	}

	public class NewFwCreate : NewCreateAdaptor
	{
		public NewFwCreate(string parentPath) :base(parentPath){}	
			
		protected override bool AskUserForCustomParameters()
		{
			var catCreateWizardForm = new CatWizardForm();
			var catCreateAdaptorPane = new CatNewFwPane();
			catCreateWizardForm.AddTab(catCreateAdaptorPane);
			catCreateWizardForm.Text = catCreateAdaptorPane.Text;
			catCreateWizardForm.StartDialog();

			if (catCreateWizardForm.ShowDialog() != DialogResult.OK)
			{
				catCreateWizardForm.Dispose();
				return false;
			}

			Dico.Add("PROJECT_NAME", catCreateAdaptorPane._FWNameTb.Text);
					
			string companyName = CATSCMBase.Properties.Settings.Default.companyName;
			Dico.Add("company", companyName );

			FwType fwType = catCreateAdaptorPane.FwType;
			FwFunction fwFunction = catCreateAdaptorPane.FwFunction;
			catCreateAdaptorPane.Dispose();
			catCreateWizardForm.Dispose();
			
			bool isInternal = CatLicenseManager.IsInternal();
			string mkmkbuild = CatToolServices.Instance.GetEnvValue("mkmkbuild");

			bool isInstanciatedVenWeb = false;
			if (!string.IsNullOrEmpty(mkmkbuild))
			{
				if (isInternal) //internal case
				{
					// The build strings are compared ordinally, so an internal "621000001" passes
					// and "621000000" does not, while external builds must exceed "621100000" or
					// "502400000". A missing or empty value, or one starting with another digit,
					// leaves the flag false.
					if (mkmkbuild.StartsWith("6") && (string.Compare(mkmkbuild, "621000000", StringComparison.Ordinal) > 0)) isInstanciatedVenWeb = true;
					if (mkmkbuild.StartsWith("5") && (string.Compare(mkmkbuild, "502100000", StringComparison.Ordinal) > 0)) isInstanciatedVenWeb = true;
				}
				else //external case
				{
					if (mkmkbuild.StartsWith("6") && (string.Compare(mkmkbuild, "621100000", StringComparison.Ordinal) > 0)) isInstanciatedVenWeb = true;
					if (mkmkbuild.StartsWith("5") && (string.Compare(mkmkbuild, "502400000", StringComparison.Ordinal) > 0)) isInstanciatedVenWeb = true;
				}
			}

			// An unknown function throws here. A Normal framework whose type is not listed adds no
			// NAME, so the engine constructor later throws ArgumentException.
			switch (fwFunction)
			{
				case FwFunction.Normal:
					switch (fwType)
					{
						case FwType.RuntimeData:
							Dico.Add("NAME", "CATFramework");
							break;
						case FwType.RuntimeViewITF:
							Dico.Add("NAME", "CATFrameworkITF");
							break;
						case FwType.RuntimeViewITFIDL:
							Dico.Add("NAME", "CATFrameworkITFIDL");
							break;
					}
					break;
				case FwFunction.Edu:
					Dico.Add("NAME", "CATFrameworkEDU");
					// EXT is appended to the folder name, so "MyFw" becomes "MyFw.edu" in the
					// existence check below and in the web build step.
					Dico.Add("EXT", ".edu");
					break;
				case FwFunction.Test:
					Dico.Add("NAME", "CATFrameworkTst");
					Dico.Add("EXT", ".tst");
					break;
				default:
					throw new Exception("Framework type unknown");
			}

			if (isInstanciatedVenWeb)
			{
				// XMLIDCARD is set only for builds past the threshold, and WITHWEB additionally
				// needs the pane's web content choice.
				Dico.Add("XMLIDCARD", "true");
				bool withIc = catCreateAdaptorPane.withWebContent;
				if (withIc) Dico.Add("WITHWEB", "true");
			}

			// This builds the same name the web step uses, e.g. <Newpath>\MyFw.tst. Answering No
			// cancels, and Yes continues with the folder as it is.
			string result = Path.Combine(Newpath, Dico.ContainsKey("EXT") ? Dico["PROJECT_NAME"] + Dico["EXT"] : Dico["PROJECT_NAME"]);
			if (Directory.Exists(result))
			{
				if (MessageBox.Show("the framework already exists. Do you want to override it ?", "Create Framework",
									  MessageBoxButtons.YesNo) == DialogResult.No)
					return false;
			}
			return true;
		}
	}
}
