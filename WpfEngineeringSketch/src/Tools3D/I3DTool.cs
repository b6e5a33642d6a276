/*
 * Contract for an interactive viewport tool; SceneBinder forwards the viewport's mouse down, move
 * and up events to the view model's current tool, passing the view model and viewport.
 */
using System.Windows.Input;
using HelixToolkit.Wpf;
using WpfEngineeringSketch.ViewModels;

namespace WpfEngineeringSketch.Tools3D
{
    public interface I3DTool
    {
        string Name { get; }
        void OnMouseDown(MainViewModel vm, HelixViewport3D viewport, MouseButtonEventArgs e);
        void OnMouseMove(MainViewModel vm, HelixViewport3D viewport, MouseEventArgs e);
        void OnMouseUp(MainViewModel vm, HelixViewport3D viewport, MouseButtonEventArgs e);
        void Activate(MainViewModel vm);
        void Deactivate(MainViewModel vm);
    }
}
