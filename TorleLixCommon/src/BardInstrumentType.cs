/*
 * Instrument a bard plays; EquippableFighter keeps it as an optional value.
 */
namespace TorleLix.Common;

public enum BardInstrumentType
{
}
