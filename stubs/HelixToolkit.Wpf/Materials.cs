/*
 * Stand-in for the HelixToolkit.Wpf renderer library, which is not served here; written from the
 * sketch's calls. Ready-made plain colour materials.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf;

public static class Materials
{
    public static Material Red { get; } = MeshParts.ColorMaterial(Colors.Red);

    public static Material DarkGray { get; } = MeshParts.ColorMaterial(Colors.DarkGray);
}
