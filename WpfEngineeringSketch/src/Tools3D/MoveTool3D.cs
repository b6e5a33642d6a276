/*
 * Moves the selected scene object with a two-click gesture in a Helix 3D viewport. The first left
 * click picks a grab point, mouse moves shift the object by the offset from that point, and the
 * second left click ends the move. The grab point is a snap point near the cursor or, failing
 * that, the nearest surface hit under it. Holding X, Y, Z or Shift locks motion to one axis, and
 * snapping applies only while no axis is locked. When no move is in progress, an orange marker
 * shows any snap point near the cursor; during a move, a line from the grab point to the current
 * point is coloured by its dominant axis. Deactivate removes these visuals and clears the move
 * state, so switching tools mid-move leaves the object where it was last placed.
 */
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using WpfEngineeringSketch.ViewModels;

namespace WpfEngineeringSketch.Tools3D;

public class MoveTool3D : I3DTool
{
    public string Name => "Move";
    /// <summary>
    /// True between the first and second left click; it decides whether mouse moves drag the object
    /// or only update the hover marker.
    /// </summary>
    private bool _isMoving = false;
    private Point3D? _startPoint;
    private Models.Scene.SceneObject? _targetObject;
    /// <summary>
    /// Position at the first click; each move adds the total offset to it instead of adding up
    /// small steps, so the result does not drift.
    /// </summary>
    private Point3D _originalPosition;
    
    /// <summary>
    /// Rebuilt on every mouse move from the keys held at that moment; null means free movement with
    /// snapping allowed.
    /// </summary>
    private Vector3D? _axisLock = null;

    // Visual Feedback Helpers
    private LinesVisual3D? _feedbackLines;
    private PointsVisual3D? _snapMarker;
    /// <summary>
    /// Viewport the visuals were last added to, kept so CleanupFeedback can remove them even when
    /// called from Deactivate, which receives no viewport.
    /// </summary>
    private HelixViewport3D? _lastViewport;

    public void Activate(MainViewModel vm) { }

    public void Deactivate(MainViewModel vm)
    {
        CleanupFeedback(vm);
        _isMoving = false;
        _startPoint = null;
        _targetObject = null;
        _lastViewport = null;
    }

    public void OnMouseDown(MainViewModel vm, HelixViewport3D viewport, System.Windows.Input.MouseButtonEventArgs e)
    {
        if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
        {
            if (!_isMoving)
            {
                // 1. FIRST CLICK: INITIATE MOVE
                if (vm.SelectedObject == null) return;

                var mousePos = e.GetPosition(viewport);
                const double radius = 20;
                // The radius is in the same units as mousePos, which is relative to the viewport;
                // a snap point within it takes priority over the surface hit below.
                var snap = SnappingHelper.FindClosestSnapPoint(viewport, mousePos, radius);

                if (snap.HasValue)
                {
                    _startPoint = snap.Value;
                }
                else
                {
                    // Check for clicked object specifically to pick it up
                    var results = new List<RayHitTestResult>();
                    // Returning Continue makes the test visit every hit instead of stopping at the
                    // first, so the list can be sorted and the hit closest to the camera taken.
                    VisualTreeHelper.HitTest(viewport.Viewport, null,
                        result => 
                        {
                            if (result is RayHitTestResult rayResult) results.Add(rayResult);
                            return HitTestResultBehavior.Continue; 
                        }, 
                        new PointHitTestParameters(mousePos));
                        
                    if (results.Count > 0)
                    {
                        results.Sort((a, b) => a.DistanceToRayOrigin.CompareTo(b.DistanceToRayOrigin));
                        _startPoint = results[0].PointHit;
                    }
                }

                // If neither a snap point nor a surface was under the cursor, _startPoint stays
                // null and the click does nothing.
                if (_startPoint.HasValue)
                {
                    _isMoving = true;
                    _targetObject = vm.SelectedObject;
                    _originalPosition = _targetObject.Position;
                    EnsureFeedbackVisuals(viewport);
                }
            }
            else
            {
                // 2. SECOND CLICK: FINISH MOVE
                _isMoving = false;
                // The next move takes its grab point from its own first click.
                _startPoint = null;
                CleanupFeedback(vm);
                // Object stays exactly where you put it
            }
        }
    }

