/*
 * Stand-in for the HelixToolkit.Wpf renderer library, which is not served here; written from the
 * sketch's calls. Hit testing and the mapping between screen and world points. The projection is
 * worked out from the viewport's camera (view matrix from position, look and up directions;
 * perspective or orthographic projection matrix) and the viewport's size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf;

public static class Viewport3DHelper
{
    /// <summary>
    /// Every 3D visual under the screen position, nearest first.
    /// </summary>
    public static IList<HitResult> FindHits(Viewport3D viewport, Point position)
    {
        var hits = new List<RayHitTestResult>();
        VisualTreeHelper.HitTest(viewport, null, result =>
        {
            if (result is RayHitTestResult rayHit) hits.Add(rayHit);
            return HitTestResultBehavior.Continue;
        }, new PointHitTestParameters(position));
        return hits.OrderBy(h => h.DistanceToRayOrigin).Select(h => new HitResult(h.VisualHit)).ToList();
    }

    /// <summary>
    /// Screen position of a world point; both coordinates are NaN when the point is behind a
    /// perspective camera or the viewport has no projection camera or no size.
    /// </summary>
    public static Point Point3DtoPoint2D(Viewport3D viewport, Point3D point)
    {
        var none = new Point(double.NaN, double.NaN);
        if (viewport.Camera is not ProjectionCamera camera || viewport.ActualWidth <= 0 || viewport.ActualHeight <= 0)
            return none;

        var matrix = GetViewMatrix(camera) * GetProjectionMatrix(camera, viewport.ActualWidth / viewport.ActualHeight);
        var p = matrix.Transform(new Point4D(point.X, point.Y, point.Z, 1));
        if (p.W <= 0) return none;
        // Normalised device coordinates run -1..1 with y up; screen y runs down.
        return new Point((p.X / p.W + 1) / 2 * viewport.ActualWidth, (1 - p.Y / p.W) / 2 * viewport.ActualHeight);
    }

    /// <summary>
    /// The world point on the camera's near plane under the screen position; null when the
    /// viewport has no projection camera or no size.
    /// </summary>
    public static Point3D? UnProject(Viewport3D viewport, Point position)
    {
        if (viewport.Camera is not ProjectionCamera camera || viewport.ActualWidth <= 0 || viewport.ActualHeight <= 0)
            return null;

        var projection = GetProjectionMatrix(camera, viewport.ActualWidth / viewport.ActualHeight);
        double x = 2 * position.X / viewport.ActualWidth - 1;
        double y = 1 - 2 * position.Y / viewport.ActualHeight;
        double near = camera.NearPlaneDistance;
        // On the near plane the projected w is the near distance for a perspective camera and 1
        // for an orthographic one, so the camera-space point follows from the two scale terms.
        double w = camera is PerspectiveCamera ? near : 1;
        var cameraPoint = new Point3D(x * w / projection.M11, y * w / projection.M22, -near);

        var view = GetViewMatrix(camera);
        if (!view.HasInverse) return null;
        view.Invert();
        return view.Transform(cameraPoint);
    }

    /// <summary>
    /// World to camera space: the camera looks down its -Z axis with Y up.
    /// </summary>
    private static Matrix3D GetViewMatrix(ProjectionCamera camera)
    {
        var zAxis = -camera.LookDirection;
        zAxis.Normalize();
        var xAxis = Vector3D.CrossProduct(camera.UpDirection, zAxis);
        xAxis.Normalize();
        var yAxis = Vector3D.CrossProduct(zAxis, xAxis);
        var position = (Vector3D)camera.Position;
        return new Matrix3D(
            xAxis.X, yAxis.X, zAxis.X, 0,
            xAxis.Y, yAxis.Y, zAxis.Y, 0,
            xAxis.Z, yAxis.Z, zAxis.Z, 0,
            -Vector3D.DotProduct(xAxis, position), -Vector3D.DotProduct(yAxis, position), -Vector3D.DotProduct(zAxis, position), 1);
    }

    /// <summary>
    /// Camera space to clip space, with depth 0 at the near plane and 1 at the far plane.
    /// </summary>
    private static Matrix3D GetProjectionMatrix(ProjectionCamera camera, double aspectRatio)
    {
        double near = camera.NearPlaneDistance;
        double far = camera.FarPlaneDistance;
        if (camera is PerspectiveCamera perspective)
        {
            // FieldOfView is the horizontal angle in degrees.
            double xScale = 1 / Math.Tan(perspective.FieldOfView * Math.PI / 360);
            double yScale = aspectRatio * xScale;
            // An endless far plane (the WPF default) takes the limit of the depth terms.
            double m33 = double.IsPositiveInfinity(far) ? -1 : far / (near - far);
            double m43 = double.IsPositiveInfinity(far) ? -near : near * far / (near - far);
            return new Matrix3D(
                xScale, 0, 0, 0,
                0, yScale, 0, 0,
                0, 0, m33, -1,
                0, 0, m43, 0);
        }

        // ProjectionCamera has only the perspective and the orthographic kind.
        var orthographic = (OrthographicCamera)camera;
        double width = orthographic.Width;
        double height = width / aspectRatio;
        return new Matrix3D(
            2 / width, 0, 0, 0,
            0, 2 / height, 0, 0,
            0, 0, 1 / (near - far), 0,
            0, 0, near / (near - far), 1);
    }
}
