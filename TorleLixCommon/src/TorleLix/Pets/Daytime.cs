/*
 * Time of day a findable pet needs the finishing quest to end in.
 */
namespace TorleLix.Pets;

public enum Daytime
{
    None,
    Day,
    Night
}
