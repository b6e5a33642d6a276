/*
 * Parses a slash-separated battle result into won or lost, gold, XP, mushroom and honor changes
 * plus an optional item, and formats those changes as localized log lines.
 */
using TorleLix.Common;
using TorleLix.Properties;
using System;
using System.Linq;
using System.Text;

namespace TorleLix.Common;

public class BattleReward
{
    public bool Won { get; set; }

    public int MushChange { get; private set; }
    public double GoldChange { get; private set; }

    public int XPChange { get; private set; }
    public int HonorChange { get; private set; }
    public Item? WonItem { get; private set; }

    public string LocalizedResultString => Won ? Resources.gewonnen : Resources.verloren;

    public BattleReward(string rewardString, Server? server = null)
    {
        // Without this, a trailing slash would produce an empty last entry for the number
        // conversion.
        rewardString = rewardString.TrimEnd('/');
        try {
            // By position, 0 is the win flag, 2 is gold in hundredths, 3 is XP, 4 is mushrooms and
            // 5 is honor. Entries from 9 onward describe an item, and missing positions leave
            // their values at zero.
            var fightDetail = rewardString.Split('/').Select(s => SFTools.ConvertToInt64(s)).ToArray();
            Won = fightDetail[0] == 1;
            if (fightDetail.Length > 2)
            {
                // Gold arrives in hundredths, so 12345 becomes 123.45, meaning 123 gold and 45
                // silver.
                GoldChange = fightDetail[2] / 100.0;
            }

            if (fightDetail.Length > 3)
            {
                XPChange = (int)fightDetail[3];
            }

            if (fightDetail.Length > 4)
            {
                MushChange = (int)fightDetail[4];
            }

            if (fightDetail.Length > 5)
            {
                HonorChange = (int)fightDetail[5];
            }

            // An item is parsed only when entry 9 is non-zero.
            if (fightDetail.Length > 9 && fightDetail[9] != 0)
            {
                WonItem = Item.parseItem(rewardString.Trim('/').Split('/').ToList(), 9, server);
            }
        }
        catch (IndexOutOfRangeException e)
        {
            // Values parsed before the failing index keep their values; the object is still built.
            Log.GeneralLog.writeLog("Malformed battle response: " + rewardString, LogWeight.Error, LogSource.RequestResponse, ex: e);
        }
    }

    /// <summary>
    /// Amounts are printed as absolute values, and the won or lost word placed in each line carries
    /// the direction. With showZero, lines for zero changes are printed as well.
    /// </summary>
    public string getStandardRewardLogString(bool showMushrooms = true, bool showZero = false)
    {
        StringBuilder message = new StringBuilder();


        void append(StringBuilder message, string resourceName, string resourceValue)
        {
            message.AppendLine(resourceName + " " + LocalizedResultString + ": " + resourceValue);

        }
        if (HonorChange != 0 || showZero)
        {
            append(message, Resources.Ehre, Math.Abs(HonorChange).Pretty());
        }


        if (GoldChange != 0 || showZero)
        {
            append(message, Resources.Gold, Math.Abs((long)GoldChange).Pretty());
            // This takes the fractional hundredths: for 123.45, 0.45 × 100 gives 45 silver. Rounding
            // keeps 0.29 × 100 = 28.999… at 29.
            append(message, Resources.Silber, Math.Abs(Math.Round((GoldChange - Math.Truncate(GoldChange)) * 100)).Pretty());
        }

        if (XPChange != 0 || showZero)
        {
            append(message, Resources.XP, Math.Abs(XPChange).Pretty());
        }

        // showMushrooms takes precedence over showZero, so false always hides the mushroom line.
        if ((MushChange != 0 || showZero) && showMushrooms)
        {
            append(message, Resources.Mushrooms, Math.Abs(MushChange).Pretty());
        }
        return message.ToString();
    }
}
