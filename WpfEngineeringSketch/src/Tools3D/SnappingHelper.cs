/*
 * Static geometry helpers that turn a 2D mouse position in a Helix viewport into 3D points,
 * keeping no state between calls. GetRay builds the pick ray from the camera, and the others build
 * on it. GetProjectedPoint moves a reference point along a locked axis or across a camera-facing
 * plane. FindClosestGridIntersection finds where two grid-line objects cross near the cursor on
 * screen, and FindClosestSnapPoint picks the mesh vertex nearest to what the cursor hits.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using WpfEngineeringSketch.Models.Scene;

namespace WpfEngineeringSketch.Tools3D
{
    public static class SnappingHelper
    {
        public static Point3D? FindClosestSnapPoint(HelixViewport3D viewport, Point mousePos, double snapDistance)
        {
            // Every ray hit under the cursor is gathered, then sorted so the one nearest the ray
            // origin comes first.
            var results = new List<RayHitTestResult>();
            VisualTreeHelper.HitTest(viewport.Viewport, null, (result) =>
            {
                if (result is RayHitTestResult rayResult) results.Add(rayResult);
                return HitTestResultBehavior.Continue;
            }, new PointHitTestParameters(mousePos));

            if (results.Count == 0) return null;
            results.Sort((a, b) => a.DistanceToRayOrigin.CompareTo(b.DistanceToRayOrigin));
            var hit = results[0];

            var geom = hit.VisualHit as ModelVisual3D;
            if (geom?.Content is GeometryModel3D modelGeom && modelGeom.Geometry is MeshGeometry3D meshGeom)
            {
                Matrix3D transform = Matrix3D.Identity;
                System.Windows.DependencyObject? parent = geom;
                // Appending each Visual3D transform while walking up the tree builds the mesh's
                // local-to-world matrix, the child's transform first and then its parents'; the
                // walk stops at the first parent that is not a Visual3D.
                while (parent is Visual3D v3d)
                {
                    if (v3d.Transform != null)
                    {
                        transform.Append(v3d.Transform.Value);
                    }
                    parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
                }

                Point3D hitPoint = hit.PointHit;
                double minDistance = double.MaxValue;
                Point3D? closestPoint = null;

                // Every vertex is checked, so the cost grows with the size of the mesh.
                foreach (var pos in meshGeom.Positions)
                {
                    var worldPos = transform.Transform(pos);
                    double d = (worldPos - hitPoint).Length;
                    if (d < minDistance)
                    {
                        minDistance = d;
                        closestPoint = worldPos;
                    }
                }

                // A nearest vertex 1.0 world units or more from the hit point is not a snap, and
                // null is returned.
                if (minDistance < 1.0) return closestPoint;
            }

            return null;
        }

        public static Point3D GetProjectedPoint(HelixViewport3D viewport, Point mousePos, Point3D refPoint, Vector3D? axisLock = null)
        {
            var ray = GetRay(viewport.Viewport, mousePos);
            if (ray == null) return refPoint;
            Point3D rayOrigin = ray.Value.Origin;
            Vector3D rayDirection = ray.Value.Direction;

            // With an axis lock, the result is the point on the line through refPoint along the
            // axis that comes closest to the mouse ray.
            if (axisLock.HasValue)
            {
                Point3D P0 = rayOrigin;
                Vector3D V0 = rayDirection;
                Point3D P1 = refPoint;
                Vector3D axis = axisLock.Value;
                axis.Normalize();

                Vector3D cross2 = Vector3D.CrossProduct(V0, axis);
                double crossLenSq = cross2.LengthSquared;

                // A near-zero cross product means the ray runs along the axis, so there is no
                // single closest point and refPoint is returned.
                if (crossLenSq < 1e-6)
                {
                    return refPoint; 
                }

                Vector3D cross1 = Vector3D.CrossProduct(V0, cross2);

                double den = Vector3D.DotProduct(axis, cross1);
                
                if (Math.Abs(den) > 1e-6)
                {
                    // cross1 is the normal of the plane holding the ray and the common
                    // perpendicular, and t2 is where the axis line meets that plane; e.g. a ray
                    // from (3, 5, 0) along -Y with axis X and refPoint (0, 0, 2) gives t2 = 3 and
                    // the point (3, 0, 2).
                    double t2 = Vector3D.DotProduct(P0 - P1, cross1) / den;
                    return P1 + (axis * t2);
                }
            }
            else
            {
                // Without a lock, the point moves in the plane through refPoint whose normal is
                // the world axis most aligned with the view; e.g. looking along (0, -1, -0.5)
                // picks the Y normal, a horizontal plane. With no camera, -Z is assumed, and ties
                // go to the X normal.
                Vector3D viewDir = viewport.Camera?.LookDirection ?? new Vector3D(0, 0, -1);
                Vector3D planeNormal;
                
                double absX = Math.Abs(viewDir.X);
                double absY = Math.Abs(viewDir.Y);
                double absZ = Math.Abs(viewDir.Z);

                if (absY > absX && absY > absZ)
                {
                    planeNormal = new Vector3D(0, 1, 0); 
                }
                else if (absZ > absX && absZ > absY)
                {
                    planeNormal = new Vector3D(0, 0, 1); 
                }
                else
                {
                    planeNormal = new Vector3D(1, 0, 0); 
                }

                double denom = Vector3D.DotProduct(rayDirection, planeNormal);
                if (Math.Abs(denom) > 1e-6)
                {
                    // The plane contains refPoint, so the returned point keeps refPoint's
                    // coordinate along the plane normal.
                    double t = Vector3D.DotProduct(refPoint - rayOrigin, planeNormal) / denom;
                    return rayOrigin + (rayDirection * t);
                }
            }

            // A missing ray, or a ray parallel to the chosen plane or axis, leaves the point where
            // it was.
            return refPoint;
        }

        public static (Point3D Origin, Vector3D Direction)? GetRay(Viewport3D viewport, Point mousePos)
        {
            // UnProject gives the 3D point under the cursor; a perspective ray starts at the
            // camera and passes through it, an orthographic ray starts at it and runs along the
            // look direction, and other camera types give null.
            var nearPoint = Viewport3DHelper.UnProject(viewport, mousePos);
            if (nearPoint == null) return null;

            if (viewport.Camera is PerspectiveCamera pc)
            {
                var dir = nearPoint.Value - pc.Position;
                dir.Normalize();
                return (pc.Position, dir);
            }
            if (viewport.Camera is OrthographicCamera oc)
            {
                var dir = oc.LookDirection;
                dir.Normalize();
                return (nearPoint.Value, dir);
            }
            return null;
        }

        public static Point3D? FindClosestGridIntersection(HelixViewport3D viewport, Point mousePos, IEnumerable<SceneObject> objects, double snapDistance)
        {
            var lines = new List<SceneObject>();
            foreach (var obj in objects)
            {
                if (obj.Type == BlockType.GridLine) lines.Add(obj);
            }

            // At least two grid lines are needed to form a crossing.
            if (lines.Count < 2) return null;

            var ray = GetRay(viewport.Viewport, mousePos);
            if (ray == null) return null;

            Point3D? closestPoint = null;
            double minDistance = double.MaxValue;

            // Each unordered pair is tested once, so n lines cost n(n-1)/2 tests; e.g. 10 lines
            // give 45.
            for (int i = 0; i < lines.Count; i++)
            {
                for (int j = i + 1; j < lines.Count; j++)
                {
                    var lineA = lines[i];
                    var lineB = lines[j];

                    // Directions (Unit Vectors)
                    var dirA = GetDirection(lineA);
                    var dirB = GetDirection(lineB);

                    // Compute shortest distance line segment, accounting for skew lines
                    if (TryGetClosestPointBetweenLines(lineA.Position, dirA, lineB.Position, dirB, out var c1, out var c2))
                    {
                        var intersect = c1 + (c2 - c1) * 0.5;
                        double lineDist = (c1 - c2).Length;
                        
                        // Lines are treated as infinite, and a pair counts as crossing only when
                        // its closest points lie within 0.1 units; the midpoint of those two
                        // points is the crossing.
                        if (lineDist < 0.1)
                        {
                            // Project intersection to pixels
                            var projected = Viewport3DHelper.Point3DtoPoint2D(viewport.Viewport, intersect);
                            double dist = (projected - mousePos).Length;
                            // snapDistance is in screen pixels, since both points are 2D viewport
                            // coordinates.
                            if (dist < snapDistance && dist < minDistance)
                            {
                                minDistance = dist;
                                closestPoint = intersect;
                            }
                        }
                    }
                }
            }

            return closestPoint;
        }

        private static Vector3D GetDirection(SceneObject obj)
        {
            Vector3D baseDir = new Vector3D(0, 1, 0); // Y-axis is World Up
            // The up vector is rotated by angles in degrees about X, then Y, then Z, e.g. Rotation
            // (0, 0, 90) turns (0, 1, 0) into (-1, 0, 0), and (90, 0, 0) turns it into (0, 0, 1);
            // the result stays unit length.
            Transform3DGroup group = new Transform3DGroup();
            group.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(1, 0, 0), obj.Rotation.X)));
            group.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), obj.Rotation.Y)));
            group.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), obj.Rotation.Z)));
            return group.Transform(baseDir);
        }

        /// <summary>
        /// Solves for the t1 and t2 that minimise the distance between p1 + t1·v1 and p2 + t2·v2;
        /// e.g. p1 (0, 0, 0), v1 (1, 0, 0), p2 (2, -1, 0), v2 (0, 1, 0) give t1 = 2, t2 = 1 and
        /// both points at (2, 0, 0).
        /// </summary>
        private static bool TryGetClosestPointBetweenLines(Point3D p1, Vector3D v1, Point3D p2, Vector3D v2, out Point3D c1, out Point3D c2)
        {
            c1 = default;
            c2 = default;
            Vector3D a = v1;
            Vector3D b = v2;
            Vector3D w = p1 - p2;
            
            double A = Vector3D.DotProduct(a, a);
            double B = Vector3D.DotProduct(b, b);
            double C = Vector3D.DotProduct(b, w);
            double D = Vector3D.DotProduct(a, w);
            double E = Vector3D.DotProduct(a, b);
            
            double den = A * B - E * E;
            // den is zero for parallel lines; with unit directions it equals the squared sine of
            // the angle between them, so lines within about 0.06 degrees of parallel return false.
            if (Math.Abs(den) < 1e-6) return false;
            
            double t1 = (E * C - D * B) / den;
            double t2 = (A * C - E * D) / den;
            
            c1 = p1 + a * t1;
            c2 = p2 + b * t2;
            return true;
        }
    }
}