    public void OnMouseMove(MainViewModel vm, HelixViewport3D viewport, System.Windows.Input.MouseEventArgs e)
    {
        var mousePos = e.GetPosition(viewport);
        
        // 1. CHECK AXIS LOCK (X=Red, Y=Green, Z=Blue)
        _axisLock = null; // Reset lock each frame

        if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
        {
            // Locked to Vertical Z Axis only
            _axisLock = new Vector3D(0, 0, 1); 
        }
            

        // Later checks overwrite earlier ones, so with several keys held Z wins over Y, Y over X,
        // and X over Shift.
        if (Keyboard.IsKeyDown(Key.X)) _axisLock = new Vector3D(1, 0, 0);
        if (Keyboard.IsKeyDown(Key.Y)) _axisLock = new Vector3D(0, 1, 0);
        if (Keyboard.IsKeyDown(Key.Z)) _axisLock = new Vector3D(0, 0, 1);

        if (_isMoving && _startPoint.HasValue && _targetObject != null)
        {
            // Calculate current spatial position
            Point3D currentSpatialPos = SnappingHelper.GetProjectedPoint(viewport, mousePos, _startPoint.Value, _axisLock);

            // Check for snapping (if we aren't axis locked)
            const double radius = 20;
            // The snap lookup runs on every move but is used only when no axis is locked, so a
            // nearby snap point never breaks a lock.
            var snap = SnappingHelper.FindClosestSnapPoint(viewport, mousePos, radius);
            
            if (snap.HasValue && _axisLock == null)
            {
                currentSpatialPos = snap.Value;
            }

            // Example: original position (1,0,0), grab point (2,2,0) and current point (3,2,0)
            // give a delta of (1,0,0) and a new position of (2,0,0), so the object keeps its
            // offset from the cursor.
            var delta = currentSpatialPos - _startPoint.Value;
            
            _targetObject.Position = new Point3D(
                _originalPosition.X + delta.X,
                _originalPosition.Y + delta.Y,
                _originalPosition.Z + delta.Z
            );

            // Update Visual Feedback (Lines)
            UpdateFeedback(_startPoint.Value, currentSpatialPos);
        }
        else
        {
             // Snap Marker Logic...
             var snapHover = SnappingHelper.FindClosestSnapPoint(viewport, mousePos, 20);
             // EnsureFeedbackVisuals creates both visuals on demand here, and the marker holds at
             // most one point, the current snap point.
             if (snapHover.HasValue)
             {
                 EnsureFeedbackVisuals(viewport);
                 _snapMarker?.Points.Clear();
                 _snapMarker?.Points.Add(snapHover.Value);
             }
             else
             {
                 if (_snapMarker != null) _snapMarker.Points.Clear();
             }
        }
    }

    public void OnMouseUp(MainViewModel vm, HelixViewport3D viewport, System.Windows.Input.MouseButtonEventArgs e)
    {
    }

    private void EnsureFeedbackVisuals(HelixViewport3D viewport)
    {
        // Store reference so we can remove them later (even if user switches tools mid-move)
        _lastViewport = viewport;

        // Each visual is created once and added to the viewport; because CleanupFeedback nulls
        // them, they are built again for the next move or hover.
        if (_feedbackLines == null)
        {
            _feedbackLines = new LinesVisual3D { Color = Colors.CornflowerBlue, Thickness = 2 };
            viewport.Children.Add(_feedbackLines);
        }
        if (_snapMarker == null)
        {
            _snapMarker = new PointsVisual3D { Color = Colors.Orange, Size = 10 };
            viewport.Children.Add(_snapMarker);
        }
        
        // Ensure they are visible
        if (!viewport.Children.Contains(_feedbackLines))
            viewport.Children.Add(_feedbackLines);
        // Re-adds an existing visual that is not among this viewport's children, as the check
        // above does for the lines.
        if (!viewport.Children.Contains(_snapMarker))
            viewport.Children.Add(_snapMarker);
    }

    private void CleanupFeedback(MainViewModel vm)
    {
        if (_lastViewport != null)
        {
            if (_feedbackLines != null) _lastViewport.Children.Remove(_feedbackLines);
            if (_snapMarker != null) _lastViewport.Children.Remove(_snapMarker);
        }

        // Points are cleared too, so a removed visual keeps no stale geometry.
        if (_feedbackLines != null) _feedbackLines.Points.Clear();
        if (_snapMarker != null) _snapMarker.Points.Clear();
        
        // Set to null so EnsureFeedbackVisuals creates new ones on the next viewport
        _feedbackLines = null;
        _snapMarker = null;
    }

    private void UpdateFeedback(Point3D start, Point3D end)
    {
        // Does nothing until EnsureFeedbackVisuals has run for this move.
        if (_feedbackLines == null) return;
        
        _feedbackLines.Points.Clear();
        _feedbackLines.Points.Add(start);
        _feedbackLines.Points.Add(end);
        
        // The colour follows the component with strictly the largest magnitude, and ties fall
        // through to black: a diff of (2,2,0) or of zero gives black, while (0,0,-3) gives blue.
        var diff = end - start;
        // Axis lines: X=Red, Y=Green, Z=Blue
        // Lock input follows: X=X, Y=Y, Z=Z
        if (Math.Abs(diff.X) > Math.Abs(diff.Y) && Math.Abs(diff.X) > Math.Abs(diff.Z)) _feedbackLines.Color = Colors.Red;
        else if (Math.Abs(diff.Y) > Math.Abs(diff.X) && Math.Abs(diff.Y) > Math.Abs(diff.Z)) _feedbackLines.Color = Colors.Green;
        else if (Math.Abs(diff.Z) > Math.Abs(diff.X) && Math.Abs(diff.Z) > Math.Abs(diff.Y)) _feedbackLines.Color = Colors.Blue;
        else _feedbackLines.Color = Colors.Black;
    }
}
