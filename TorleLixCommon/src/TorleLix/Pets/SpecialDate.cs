/*
 * Calendar day a findable pet needs the finishing quest to end on.
 */
namespace TorleLix.Pets;

public enum SpecialDate
{
    None,
    Birthday,
    Eastern,
    Pentecost,
    FirstOfApril,
    ValentinesDay,
    SilvesterOrNewYear,
    Friday13,
    Halloween
}
