/*
 * Selects scene objects by clicking them in the viewport, keeping each object's IsSelected flag,
 * vm.SelectedObjects and the focused vm.SelectedObject in step. A plain left click replaces the
 * selection with the clicked object, and Ctrl+click toggles that object in or out of the
 * selection. A plain click on empty space clears the selection. Activate, Deactivate, mouse move
 * and mouse up do nothing.
 */
using System.Windows;
using System.Windows.Input;
using HelixToolkit.Wpf;
using WpfEngineeringSketch.Models.Scene;
using WpfEngineeringSketch.Rendering;
using WpfEngineeringSketch.ViewModels;

namespace WpfEngineeringSketch.Tools3D
{
    public class SelectTool3D : I3DTool
    {
        public string Name => "Select";

        public void Activate(MainViewModel vm) { }
        public void Deactivate(MainViewModel vm) { }

        public void OnMouseDown(MainViewModel vm, HelixViewport3D viewport, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                var viewport3D = SceneBinder.GetViewport3D(viewport);
                if (viewport3D == null) return;
                
                var hits = Viewport3DHelper.FindHits(viewport3D, e.GetPosition(viewport));
                // Only the first hit that maps to a scene object is used; hits on visuals without
                // one are passed over.
                foreach (var hit in hits)
                {
                    if (hit.Visual != null)
                    {
                        var obj = SceneBinder.GetSceneObjectFromVisual(hit.Visual);
                        if (obj != null)
                        {
                            bool isMultiSelect = Keyboard.Modifiers.HasFlag(ModifierKeys.Control);
                            
                            if (!isMultiSelect)
                            {
                                // ToList copies the selection because items are removed inside the
                                // loop; an already selected object clicked without Ctrl loses its
                                // flag here and is re-added below as the only selection.
                                foreach (var selected in vm.SelectedObjects.ToList())
                                {
                                    selected.IsSelected = false;
                                    vm.SelectedObjects.Remove(selected);
                                }
                            }
                            
                            if (isMultiSelect && obj.IsSelected)
                            {
                                obj.IsSelected = false;
                                vm.SelectedObjects.Remove(obj);
                                // Focus moves to the last object still selected, or to null when
                                // the selection is now empty.
                                if (vm.SelectedObject == obj) vm.SelectedObject = vm.SelectedObjects.LastOrDefault();
                            }
                            else
                            {
                                if (!obj.IsSelected)
                                {
                                    obj.IsSelected = true;
                                    vm.SelectedObjects.Add(obj);
                                }
                                vm.SelectedObject = obj; // Focus properties on this object
                            }
                            return;
                        }
                    }
                }
                
                if (!Keyboard.Modifiers.HasFlag(ModifierKeys.Control)) // Deselect if clicked empty space without Ctrl
                {
                    // Each object's flag is cleared before the list is emptied, since Clear alone
                    // would leave the objects marked as selected.
                    foreach (var selected in vm.SelectedObjects.ToList())
                    {
                        selected.IsSelected = false;
                    }
                    vm.SelectedObjects.Clear();
                    vm.SelectedObject = null;
                }
            }
        }

        public void OnMouseMove(MainViewModel vm, HelixViewport3D viewport, MouseEventArgs e) { }
        public void OnMouseUp(MainViewModel vm, HelixViewport3D viewport, MouseButtonEventArgs e) { }
    }
}
