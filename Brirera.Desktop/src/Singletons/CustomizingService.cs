/*
 * Singleton that answers whether a type may be customized. A type can't be customized if it was
 * passed to DisableCustomization, and no type can while a desktop.xml file sits in the startup
 * folder; that file is checked on every call.
 */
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

		private List<Type> disabledTypes;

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
			disabledTypes = new List<Type>();
		}

		public void DisableCustomization(Type type)
		{
			// Duplicates are kept, and one entry is enough to disable a type.
			disabledTypes.Add(type);
		}

		public bool CanCustomize(Type type)
		{
			if (disabledTypes.Contains(type)) return false;
			if (File.Exists(Path.Combine(Application.StartupPath, "desktop.xml"))) return false;
			return true;
		}
	}
}
