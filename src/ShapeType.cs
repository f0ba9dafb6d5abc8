/// <summary>
/// Five shape styles; the trailing comma after Worm adds no member.
/// </summary>
public enum ShapeType
{
    Classic,
    Join,
    Symmetrical,
    Voxel,
    Worm,
}
