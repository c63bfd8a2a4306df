/*
 * Shows views in multiple windows and replaces flyout-type messages with centered message-box
 * flyouts. Each flyout's background is colored by information type, its buttons come from the
 * delegates present, and the chosen button's delegate runs after it closes. Other message types
 * are handled by the base strategy.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking2010.Views.WindowsUI;
using System.Collections.Generic;


namespace Brirera.Desktop.Views
{
	public class BrireraShowInMultipleWindowStrategy : ShowInMultipleWindowsStrategy
	{
		public BrireraShowInMultipleWindowStrategy(XafApplication application) : base(application) { }

		/// <summary>
		/// Only Flyout messages are intercepted here.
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
		/// Success, Warning and Error have their own colors; all other types share the default
		/// color.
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
		/// Results other than OK or Cancel, or a matching delegate that is null, lead to no
		/// callback.
		/// </summary>
		private void ProcessUserChoice(DialogResult userChoice, MessageOptions options)
		{
			if (userChoice == DialogResult.OK && options.OkDelegate != null)
				options.OkDelegate();
			if (userChoice == DialogResult.Cancel && options.CancelDelegate != null)
				options.CancelDelegate();
		}

		/// <summary>
		/// OK is always present; Cancel is added only when a cancel delegate is set.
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
