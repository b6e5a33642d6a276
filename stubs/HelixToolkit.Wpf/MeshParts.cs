/*
 * Stand-in for the HelixToolkit.Wpf renderer library, which is not served here; written from the
 * sketch's calls. Mesh pieces shared by the stand-in's visuals. Front faces wind counter-clockwise
 * seen from outside; every model also carries its material on the back, so a face is drawn and
 * hit from either side.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf;

internal static class MeshParts
{
    /// <summary>
    /// World length drawn for one pixel of line thickness, point size or text: about one pixel
    /// at the default camera's distance. The stand-in does not size these on screen.
    /// </summary>
    public const double PixelSize = 0.02;

    public static Material DefaultMaterial { get; } = ColorMaterial(Colors.SteelBlue);

    public static Material ColorMaterial(Color color)
    {
        var material = new DiffuseMaterial(new SolidColorBrush(color));
        material.Freeze();
        return material;
    }

    public static GeometryModel3D Model(MeshGeometry3D mesh, Material material)
    {
        return new GeometryModel3D(mesh, material) { BackMaterial = material };
    }

    public static void AddTriangle(MeshGeometry3D mesh, Point3D p0, Point3D p1, Point3D p2)
    {
        int i = mesh.Positions.Count;
        mesh.Positions.Add(p0);
        mesh.Positions.Add(p1);
        mesh.Positions.Add(p2);
        mesh.TriangleIndices.Add(i);
        mesh.TriangleIndices.Add(i + 1);
        mesh.TriangleIndices.Add(i + 2);
    }

    public static void AddQuad(MeshGeometry3D mesh, Point3D p0, Point3D p1, Point3D p2, Point3D p3)
    {
        int i = mesh.Positions.Count;
        mesh.Positions.Add(p0);
        mesh.Positions.Add(p1);
        mesh.Positions.Add(p2);
        mesh.Positions.Add(p3);
        foreach (var index in new[] { i, i + 1, i + 2, i, i + 2, i + 3 })
            mesh.TriangleIndices.Add(index);
    }

    /// <summary>
    /// A box around the centre; the half-axes are at right angles and right-handed
    /// (halfX × halfY points along halfZ).
    /// </summary>
    public static void AddCuboid(MeshGeometry3D mesh, Point3D center, Vector3D halfX, Vector3D halfY, Vector3D halfZ)
    {
        // Each face: its outward half-axis and two edge half-axes whose cross product points out.
        var faces = new (Vector3D Normal, Vector3D U, Vector3D V)[]
        {
            (halfZ, halfX, halfY), (-halfZ, halfY, halfX),
            (halfX, halfY, halfZ), (-halfX, halfZ, halfY),
            (halfY, halfZ, halfX), (-halfY, halfX, halfZ)
        };
        foreach (var (normal, u, v) in faces)
        {
            var c = center + normal;
            AddQuad(mesh, c - u - v, c + u - v, c + u + v, c - u + v);
        }
    }

    /// <summary>
    /// A square bar of the given thickness from one point to another.
    /// </summary>
    public static void AddBar(MeshGeometry3D mesh, Point3D from, Point3D to, double thickness)
    {
        var along = to - from;
        if (along.Length < 1e-9) return;
        var direction = along / along.Length;
        // Any direction not parallel to the bar gives a first side axis.
        var helper = Math.Abs(direction.Y) < 0.9 ? new Vector3D(0, 1, 0) : new Vector3D(1, 0, 0);
        var side1 = Vector3D.CrossProduct(helper, direction);
        side1.Normalize();
        var side2 = Vector3D.CrossProduct(direction, side1);
        AddCuboid(mesh, from + along / 2, side1 * thickness / 2, side2 * thickness / 2, along / 2);
    }
}
