/*
 * Stand-in for the HelixToolkit.Wpf renderer library, which is not served here; written from the
 * sketch's calls. A closed cone or cylinder along the Y axis, centred on the origin: the base ring
 * at -Height/2, the top ring at +Height/2, 24 sides.
 */
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf;

public class TruncatedConeVisual3D : ModelVisual3D
{
    private const int Sides = 24;

    private double baseRadius = 1;
    private double topRadius = 1;
    private double height = 1;
    private Material material = MeshParts.DefaultMaterial;

    public TruncatedConeVisual3D()
    {
        Rebuild();
    }

    public double BaseRadius { get => baseRadius; set { baseRadius = value; Rebuild(); } }

    public double TopRadius { get => topRadius; set { topRadius = value; Rebuild(); } }

    public double Height { get => height; set { height = value; Rebuild(); } }

    public Material Material { get => material; set { material = value; Rebuild(); } }

    private void Rebuild()
    {
        var mesh = new MeshGeometry3D();
        double bottomY = -height / 2;
        double topY = height / 2;
        var bottomCentre = new Point3D(0, bottomY, 0);
        var topCentre = new Point3D(0, topY, 0);
        for (int side = 0; side < Sides; side++)
        {
            var b0 = RingPoint(baseRadius, bottomY, side);
            var b1 = RingPoint(baseRadius, bottomY, side + 1);
            var t0 = RingPoint(topRadius, topY, side);
            var t1 = RingPoint(topRadius, topY, side + 1);
            MeshParts.AddQuad(mesh, b0, b1, t1, t0);
            // The caps are fans about the axis, facing down and up.
            MeshParts.AddTriangle(mesh, bottomCentre, b1, b0);
            MeshParts.AddTriangle(mesh, topCentre, t0, t1);
        }
        Content = MeshParts.Model(mesh, material);
    }

    /// <summary>
    /// Ring points run counter-clockwise seen from above (+Y).
    /// </summary>
    private static Point3D RingPoint(double radius, double y, int side)
    {
        double angle = 2 * Math.PI * side / Sides;
        return new Point3D(radius * Math.Cos(angle), y, -radius * Math.Sin(angle));
    }
}
