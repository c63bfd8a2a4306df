// Stand-in for the XAF validation modules and their model extension.
using DevExpress.ExpressApp.Model;

namespace DevExpress.ExpressApp.Validation
{
    public interface IModelValidation : IModelNode
    {
    }

    /// <summary>
    /// The application model's Validation node.
    /// </summary>
    public interface IModelApplicationValidation : IModelNode
    {
        IModelValidation Validation { get; }
    }

    public class ValidationModule : ModuleBase
    {
    }
}

namespace DevExpress.ExpressApp.Validation.Win
{
    public class ValidationWindowsFormsModule : ModuleBase
    {
        public ValidationWindowsFormsModule()
        {
            RequiredModuleTypes.Add(typeof(ValidationModule));
        }
    }
}
