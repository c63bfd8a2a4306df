/*
 * Looks up a software form by view id, by caption or by type name, using the ISoftware item from
 * TypeRepository, and returns null when nothing matches. Each lookup walks software.Forms in order
 * and returns the first match.
 */
using System;
using System.Linq;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Interfaces;
using QuabeRa.Utils;

namespace Brirera.Desktop.Model
{
	public  class ModelHelper
	{
		public static FormObject GetFormView(string viewName)
		{
			// The form name is the part before the last underscore, so "Order_DetailView" gives
			// "Order", which is compared with each form name minus its spaces. An id with no
			// underscore, or whose only underscore comes first, gives no form.
			int lastIndex = viewName.LastIndexOf("_");
			var formName = "";
			if(lastIndex > 0)
				formName = viewName.Substring(0, lastIndex);
			if (!string.IsNullOrEmpty(formName))
			{
				var software = TypeRepository.GetItem<ISoftware>().Software;
				foreach (FormObject item in software.Forms)
				{
					if (item.Name.Replace(" ", "") == formName)
						return item;
				}
			}
			return null;
		}

		public static FormObject GetFormFromCaption(string caption)
		{
			var software = TypeRepository.GetItem<ISoftware>().Software;
			foreach (FormObject item in software.Forms)
			{
				if (caption == item.Caption)
					return item;
			}
			return null;
		}

		public static FormObject GetFormFromName(string name)
		{
			// Names without "QuabeRa" never match; otherwise the first form whose space-free name
			// occurs anywhere in the name wins, so form order matters.
			if (!name.Contains("QuabeRa"))
				return null;
			var software = TypeRepository.GetItem<ISoftware>().Software;
			foreach (FormObject item in software.Forms)
			{
				if (name.Contains(item.Name.Replace(" ", "")))
					return item;
			}
			return null;
		}
	}
}
