/*
 * Reinterprets a generic item record as a pet item: egg, food or nest. The constructor reads the
 * pet item type from OrigModel and the time the item was obtained from the Armor field. Element
 * and the IsEgg, IsFood and IsNest checks derive from that type, and ToString builds a localized
 * description from them.
 */
using System;
using System.Collections.Generic;
using TorleLix.Dungeons;
using TorleLix.Properties;

namespace TorleLix.Common;

public class PetItem : Item
{
    public PetItem(long[] data) : base(data)
    {
        PetItemType = (PetItemType)OrigModel;
        // Armor holds a Unix timestamp here, so it is converted before being cleared. Setting it
        // to 0 first would give the Unix epoch.
        GotItemDate = SFTools.TimeReturnUnix2DateUtc(Armor);
        Armor = 0;
    }

    public PetItemType PetItemType { get; }
    public DateTime GotItemDate { get; }

    /// <summary>
    /// Element throws KeyNotFoundException for any PetItemType missing from this map. Golden eggs
    /// and nests map to PetClass.None.
    /// </summary>
    private static readonly IReadOnlyDictionary<PetItemType, PetClass> ElementMap =
        new Dictionary<PetItemType, PetClass>
        {
            { Common.PetItemType.Shadow, PetClass.Shadow },
            { Common.PetItemType.Light, PetClass.Light },
            { Common.PetItemType.Earth, PetClass.Earth },
            { Common.PetItemType.Fire, PetClass.Fire },
            { Common.PetItemType.Water, PetClass.Water },
            { Common.PetItemType.ShadowSpecial, PetClass.Shadow },
            { Common.PetItemType.LightSpecial, PetClass.Light },
            { Common.PetItemType.EarthSpecial, PetClass.Earth },
            { Common.PetItemType.FireSpecial, PetClass.Fire },
            { Common.PetItemType.WaterSpecial, PetClass.Water },
            { Common.PetItemType.Golden, PetClass.None},
            { Common.PetItemType.BlackberryOfTheShadow, PetClass.Shadow},
            { Common.PetItemType.LemonOfTheLight, PetClass.Light},
            { Common.PetItemType.AppleOfTheEarth, PetClass.Earth},
            { Common.PetItemType.StrawberryOfTheFire, PetClass.Fire},
            { Common.PetItemType.PlumOfTheWater, PetClass.Water},
            { Common.PetItemType.Nest, PetClass.None}
        };

    public PetClass Element => ElementMap[PetItemType];

    /// <summary>
    /// Golden eggs count as eggs even though their element is None.
    /// </summary>
    public bool IsEgg => PetItemType is Common.PetItemType.Shadow or Common.PetItemType.Light or Common.PetItemType.Earth or Common.PetItemType.Fire or Common.PetItemType.Water or Common.PetItemType.ShadowSpecial or Common.PetItemType.LightSpecial or Common.PetItemType.EarthSpecial or Common.PetItemType.FireSpecial or Common.PetItemType.WaterSpecial or Common.PetItemType.Golden;

    public bool IsFood => PetItemType is Common.PetItemType.BlackberryOfTheShadow or Common.PetItemType.LemonOfTheLight or Common.PetItemType.AppleOfTheEarth or Common.PetItemType.StrawberryOfTheFire or Common.PetItemType.PlumOfTheWater;

    public bool IsNest => PetItemType == Common.PetItemType.Nest;

    /// <summary>
    /// Golden is handled before the general egg case, because an egg's element name would otherwise
    /// be looked up for None. Anything that is neither a nest nor an egg is described as food.
    /// </summary>
    public override string ToString()
    {
        if (IsNest)
        {
            return Resources.ThisIsNest;
        }
        else if (PetItemType == Common.PetItemType.Golden)
        {
            return string.Format(Resources.ThisIsEgg, Resources.PetTypeGolden);
        }
        else if (IsEgg)
        {
            return string.Format(Resources.ThisIsEgg, Element.LocalizedName());
        }
        else
        {
            return string.Format(Resources.ThisIsFood, Element.LocalizedName());
        }
    }
}
