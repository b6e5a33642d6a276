/*
 * How the next building to upgrade is chosen: by the user's custom list, evenly by lowest level,
 * or as the settings list it was filled with.
 */
namespace TorleLix.Common;

public enum BuildingOrder
{
    AsFilled,
    Custom,
    Even
}
