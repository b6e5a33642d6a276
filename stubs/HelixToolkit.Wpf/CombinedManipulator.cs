/*
 * Stand-in for the HelixToolkit.Wpf renderer library, which is not served here; written from the
 * sketch's calls. Axis handles (X red, Y green, Z blue) that follow the bound visual's transform.
 * The stand-in only shows them: it has no dragging, so the handles move nothing.
 */
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf;

public class CombinedManipulator : ModelVisual3D
{
    private const double HandleLength = 1.0;
    private const double HandleThickness = 0.05;

    public CombinedManipulator()
    {
        var handles = new Model3DGroup();
        handles.Children.Add(Handle(new Vector3D(HandleLength, 0, 0), Colors.Red));
        handles.Children.Add(Handle(new Vector3D(0, HandleLength, 0), Colors.Green));
        handles.Children.Add(Handle(new Vector3D(0, 0, HandleLength), Colors.Blue));
        Content = handles;
    }

    /// <summary>
    /// Puts the handles on the target: this visual's transform follows the target's, also when
    /// the target gets a new transform later.
    /// </summary>
    public void Bind(ModelVisual3D target)
    {
        BindingOperations.SetBinding(this, TransformProperty, new Binding(nameof(Transform)) { Source = target });
    }

    private static GeometryModel3D Handle(Vector3D axis, Color color)
    {
        var mesh = new MeshGeometry3D();
        var origin = new Point3D(0, 0, 0);
        MeshParts.AddBar(mesh, origin, origin + axis, HandleThickness);
        return MeshParts.Model(mesh, MeshParts.ColorMaterial(color));
    }
}
