/*
 * Model difference store that keeps XAF model differences in the database through
 * ModelDifferenceDbStore. Both constructors pass their arguments straight to the base, and Load
 * and SaveDifference only call the base, so its behaviour is that of the base class.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model.Core;
using System;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Utils;

namespace Brirera.Desktop.Model
{
	public class ModelDBStore : ModelDifferenceDbStore
	{

		public ModelDBStore(XafApplication application, Type modelDifferenceType, bool isSharedModelDifference) : base(application, modelDifferenceType, isSharedModelDifference)
		{
		}
		public ModelDBStore(XafApplication application, Type modelDifferenceType, bool isSharedModelDifference, string contextId) : base(application, modelDifferenceType, isSharedModelDifference, contextId)
		{
		}

		public override void Load(ModelApplicationBase model)
		{
			base.Load(model);

		}

		public override void SaveDifference(ModelApplicationBase model)
		{



			base.SaveDifference(model);
		}
	}
}
