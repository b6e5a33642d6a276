/*
 * Elements of rune damage and resistance. Battle and BattleFighter iterate every member and keep
 * one entry per element.
 */
namespace TorleLix.Common;

public enum Element
{
    Fire,
    Cold,
    Lightning
}
