/*
 * The weapon store: a Shop whose six offers come from the server's weapon store record. Shop tells
 * it from the charm store by its type when it talks to the server.
 */
using TorleLix.Properties;

namespace TorleLix.Common;

public class WeaponStore(Account acc, List<string> data) : Shop(acc, data)
{
    public override string EggName => "Fidget";

    public override string ToString() => Resources.Waffenladen;
}
