/*
 * Buys attribute points for a character. A single attribute named in SKILLS.Type gets every
 * point; otherwise the points are spread by the ratio set in SKILLS.RATIO (strength to luck): each
 * point goes to the attribute that lies furthest below its share. With no ratio set, every point
 * goes to the class's main attribute. Buying stops when the
 * next point costs more than the gold left for it, when its price is unknown or when the server
 * refuses.
 */
namespace TorleLix.Common;

public class SkillTool(Account account)
{
    private static readonly Skilltype[] Order =
        [Skilltype.Strength, Skilltype.Dexterity, Skilltype.Intelligence, Skilltype.Endurance, Skilltype.Luck];

    public void skill(double gold)
    {
        var budget = gold;
        while (nextAttribute() is { } type)
        {
            var price = account.AttributePrice(type) / 100.0;
            if (price <= 0 || price > budget)
            {
                return;
            }

            var response = account.SendRaw("PlayerAttributIncrease", (Array.IndexOf(Order, type) + 1).ToString());
            if (response.IsError)
            {
                account.Log.writeLog($"Could not buy {type}: {response.ErrorString}", LogWeight.Warn, LogSource.Core);
                return;
            }

            budget -= price;
            account.Log.writeLog($"Bought one point of {type} for {price.Pretty()} gold", LogWeight.Debug, LogSource.Core);
        }
    }

    /// <summary>
    /// The attribute whose bought points are lowest relative to its ratio; null when the
    /// character's attributes are not known yet.
    /// </summary>
    private Skilltype? nextAttribute()
    {
        var skills = account.Skills?.getBaseSkills();
        if (skills == null)
        {
            return null;
        }

        if (Enum.TryParse<Skilltype>(account.Settings.SkillType, out var single))
        {
            return single;
        }

        var ratio = account.Settings.SkillRatio;
        if (ratio.Length < Order.Length || ratio.All(r => r <= 0))
        {
            return account.Class.MainClassType().MainAttribute();
        }

        return Order.Where((_, i) => ratio[i] > 0)
            .MinBy(t => skills[t] / (double)ratio[Array.IndexOf(Order, t)]);
    }
}
