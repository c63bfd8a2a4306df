using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using QuabeRa.Core.Interfaces;
using QuabeRa.Utils.Attributes;

namespace Brirera.Desktop.Singletons
{
	[Singleton]
	public class CustomizingService : ICustomizingService
	{
		private static CustomizingService instance;

		private List<Type> disableTypes;

		public static CustomizingService Instance
		{
			get
			{
				if (instance == null) instance = new CustomizingService();
				return instance;
			}
		}

		public CustomizingService()
		{
			disableTypes = new List<Type>();
		}

		public void DisableCustomization(Type type)
		{
			disableTypes.Add(type);
		}

		/// <summary>
		/// Customization is refused for types passed to DisableCustomization, and for every type
		/// whenever desktop.xml exists in the startup folder.
		/// </summary>
		public bool CanCustomize(Type type)
		{
			if (disableTypes.Contains(type)) return false;
			if (File.Exists(Path.Combine(Application.StartupPath, "desktop.xml"))) return false;
			return true;
		}
	}
}
