/*
 * Shows views in a single window, except detail views, which open in a new window. Flyout messages
 * are displayed as centered message-box flyouts, colored by information type. After the flyout
 * closes, the delegate matching the user's choice is invoked. All other messages go to the base
 * strategy.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking2010.Views.WindowsUI;
using System.Windows.Forms;
using DevExpress.ExpressApp.Win.Templates;
namespace Brirera.Desktop.Views
{
	public class BrireraSdiViewStrategy : ShowInSingleWindowStrategy
	{
		public BrireraSdiViewStrategy(XafApplication application) : base(application)
		{
		}

		/// <summary>
		/// Any DetailView is routed to a new window; list and other views stay in the single main
		/// window through the base implementation.
		/// </summary>
		protected override void ShowViewCore(ShowViewParameters parameters, ShowViewSource showViewSource)
		{
			if (parameters.CreatedView is DetailView)
			{
				ShowViewInNewWindow(parameters, showViewSource);
			}
			else
			{
				base.ShowViewCore(parameters, showViewSource);
			}
		}

		/// <summary>
		/// Only messages whose Win.Type is Flyout take the custom path.
		/// </summary>
		protected override void ShowMessageCore(MessageOptions options)
		{
			if (options.Win.Type == WinMessageType.Flyout)
			{
				ShowFlyoutPanel(options);
			}
			else
			{
				base.ShowMessageCore(options);
			}
		}

		private void ShowFlyoutPanel(MessageOptions options)
		{
			DialogResult[] dialogResults = GetDialogResults(options);
			FlyoutAction flyoutAction = new FlyoutAction(dialogResults)
			{
				Caption = options.Win.Caption,
				Description = options.Message
			};
			FlyoutProperties flyoutProperties = new FlyoutProperties()
			{
				Alignment = ContentAlignment.MiddleCenter,
				ShowCaption = !string.IsNullOrEmpty(options.Win.Caption),
				Style = FlyoutStyle.MessageBox,
			};
			flyoutProperties.Appearance.BackColor = GetBackColor(options.Type);
			DialogResult userChoice = ShowFlyoutDialog(flyoutAction, flyoutProperties);
			ProcessUserChoice(userChoice, options);
		}

		/// <summary>
		/// Success, Warning and Error map to fixed colors; any other information type falls to the
		/// default.
		/// </summary>
		private Color GetBackColor(InformationType informationType)
		{
			switch (informationType)
			{
				case InformationType.Success:
					return ColorTranslator.FromHtml("#74C295");
				case InformationType.Warning:
					return ColorTranslator.FromHtml("#DBD25E");
				case InformationType.Error:
					return ColorTranslator.FromHtml("#D483B2");
				default:
					return ColorTranslator.FromHtml("#A1C5D1");
			}
		}

		/// <summary>
		/// Only OK and Cancel trigger a callback, and only when the matching delegate is set.
		/// </summary>
		private void ProcessUserChoice(DialogResult userChoice, MessageOptions options)
		{
			if (userChoice == DialogResult.OK && options.OkDelegate != null)
				options.OkDelegate();
			if (userChoice == DialogResult.Cancel && options.CancelDelegate != null)
				options.CancelDelegate();
		}

		/// <summary>
		/// The button set always includes OK; Cancel is added only when a cancel delegate exists,
		/// giving either [OK] or [OK, Cancel].
		/// </summary>
		private DialogResult[] GetDialogResults(MessageOptions options)
		{
			List<DialogResult> dialogResults = new List<DialogResult>();
			dialogResults.Add(DialogResult.OK);
			if (options.CancelDelegate != null)
			{
				dialogResults.Add(DialogResult.Cancel);
			}
			return dialogResults.ToArray();
		}
	}
}
