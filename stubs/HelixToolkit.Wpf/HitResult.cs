/*
 * Stand-in for the HelixToolkit.Wpf renderer library, which is not served here; written from the
 * sketch's calls. One hit of Viewport3DHelper.FindHits.
 */
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf;

public sealed class HitResult
{
    public HitResult(Visual3D visual)
    {
        Visual = visual;
    }

    /// <summary>The visual whose geometry was hit.</summary>
    public Visual3D Visual { get; }
}
