using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QuavaNex.VisualStudio.CATWSInterop
{
	public static class WindowsInterop
	{
		/// <summary>
		/// Until timeoutMs has passed, looks through this program's open forms (with that caption; null:
		/// any) for one that shows one of the texts, and clicks its button whose text is one of the buttons.
		/// </summary>
		public static void Hook(string caption, List<string> texts, List<string> buttons, int timeoutMs)
		{
			var end = DateTime.Now.AddMilliseconds(timeoutMs);
			var timer = new Timer { Interval = 100 };
			timer.Tick += (sender, e) =>
			{
				foreach (var form in Application.OpenForms.Cast<Form>().ToList())
				{
					if (caption != null && form.Text != caption) continue;
					var controls = AllControls(form).ToList();
					if (!texts.Any(text => form.Text.Contains(text) || controls.Any(c => c.Text.Contains(text)))) continue;
					var button = controls.OfType<Button>().FirstOrDefault(b => buttons.Contains(b.Text));
					if (button == null) continue;
					timer.Dispose();
					button.PerformClick();
					return;
				}
				if (DateTime.Now > end) timer.Dispose();
			};
			timer.Start();
		}

		static IEnumerable<Control> AllControls(Control parent)
		{
			return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));
		}
	}
}
