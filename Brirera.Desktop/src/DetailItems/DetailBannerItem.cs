/*
 * XAF creates this banner item for IModelBannerItem nodes. Its constructor takes the first form
 * whose space-free name equals the view's class name. If that form has static images, it hands
 * them to the banner and creates the timer.
 */
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using Brirera.Desktop.Controls;
using System;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Interfaces;
using QuabeRa.Utils;

namespace Brirera.Desktop.DetailItems
{
	[ViewItem(typeof(IModelBannerItem))]
	public class DetailBannerItem : BannerItem
	{
		public DetailBannerItem(IModelBannerItem info, Type classType) : base(info, classType)
		{
			var software = TypeRepository.GetItem<ISoftware>().Software;
			foreach (FormObject item in software.Forms)
			{
				if (classType.Name == item.Name.Replace(" ", ""))
				{
					if (item.StaticImages.Count > 0)
					{
						Images = item.StaticImages;
						SetBanner();
					}
					break;
				}
			}
		}
	}
}
