/*
 * Places blocks in the 3D scene by moving a preview object under the cursor and copying it into
 * the scene on a left click. Activate adds the preview to vm.Objects and Deactivate removes it
 * along with any wall indicators, so each Activate needs a matching Deactivate. OnMouseMove
 * positions the preview: it first tries to snap to a grid-line crossing near the cursor and
 * otherwise uses the ground plane. While walls are selected, OnMouseMove also keeps indicator
 * objects above the grid lines. OnMouseDown turns a clicked indicator into a wall, or else drops a
 * copy of the preview.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using WpfEngineeringSketch.Models.Scene;
using WpfEngineeringSketch.Rendering;
using WpfEngineeringSketch.ViewModels;

namespace WpfEngineeringSketch.Tools3D
{
    public class PlaceTool3D : I3DTool
    {
        /// <summary>
        /// The preview object, held in vm.Objects between Activate and Deactivate and null
        /// otherwise; a normal click places a block at its position, not at the click point.
        /// </summary>
        private SceneObject? _ghostObject;

        public string Name => "Place";

        /// <summary>
        /// The preview starts at the origin and only moves on the first mouse move, so a click
        /// before any move places a block at the origin.
        /// </summary>
        public void Activate(MainViewModel vm)
        {
            // Create Ghost Object
            _ghostObject = new SceneObject
            {
                Type = vm.SelectedBlockType,
                Position = new Point3D(0, 0, 0)
            };
            vm.Objects.Add(_ghostObject); // Temporary, removed on deactivate
        }

        public void Deactivate(MainViewModel vm)
        {
            if (_ghostObject != null)
            {
                vm.Objects.Remove(_ghostObject);
                // Clearing the field makes a second Deactivate skip the removal and lets a later
                // Activate create a new preview.
                _ghostObject = null;
            }
            ClearSmartIndicators(vm); // The wall indicators belong to this tool too.
        }

        public void OnMouseDown(MainViewModel vm, HelixViewport3D viewport, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // Without a WPF viewport there is nothing to hit-test, so the click is ignored.
                var viewport3D = SceneBinder.GetViewport3D(viewport);
                if (viewport3D == null) return;
                var pos = e.GetPosition(viewport);
                
                // Click-to-Drop logic for connection strips
                if (vm.SelectedBlockType == BlockType.CMUWall)
                {
                    var hits = Viewport3DHelper.FindHits(viewport3D, pos);
                    // Hits that do not map to an indicator are passed over, so the preview or
                    // another block lying on the ray does not stop the search.
                    foreach (var hit in hits)
                    {
                        if (hit.Visual != null)
                        {
                            var obj = SceneBinder.GetSceneObjectFromVisual(hit.Visual);
                            if (obj != null && obj.Type == BlockType.UIIndicator)
                            {
                                // Found the Indicator! Drop real wall here.
                                var wallPos = new Point3D(obj.Position.X, obj.Position.Y - 2, obj.Position.Z);
                                // Indicators sit 2 units above their grid line, so subtracting 2
                                // puts the wall back on the line's own position; e.g. an indicator
                                // at (4, 2, 0) gives a wall at (4, 0, 0).
                                var newObj = new SceneObject { Type = BlockType.CMUWall, Position = wallPos };
                                
                                // Align rotation with the Underlying Grid Line
                                var line = vm.Objects.FirstOrDefault(o => o.Type == BlockType.GridLine && (o.Position - wallPos).Length < 0.1);
                                // The 0.1 tolerance matches the one UpdateSmartIndicators uses to
                                // decide that a line has a wall; if no line is found, the wall
                                // keeps its default rotation.
                                if (line != null)
                                {
                                    newObj.Rotation = line.Rotation;
                                }
                                
                                vm.Objects.Add(newObj); // Instant place!
                                // Only this indicator is removed, and once the last one is gone
                                // the next rebuild skips this line because a wall now sits on its
                                // position.
                                vm.Objects.Remove(obj); // Clean up indicator
                                return; // Finish
                            }
                        }
                    }
                }
                
                // Default drop logic for other objects
                if (_ghostObject != null)
                {
                    // This is reached for non-wall blocks and for wall clicks that miss every
                    // indicator; a new object copies the preview's transform so the preview stays
                    // as the cursor follower.
                    var newObj = new SceneObject
                    {
                        Type = vm.SelectedBlockType,
                        Position = _ghostObject.Position,
                        Rotation = _ghostObject.Rotation,
                        Scale = _ghostObject.Scale
                    };
                    vm.Objects.Add(newObj);
                }
            }
        }

        public void OnMouseMove(MainViewModel vm, HelixViewport3D viewport, MouseEventArgs e)
        {
            // Show Click-to-Drop connection strips when placing walls
            if (vm.SelectedBlockType == BlockType.CMUWall)
            {
                // Indicators exist only while walls are selected, and switching to another block
                // type removes them on the next mouse move.
                UpdateSmartIndicators(vm);
            }
            else
            {
                ClearSmartIndicators(vm);
            }

            if (_ghostObject != null)
            {
                var viewport3D = SceneBinder.GetViewport3D(viewport);
                if (viewport3D == null) return;
                var pos = e.GetPosition(viewport);
                
                // Try to snap to a closest visible gridline intersection
                if (vm.SelectedBlockType != BlockType.CMUWall)
                {
                    // Walls skip crossing snapping and use the ground path below; 20.0 is the
                    // radius in screen pixels within which a crossing is accepted.
                    var intersection = SnappingHelper.FindClosestGridIntersection(viewport, pos, vm.Objects, 20.0);
                    if (intersection != null)
                    {
                        var snapped = intersection.Value;
                        // The per-type offset lifts the preview above the crossing, e.g. a Column
                        // over a crossing at (3, 0, 3) sits at (3, 1.5, 3).
                        double yOffset = GetYOffset(vm.SelectedBlockType);
                        _ghostObject.Position = new Point3D(snapped.X, snapped.Y + yOffset, snapped.Z);
                        
                        // Observer: Ghost Type sync
                        if (_ghostObject.Type != vm.SelectedBlockType)
                        {
                            // The type is only synced when a position is found, so after a type
                            // change the preview keeps the old type until the cursor is over a
                            // crossing or the ground.
                            _ghostObject.Type = vm.SelectedBlockType;
                        }
                        return;
                    }
                }

                // Fallback: Raycast to Ground intersected within 3D space
                Point3D? hitPos = null;
                Vector3D? hitNormal = null;
                
                var ray = SnappingHelper.GetRay(viewport3D, pos);
                if (ray != null)
                {
                    Vector3D planeNormal = new Vector3D(0, 1, 0);
                    Point3D planePoint = new Point3D(0, 0, 0);
                    Point3D rayOrigin = ray.Value.Origin;
                    Vector3D rayDirection = ray.Value.Direction;

                    // The ground is the plane y = 0; a dot product near zero means the ray runs
                    // parallel to it and never meets it.
                    double denom = Vector3D.DotProduct(rayDirection, planeNormal);
                    if (Math.Abs(denom) > 1e-6)
                    {
                        double t = -Vector3D.DotProduct(rayOrigin - planePoint, planeNormal) / denom;
                        // A negative t would put the hit behind the ray's start, for example when
                        // the camera looks up from below the ground.
                        if (t >= 0)
                        {
                            hitPos = rayOrigin + rayDirection * t;
                            hitNormal = planeNormal;
                        }
                    }
                }

                if (hitPos != null)
                {
                    // Snap 0.5 grid
                    var snapped = hitPos.Value;
                    // Each value is rounded to the nearest multiple of 0.5, e.g. X = 1.37 gives
                    // 2.74, which rounds to 3, so 1.5. Math.Round sends halves to even, so 1.25
                    // becomes 1.0.
                    snapped.X = Math.Round(snapped.X / 0.5) * 0.5;
                    snapped.Z = Math.Round(snapped.Z / 0.5) * 0.5;
                    double yOffset = GetYOffset(vm.SelectedBlockType);
                    // Only the ground plane sets hitNormal, and its Y is 1, so the lift is applied
                    // on every ground hit.
                    if (hitNormal != null && hitNormal.Value.Y > 0.9)
                    {
                        snapped.Y += yOffset; // rest on floor
                    }
                    _ghostObject.Position = snapped;
                    
                    // Observer: Ghost Type sync
                    if (_ghostObject.Type != vm.SelectedBlockType)
                    {
                        _ghostObject.Type = vm.SelectedBlockType;
                    }
                }
            }
        }

        /// <summary>
        /// Gives the lift above the snap point for each block type; types not listed, such as grid
        /// lines and indicators, get no lift.
        /// </summary>
        private double GetYOffset(BlockType type)
        {
            return type switch
            {
                BlockType.Cube => 0.5,
                BlockType.Column => 1.5,
                BlockType.Cylinder => 0.5,
                BlockType.Sphere => 0.5,
                BlockType.Beam => 0.25,
                BlockType.CMUWall => 1.5,
                _ => 0.0
            };
        }

        private void UpdateSmartIndicators(MainViewModel vm)
        {
            // Indicators are built only when none exist, so they are not rebuilt on each move; the
            // set shrinks as indicators become walls and is rebuilt after the last is used or
            // after ClearSmartIndicators.
            bool hasIndicators = vm.Objects.Any(o => o.Type == BlockType.UIIndicator);
            if (!hasIndicators)
            {
                var lines = vm.Objects.Where(o => o.Type == BlockType.GridLine).ToList();
                var walls = vm.Objects.Where(o => o.Type == BlockType.CMUWall).ToList();
                
                // Show indicator above GridLine if there's no wall placed there yet
                foreach (var line in lines)
                {
                    // A line counts as covered when a wall lies within 0.1 units of its position,
                    // which is exactly where a click on its indicator puts the wall.
                    bool hasWall = walls.Any(w => (w.Position - line.Position).Length < 0.1);
                    if (!hasWall)
                    {
                        vm.Objects.Add(new SceneObject 
                        { 
                            Type = BlockType.UIIndicator, 
                            Position = new Point3D(line.Position.X, line.Position.Y + 2, line.Position.Z),
                            Rotation = new Vector3D(0, 0, 0),
                            Scale = new Vector3D(1, 1, 1)
                        });
                    }
                }
            }
        }

        private void ClearSmartIndicators(MainViewModel vm)
        {
            // ToList copies the matches first, because removing from vm.Objects while enumerating
            // it would throw.
            var indicators = vm.Objects.Where(o => o.Type == BlockType.UIIndicator).ToList();
            foreach (var ind in indicators)
            {
                vm.Objects.Remove(ind);
            }
        }

        /// <summary>
        /// Placement happens on mouse down, so mouse up has nothing to do.
        /// </summary>
        public void OnMouseUp(MainViewModel vm, HelixViewport3D viewport, MouseButtonEventArgs e)
        {
        }
    }
}
