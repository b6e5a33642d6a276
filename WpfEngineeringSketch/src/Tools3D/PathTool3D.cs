/*
 * Lets left-clicks toggle grid lines in and out of the view model's multi-selection, ignoring
 * other input. A left click hit-tests the viewport at the cursor and takes the first hit whose
 * visual maps to a grid-line scene object. It flips that object's IsSelected flag, keeps
 * SelectedObjects in step, and points SelectedObject at it or, once deselected, at the last
 * remaining selection.
 */
using System.Linq;
using System.Windows.Input;
using WpfEngineeringSketch.Models.Scene;
using WpfEngineeringSketch.Rendering;
using WpfEngineeringSketch.ViewModels;

namespace WpfEngineeringSketch.Tools3D
{
    public class PathTool3D : I3DTool
    {
        public string Name => "Path Builder";

        public void Activate(MainViewModel vm) { }
        public void Deactivate(MainViewModel vm) { }
        public void OnMouseDown(MainViewModel vm, HelixToolkit.Wpf.HelixViewport3D viewport, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                var v3d = SceneBinder.GetViewport3D(viewport);
                // Without an underlying Viewport3D no hit test can run, so the click is ignored.
                if (v3d == null) return;
                
                var point = e.GetPosition(viewport);
                var hits = HelixToolkit.Wpf.Viewport3DHelper.FindHits(v3d, point);
                
                // Hits that are not grid lines are skipped, so a grid line behind another object
                // can still be picked.
                foreach (var hit in hits)
                {
                    if (hit.Visual != null)
                    {
                        var obj = SceneBinder.GetSceneObjectFromVisual(hit.Visual);
                        if (obj != null && obj.Type == BlockType.GridLine)
                        {
                            // Toggle or append
                            obj.IsSelected = !obj.IsSelected;
                            if (obj.IsSelected)
                            {
                                // The Contains check keeps a duplicate out if the flag and the
                                // list have drifted apart.
                                if (!vm.SelectedObjects.Contains(obj)) vm.SelectedObjects.Add(obj);
                            }
                            else
                            {
                                vm.SelectedObjects.Remove(obj);
                            }

                            // After a deselect this falls back to the last remaining selection, or
                            // null when none remain.
                            vm.SelectedObject = obj.IsSelected ? obj : vm.SelectedObjects.LastOrDefault();
                            // Only one grid line toggles per click.
                            break;
                        }
                    }
                }
            }
        }

        public void OnMouseMove(MainViewModel vm, HelixToolkit.Wpf.HelixViewport3D viewport, MouseEventArgs e) { }
        public void OnMouseUp(MainViewModel vm, HelixToolkit.Wpf.HelixViewport3D viewport, MouseButtonEventArgs e) { }
    }
}
