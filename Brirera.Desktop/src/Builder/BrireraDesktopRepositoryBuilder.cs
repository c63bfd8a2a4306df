/*
 * Registers, for each interface that the desktop client looks up through TypeRepository, the
 * concrete type to use for it.
 */
using Brirera.Desktop.Helper;
using Brirera.Desktop.Singletons;
using QuabeRa.Core.Interfaces;
using QuabeRa.Core.Singletons;
using QuabeRa.Desktop.Common.Factory;
using QuabeRa.Utils;
using QuabeRa.Utils.Events;
using QuabeRa.Utils.Interfaces;

namespace Brirera.Desktop.Builder {
    public class BrireraDesktopRepositoryBuilder {
        /// <summary>
        /// Call this at startup, before the controllers and builders fetch ISoftware, IVersion and
        /// the other interfaces through TypeRepository.GetItem.
        /// </summary>
        public static void MapClasses() {

            TypeRepository.Register<IPropertyEditorFactory>(typeof(PropertyEditorFactory));
            TypeRepository.Register<IListViewFactory>(typeof(ListViewFactory));
            TypeRepository.Register<ICustomizingService>(typeof(CustomizingService));
            TypeRepository.Register<IExceptionHandler>(typeof(ExceptionHelper));
            TypeRepository.Register<IVersion>(typeof(VersionControl));
            TypeRepository.Register<ISoftware>(typeof(SoftwareSingleton));
            TypeRepository.Register<ISystem>(typeof(SystemSingleton));
            TypeRepository.Register<IEventPublisher>(typeof(EventPublisher));
        }
    }
}
