/*
 * Reads a potion from raw item data. The model number (1 to 16) gives kind and size: models 1 to
 * 5 are the small strength, dexterity, intelligence, constitution and luck potions, 6 to 10 the
 * medium and 11 to 15 the XXL ones, and 16 is the eternal life potion, sold in the XXL size.
 */
namespace TorleLix.Common;

public class Potion : Item
{
    /// <summary>
    /// The server is not needed to decode a potion record; it may be null.
    /// </summary>
    public Potion(long[] data, Server srv) : base(data)
    {
        if (OrigModel >= 16)
        {
            PotionType = PotionType.Eternal_Life;
            PotionSize = PotionSize.XXL;
            return;
        }
        var index = Math.Max(OrigModel, 1) - 1;
        PotionType = (PotionType)(index % 5);
        PotionSize = (PotionSize)(index / 5);
    }

    public PotionType PotionType { get; }

    public PotionSize PotionSize { get; }

    /// <summary>
    /// Life, constitution and luck potions help every class; an attribute potion otherwise only
    /// helps when it raises the main attribute of the account's class.
    /// </summary>
    public bool IsUsefulFor(Account acc) => PotionType switch
    {
        PotionType.Eternal_Life or PotionType.Constitution or PotionType.Luck => true,
        _ => PotionType == acc.GetClass().MainClassType().MainAttribute().GetPotionType()
    };
}
