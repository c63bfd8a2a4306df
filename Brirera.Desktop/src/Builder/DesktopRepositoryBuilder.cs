/*
 * Binds service interfaces to the concrete desktop types that TypeRepository supplies for them.
 * MapClasses first runs the shared RepositoryBuilder mappings, then registers desktop factories,
 * services and singletons, followed by configuration and business object types. It must run before
 * any of these interfaces is requested from TypeRepository.
 */
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Interfaces;
using QuabeRa.Core.Singletons;
using QuabeRa.Data.Interfaces;
using QuabeRa.DataBuilder.Interfaces;
using QuabeRa.ModuleBase.Builder;
using QuabeRa.Desktop.Common.Factory;
using QuabeRa.Utils.Events;
using QuabeRa.Utils.Interfaces;
using QuabeRa.Utils;
using Brirera.Desktop.Helper;
using Brirera.Desktop.Module.Configuration;
using Brirera.Desktop.Sessions;
using Brirera.Desktop.Singletons;

namespace Brirera.Desktop.Builder
{
    public class DesktopRepositoryBuilder
    {
        public static void MapClasses()
        {
            // The shared mappings run first, so every desktop registration below is made after
            // them.
            RepositoryBuilder.MapClasses();

            TypeRepository.Register<IClassAssemblyBuilder>(typeof(DesktopAssemblyBuilder));
            TypeRepository.Register<IPropertyEditorFactory>(typeof(PropertyEditorFactory));
            TypeRepository.Register<IListViewFactory>(typeof(ListViewFactory));
            TypeRepository.Register<ICustomizingService>(typeof(CustomizingService));
            TypeRepository.Register<IExceptionHandler>(typeof(ExceptionHelper));
            TypeRepository.Register<IVersion>(typeof(VersionControl));
            TypeRepository.Register<ISoftware>(typeof(SoftwareSingleton));
            TypeRepository.Register<IEventListener>(typeof(EventPublisher));

            // The software configuration resolves to the desktop configuration type, while the
            // testing configuration resolves to the designer configuration type.
            TypeRepository.Register<ISoftwareConfiguration>(typeof(BrireraDesktopConfiguration));
            TypeRepository.Register<ITestingConfiguration>(typeof(BrireraDesignerConfiguration));
            TypeRepository.Register<ILibraryConnection>(typeof(LibraryConnectionHelper));
            TypeRepository.Register<IMainObject>(typeof(SoftwareObject));
            TypeRepository.Register<IForm>(typeof(FormObject));
            TypeRepository.Register<IPropertyEditor>(typeof(FormPropertyObject));
            TypeRepository.Register<IRelationship>(typeof(FormRelationObject));
            TypeRepository.Register<IWebDataForm>(typeof(WebDataFormObject));
            TypeRepository.Register<IRestForm>(typeof(RestFormObject));
            TypeRepository.Register<IWebDataSession>(typeof(BrireraWebApiSession));
        }
    }
}
