/*
 * Stand-in for the HelixToolkit.Wpf renderer library, which is not served here; written from the
 * sketch's calls. A sphere centred on the origin, made of 24 slices and 12 stacks.
 */
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf;

public class SphereVisual3D : ModelVisual3D
{
    private const int Slices = 24;
    private const int Stacks = 12;

    private double radius = 1;
    private Material material = MeshParts.DefaultMaterial;

    public SphereVisual3D()
    {
        Rebuild();
    }

    public double Radius { get => radius; set { radius = value; Rebuild(); } }

    public Material Material { get => material; set { material = value; Rebuild(); } }

    private void Rebuild()
    {
        var mesh = new MeshGeometry3D();
        // Stack 0 is the top pole; each quad joins a lower ring to the ring above it.
        for (int stack = 0; stack < Stacks; stack++)
        {
            for (int slice = 0; slice < Slices; slice++)
            {
                MeshParts.AddQuad(mesh,
                    PointAt(stack + 1, slice), PointAt(stack + 1, slice + 1),
                    PointAt(stack, slice + 1), PointAt(stack, slice));
            }
        }
        Content = MeshParts.Model(mesh, material);
    }

    private Point3D PointAt(int stack, int slice)
    {
        double polar = Math.PI * stack / Stacks;
        double around = 2 * Math.PI * slice / Slices;
        return new Point3D(radius * Math.Sin(polar) * Math.Cos(around), radius * Math.Cos(polar), -radius * Math.Sin(polar) * Math.Sin(around));
    }
}
