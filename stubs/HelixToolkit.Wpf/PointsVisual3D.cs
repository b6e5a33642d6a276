/*
 * Stand-in for the HelixToolkit.Wpf renderer library, which is not served here; written from the
 * sketch's calls. A small cube on each of Points, Size pixels across at MeshParts.PixelSize world
 * units per pixel.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf;

public class PointsVisual3D : ModelVisual3D
{
    private Color color = Colors.Black;
    private double size = 1;

    public PointsVisual3D()
    {
        // Callers edit the collection in place, so every change redraws.
        Points.Changed += (s, e) => Rebuild();
        Rebuild();
    }

    public Point3DCollection Points { get; } = new();

    public Color Color { get => color; set { color = value; Rebuild(); } }

    public double Size { get => size; set { size = value; Rebuild(); } }

    private void Rebuild()
    {
        var mesh = new MeshGeometry3D();
        double half = size * MeshParts.PixelSize / 2;
        foreach (var point in Points)
        {
            MeshParts.AddCuboid(mesh, point, new Vector3D(half, 0, 0), new Vector3D(0, half, 0), new Vector3D(0, 0, half));
        }
        Content = MeshParts.Model(mesh, MeshParts.ColorMaterial(color));
    }
}
