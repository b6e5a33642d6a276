/*
 * Stand-in for the HelixToolkit.Wpf renderer library, which is not served here; written from the
 * sketch's calls. Line segments between Points 0-1, 2-3, ... (an odd last point is left out),
 * drawn as square bars Thickness pixels thick at MeshParts.PixelSize world units per pixel.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf;

public class LinesVisual3D : ModelVisual3D
{
    private Color color = Colors.Black;
    private double thickness = 1;

    public LinesVisual3D()
    {
        // Callers edit the collection in place, so every change redraws.
        Points.Changed += (s, e) => Rebuild();
        Rebuild();
    }

    public Point3DCollection Points { get; } = new();

    public Color Color { get => color; set { color = value; Rebuild(); } }

    public double Thickness { get => thickness; set { thickness = value; Rebuild(); } }

    private void Rebuild()
    {
        var mesh = new MeshGeometry3D();
        for (int i = 0; i + 1 < Points.Count; i += 2)
        {
            MeshParts.AddBar(mesh, Points[i], Points[i + 1], thickness * MeshParts.PixelSize);
        }
        Content = MeshParts.Model(mesh, MeshParts.ColorMaterial(color));
    }
}
