/*
 * View item that shows a form's static images one after another in a BannerControl, switching
 * every seven seconds. A derived class fills Images and calls SetBanner from its constructor.
 * CreateControlCore later creates the control, shows the image at imageIndex and starts the timer.
 * Each tick then advances the index and shows the next image.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using Brirera.Desktop.Controls;
using System;
using System.Windows.Forms;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Helpers;
using QuabeRa.Core.Interfaces;
using QuabeRa.Utils;

namespace Brirera.Desktop.DetailItems
{
	public abstract class BannerItem : ViewItem
	{
		private Timer bannerTimer;
		private BannerControl banner;

		private int imageIndex;

		private XPCollection<StaticImageObject> _images;

		public BannerItem(IModelViewItem info, Type classType) : base(classType, info.Id) { }

		public XPCollection<StaticImageObject> Images
		{
			get { return _images; }
			set { _images = value; }	
		}

		protected void SetBanner()
		{
			bannerTimer = new Timer();
			bannerTimer.Interval = 7000;
			// Setting Enabled to true already starts the timer here, before any control exists;
			// SetBannerImage covers the ticks that come before the control.
			bannerTimer.Enabled = true;
			bannerTimer.Tick += new EventHandler(bannerTimer_Tick);
		}

		void bannerTimer_Tick(object sender, EventArgs e)
		{
			SetBannerImage();
		}

		void SetBannerImage()
		{
			// imageIndex wraps to 0 after the last image; with 3 images it cycles 0, 1, 2, 0.
			if (imageIndex == Images.Count - 1)	
				imageIndex = 0;
			else 
				imageIndex++;
			// Ticks before the control is created only advance imageIndex.
			if(banner != null)
				banner.SetBanner(Images[imageIndex]);
		}

		protected override object CreateControlCore()
		{
			banner = new BannerControl();
			// A form without images has no timer either: the banner stays empty.
			if (Images != null)
			{
				banner.SetBanner(Images[imageIndex]);
				// This relies on SetBanner having run whenever Images is set. DetailBannerItem
				// always does both together.
				bannerTimer.Start();
			}
			return banner;
		}

		protected override void Dispose(bool disposing)
		{
			// The timer exists only if SetBanner ran, so items without images have nothing to
			// dispose.
			if (disposing && bannerTimer != null)
				bannerTimer.Dispose();
			base.Dispose(disposing);
		}
	}
}
