/*
 * Lists the block kinds; SceneBinder picks each visual's shape and size from this.
 */
namespace WpfEngineeringSketch.Models.Scene
{
    public enum BlockType
    {
        Cube,
        Sphere,
        Cylinder,
        Column,
        Beam,
        CMUWall,
        Connection,
        GridLine,
        UIIndicator
    }
}
