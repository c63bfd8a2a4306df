/*
 * Contract for a component that can open the application model editor.
 */
namespace Brirera.Desktop.Interfaces {
    public interface IApplicationModel {
        void ShowModelEditor();
    }
}
