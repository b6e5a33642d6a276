/*
 * Stand-in for the HelixToolkit.Wpf renderer library, which is not served here; written from the
 * sketch's calls. A box centred on the origin: Length along X, Height along Y (up), Width along Z.
 */
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf;

public class BoxVisual3D : ModelVisual3D
{
    private double width = 1;
    private double height = 1;
    private double length = 1;

    public BoxVisual3D()
    {
        Rebuild();
    }

    public double Width { get => width; set { width = value; Rebuild(); } }

    public double Height { get => height; set { height = value; Rebuild(); } }

    public double Length { get => length; set { length = value; Rebuild(); } }

    private void Rebuild()
    {
        var mesh = new MeshGeometry3D();
        MeshParts.AddCuboid(mesh, new Point3D(0, 0, 0),
            new Vector3D(length / 2, 0, 0), new Vector3D(0, height / 2, 0), new Vector3D(0, 0, width / 2));
        Content = MeshParts.Model(mesh, MeshParts.DefaultMaterial);
    }
}
