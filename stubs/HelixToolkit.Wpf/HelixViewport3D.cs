/*
 * Stand-in for the HelixToolkit.Wpf renderer library, which is not served here; written from the
 * sketch's calls. The viewport control: it hosts one WPF Viewport3D with a fixed perspective camera
 * and its own lights, and Children is the scene that callers fill. There is no camera navigation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf;

public class HelixViewport3D : Control
{
    // Callers may clear Children, so the lights sit beside the scene root, not inside it.
    private readonly ModelVisual3D sceneRoot = new();

    public HelixViewport3D()
    {
        Viewport = new Viewport3D
        {
            Camera = new PerspectiveCamera
            {
                Position = new Point3D(12, 9, 14),
                LookDirection = new Vector3D(-9.5, -9, -11.5),
                UpDirection = new Vector3D(0, 1, 0),
                FieldOfView = 45
            }
        };
        var lights = new Model3DGroup();
        lights.Children.Add(new AmbientLight(Color.FromRgb(0x60, 0x60, 0x60)));
        lights.Children.Add(new DirectionalLight(Colors.White, new Vector3D(-1, -2, -3)));
        Viewport.Children.Add(new ModelVisual3D { Content = lights });
        Viewport.Children.Add(sceneRoot);
        AddVisualChild(Viewport);
    }

    /// <summary>The WPF viewport that draws the scene and that hit tests run on.</summary>
    public Viewport3D Viewport { get; }

    /// <summary>The scene's visuals.</summary>
    public Visual3DCollection Children => sceneRoot.Children;

    public ProjectionCamera? Camera => Viewport.Camera as ProjectionCamera;

    protected override int VisualChildrenCount => 1;

    protected override Visual GetVisualChild(int index)
    {
        if (index != 0) throw new ArgumentOutOfRangeException(nameof(index));
        return Viewport;
    }

    protected override Size MeasureOverride(Size constraint)
    {
        Viewport.Measure(constraint);
        return new Size(double.IsInfinity(constraint.Width) ? 0 : constraint.Width,
            double.IsInfinity(constraint.Height) ? 0 : constraint.Height);
    }

    protected override Size ArrangeOverride(Size arrangeBounds)
    {
        // The viewport fills the control at offset 0, so a mouse position taken on the control
        // is also a position on the viewport.
        Viewport.Arrange(new Rect(arrangeBounds));
        return arrangeBounds;
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        // A transparent fill makes empty space hit-testable, so clicks beside the objects reach
        // the control's mouse events too.
        drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
    }
}
