using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QuavaNex.VisualStudio.CATWSDialog
{
	/// <summary>
	/// A wizard dialog: one tab page for each pane, with OK and Cancel buttons.
	/// </summary>
	public class CatWizardForm : Form
	{
		readonly TabControl _tabs = new TabControl { Dock = DockStyle.Fill };

		public CatWizardForm()
		{
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
			buttons.Controls.AddRange(new Control[] { cancel, ok });
			Controls.Add(_tabs);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new System.Drawing.Size(420, 300);
		}

		public void AddTab(UserControl pane)
		{
			var page = new TabPage(pane.Text);
			pane.Dock = DockStyle.Fill;
			page.Controls.Add(pane);
			_tabs.TabPages.Add(page);
		}

		/// <summary>
		/// Shows the first page.
		/// </summary>
		public void StartDialog()
		{
			if (_tabs.TabCount > 0) _tabs.SelectedIndex = 0;
		}
	}

	/// <summary>
	/// A pane of labelled fields, one under the other.
	/// </summary>
	public class CatWizardPane : UserControl
	{
		readonly TableLayoutPanel _fields = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };

		protected CatWizardPane(string title)
		{
			Text = title;
			Controls.Add(_fields);
		}

		protected T AddField<T>(string label, T field) where T : Control
		{
			_fields.Controls.Add(new Label { Text = label, AutoSize = true });
			_fields.Controls.Add(field);
			return field;
		}

		/// <summary>
		/// A list of the enum's names, the first one chosen; its index is the enum's value.
		/// </summary>
		protected ComboBox AddChoice<TEnum>(string label)
		{
			var choice = AddField(label, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 });
			choice.Items.AddRange(Enum.GetNames(typeof(TEnum)));
			choice.SelectedIndex = 0;
			return choice;
		}
	}

	public enum DataScope
	{
		LocalData,
		InternalData,
		SpecificsData
	}

	public class CatNewDataPane : CatWizardPane
	{
		readonly RadioButton _local;
		readonly RadioButton _internal;
		readonly CheckedListBox _osList;

		public CatNewDataPane() : base("New Data")
		{
			_local = AddField("Scope", new RadioButton { Text = "Local", Checked = true });
			_internal = AddField("", new RadioButton { Text = "Internal" });
			AddField("", new RadioButton { Text = "Specifics" });
			_osList = AddField("OS", new CheckedListBox { CheckOnClick = true });
			_osList.Items.AddRange(new object[] { "win", "linux" });
		}

		public DataScope ScopeForData
		{
			get { return _local.Checked ? DataScope.LocalData : _internal.Checked ? DataScope.InternalData : DataScope.SpecificsData; }
		}

		/// <summary>
		/// The checked OS names.
		/// </summary>
		public List<string> OsListforData
		{
			get { return _osList.CheckedItems.Cast<string>().ToList(); }
		}
	}

	public enum ModuleType
	{
		SharedLibrary,
		LoadModule,
		Archive,
		None,
		Web,
		WebInExt,
		RuntimeData
	}

	public class CatNewModPane : CatWizardPane
	{
		public readonly TextBox _FWNameTb;
		readonly ComboBox _type;

		public CatNewModPane() : base("New Module")
		{
			_FWNameTb = AddField("Module name", new TextBox { Width = 200 });
			_type = AddChoice<ModuleType>("Module type");
		}

		public string TitleName
		{
			get { return Text; }
		}

		public ModuleType TypeOfModule
		{
			get { return (ModuleType)_type.SelectedIndex; }
		}
	}

	public enum FwType
	{
		RuntimeData,
		RuntimeViewITF,
		RuntimeViewITFIDL
	}

	public enum FwFunction
	{
		Normal,
		Edu,
		Test
	}

	public class CatNewFwPane : CatWizardPane
	{
		public readonly TextBox _FWNameTb;
		readonly ComboBox _type;
		readonly ComboBox _function;

		public CatNewFwPane() : base("New Framework")
		{
			_FWNameTb = AddField("Framework name", new TextBox { Width = 200 });
			_type = AddChoice<FwType>("Framework type");
			_function = AddChoice<FwFunction>("Function");
			var web = AddField("", new CheckBox { Text = "With web content", AutoSize = true });
			// Kept in a field, because the wizard reads it after the pane is disposed.
			web.CheckedChanged += (sender, e) => withWebContent = web.Checked;
		}

		public FwType FwType
		{
			get { return (FwType)_type.SelectedIndex; }
		}

		public FwFunction FwFunction
		{
			get { return (FwFunction)_function.SelectedIndex; }
		}

		public bool withWebContent { get; private set; }
	}
}
