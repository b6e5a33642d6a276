/*
 * Kinds of pet items: eggs per element, special eggs, the golden egg, fruits per element and the
 * nest. PetItem casts the item's model number, so the values are the server's model numbers;
 * within each group the elements follow the PetClass order Shadow, Light, Earth, Fire, Water.
 */
namespace TorleLix.Common;

public enum PetItemType
{
    Shadow = 1,
    Light,
    Earth,
    Fire,
    Water,
    ShadowSpecial = 11,
    LightSpecial,
    EarthSpecial,
    FireSpecial,
    WaterSpecial,
    Golden = 21,
    Nest = 22,
    BlackberryOfTheShadow = 31,
    LemonOfTheLight,
    AppleOfTheEarth,
    StrawberryOfTheFire,
    PlumOfTheWater
}
