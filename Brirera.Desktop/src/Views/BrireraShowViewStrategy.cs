/*
 * Shows windows in multiple-window mode, tracking each window once. A window is registered, sorted
 * into explorers or inspectors, and given close handlers the first time it is shown. Showing an
 * already tracked window only activates its form.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win;
using DevExpress.XtraBars.Docking2010.Views.WindowsUI;
using DevExpress.Utils;

namespace Brirera.Desktop.Views
{
	public class BrireraShowViewStrategy : ShowInMultipleWindowsStrategy
	{
		public BrireraShowViewStrategy(XafApplication app) : base(app)
		{
		}
		/// <summary>
		/// The windows.Contains check keeps handlers from being attached twice when the same window
		/// is shown again.
		/// </summary>
		protected override void ShowWindow(WinWindow window)
		{
			if (!windows.Contains(window))
			{
				window.Closed += new EventHandler(window_Closed);
				window.Closing += window_Closing;
				windows.Add(window);
				if (IsExplorer(window))
				{
					Explorers.Add(window);
				}
				else
				{
					Inspectors.Add(window);
				}
				window.Show();
			}
			else
			{
				ActivateForm(window.Form);
			}
		}

		void window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Forwards closing only when no earlier handler has already cancelled it.
			if (!e.Cancel)
				this.OnWindowClosing((WinWindow)sender, e);
		}

		private void window_Closed(object sender, EventArgs e)
		{
			WinWindow window = (WinWindow)sender;
			// The Closed handler removes itself before the base close logic runs.
			window.Closed -= new EventHandler(window_Closed);
			OnWindowClosed(window);
		}
	}
}
