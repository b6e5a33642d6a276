using TorleLix.Common;
using Xunit;

namespace TorleLix.Tests;

/// <summary>
/// Pet feeding of an account logged in to the game-server stand-in, whose sample character has
/// fruit of the shadow, light, fire and water elements, shadow first.
/// </summary>
public class PetTests
{
    [Fact]
    public void FruitOfLaterElementsIsFedWhenTheFirstElementsPetsAreFedOut()
    {
        using var processes = new Processes();
        var port = Processes.FreePort();
        var data = AccountTests.SampleData();
        var character = Path.Combine(data, "hero.txt");
        // Both shadow pets have been fed three times today, the daily limit.
        File.WriteAllText(character, File.ReadAllText(character).Replace("/0/50/0/0/0/0/0/0/1/1/", "/0/50/0/0/0/0/0/0/3/3/"));
        processes.StandIn("GameServer", port, data);
        var acc = AccountTests.NewAccount(port);
        Assert.True(acc.login().Item1);
        acc.Settings.PetsFeedMode = PetFeedMode.LowestLevel;

        acc.Taskers.Pet.DoFeedPets(acc.PetCollection!);

        Assert.Contains(" PlayerPetFeed:", AccountTests.Commands(data));
        acc.logout();
        acc.Settings.delete();
    }
}
