/*
 * Stand-in for the HelixToolkit.Wpf renderer library, which is not served here; written from the
 * sketch's calls. A text label at Position: the text is drawn onto a flat quad in the XY plane,
 * sized MeshParts.PixelSize world units per pixel of text. Unlike a true billboard it does not
 * turn towards the camera; it is drawn from both sides.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf;

public class BillboardTextVisual3D : ModelVisual3D
{
    private string text = "";
    private Brush foreground = Brushes.Black;
    private Brush background = Brushes.Transparent;
    private double fontSize = 12;
    private Point3D position;

    public BillboardTextVisual3D()
    {
        Rebuild();
    }

    public string Text { get => text; set { text = value; Rebuild(); } }

    public Brush Foreground { get => foreground; set { foreground = value; Rebuild(); } }

    public Brush Background { get => background; set { background = value; Rebuild(); } }

    public double FontSize { get => fontSize; set { fontSize = value; Rebuild(); } }

    public Point3D Position { get => position; set { position = value; Rebuild(); } }

    private void Rebuild()
    {
        var label = new Border
        {
            Background = background,
            Child = new TextBlock { Text = text, Foreground = foreground, FontSize = fontSize }
        };
        // The label is in no window, so it is laid out here for the brush to draw it.
        label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        label.Arrange(new Rect(label.DesiredSize));

        double halfWidth = label.DesiredSize.Width * MeshParts.PixelSize / 2;
        double halfHeight = label.DesiredSize.Height * MeshParts.PixelSize / 2;
        var mesh = new MeshGeometry3D();
        MeshParts.AddQuad(mesh,
            position + new Vector3D(-halfWidth, -halfHeight, 0), position + new Vector3D(halfWidth, -halfHeight, 0),
            position + new Vector3D(halfWidth, halfHeight, 0), position + new Vector3D(-halfWidth, halfHeight, 0));
        // Texture v runs down the label, so the quad's top corners take v = 0.
        mesh.TextureCoordinates = new PointCollection { new Point(0, 1), new Point(1, 1), new Point(1, 0), new Point(0, 0) };
        Content = MeshParts.Model(mesh, new DiffuseMaterial(new VisualBrush(label)));
    }
}
