/*
 * Shows views in MDI mode and renders flyout messages as centered message-box flyouts. The
 * flyout's background color depends on the message's information type, and its buttons depend on
 * which delegates are set. Once the flyout closes, the OK or Cancel delegate matching the user's
 * choice is invoked. Every other message type goes to the base implementation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking2010.Views.WindowsUI;
using DevExpress.ExpressApp.Win.Templates;

namespace Brirera.Desktop.Views
{
	public class BrireraMdiViewStrategy : MdiShowViewStrategy
	{
		public BrireraMdiViewStrategy(XafApplication application) : base(application) { }
		public BrireraMdiViewStrategy(XafApplication application, MdiMode mdiMode) : base(application, mdiMode) { }

		/// <summary>
		/// Only messages whose Win.Type is Flyout are intercepted.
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
			// The caption is shown only when it is neither null nor empty.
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
		/// Success, Warning and Error each map to a fixed color; every other information type uses
		/// the default color.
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
		/// Results other than OK or Cancel, and choices whose delegate is null, invoke nothing.
		/// </summary>
		private void ProcessUserChoice(DialogResult userChoice, MessageOptions options)
		{
			if (userChoice == DialogResult.OK && options.OkDelegate != null)
				options.OkDelegate();
			if (userChoice == DialogResult.Cancel && options.CancelDelegate != null)
				options.CancelDelegate();
		}

		/// <summary>
		/// OK is always offered; Cancel appears only when a cancel delegate exists. Without one,
		/// the result is a single-element array holding OK.
		/// </summary>
		private DialogResult[] GetDialogResults(MessageOptions options)
		{
			List<DialogResult> dialogResults = new List<DialogResult>
			{
				DialogResult.OK
			};
			if (options.CancelDelegate != null)
			{
				dialogResults.Add(DialogResult.Cancel);
			}
			return dialogResults.ToArray();
		}
	}
}
