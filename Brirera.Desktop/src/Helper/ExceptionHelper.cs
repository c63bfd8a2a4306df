/*
 * Shows an error in a DevExpress message box. If the user answers Yes, it lets them pick a text
 * file and writes the exception there through ErrorHelper.SaveError. The three ShowError overloads
 * differ only in the text and title they show, and each one saves the whole exception rather than
 * the message on screen.
 */
using DevExpress.XtraEditors;
using System;
using System.IO;
using System.Windows.Forms;
using QuabeRa.Utils.Attributes;

namespace Brirera.Desktop.Helper
{
	[Singleton]
	public class ExceptionHelper : QuabeRa.Utils.Interfaces.IExceptionHandler
	{
		private static ExceptionHelper instance;

		public static ExceptionHelper Instance
		{
			get
			{
				// Created on the first read of Instance and reused after that.
				if (instance == null) instance = new ExceptionHelper();
				return instance;
			}
		}

		public void ShowError(Exception ex)
		{
			if (XtraMessageBox.Show(ex.Message + Environment.NewLine + "Would you like to save whole error to text file?", "Error", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				SaveException(ex);
			}
		}

		public void ShowError(Exception ex, string title)
		{
			if (XtraMessageBox.Show(ex.Message + Environment.NewLine + "Would you like to save whole error to text file?", title, MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				SaveException(ex);
			}
		}

		public void ShowError(Exception ex, string message, string title)
		{
			if (XtraMessageBox.Show(message + Environment.NewLine + "Would you like to save whole error to text file?", title, MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				SaveException(ex);
			}
		}

		/// <summary>
		/// Any exception while choosing or writing the file is swallowed, so a failed save shows
		/// the user nothing.
		/// </summary>
		private void SaveException(Exception ex)
		{
			try
			{
				using (SaveFileDialog saveFileDialog = new SaveFileDialog())
				{
					saveFileDialog.Filter = "Text File|*.txt";
					if (saveFileDialog.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(saveFileDialog.FileName))
					{
						QuabeRa.Core.Helpers.ErrorHelper.SaveError(ex, saveFileDialog.FileName);
					}
				}
			}
			catch (Exception)
			{

			}
		}
	}
}
