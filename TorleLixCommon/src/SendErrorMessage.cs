/*
 * Whether errors are reported to the bot maker's web API. The names are stored in the INI file.
 */
namespace TorleLix.Common;

public enum SendErrorMessage
{
    YES,
    NO
}
