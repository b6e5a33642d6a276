/*
 * A DungeonType as it is shown and stored in settings lists: converts to and from DungeonType,
 * compares by the dungeon, and prints the localized dungeon name.
 */
namespace TorleLix.Common;

public readonly record struct LocalizedDungeonType(DungeonType Type)
{
    public static implicit operator LocalizedDungeonType(DungeonType type) => new(type);

    public static implicit operator DungeonType(LocalizedDungeonType localized) => localized.Type;

    public override string ToString() => Type.ToLocalizedString();
}
