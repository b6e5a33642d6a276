/*
 * Holds shared constants: the roaming app-data folder path for the client, returned by DoNotVerify
 * even if the folder is missing, and the resource base name.
 */
namespace TorleLix.Common;

internal class CommonConstants
{
    public static readonly string PathAppDataTorleLix
        = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "torlelix.de");

    public const string ResourceIdentifierBasisbibliothek = "TorleLix.Properties.Resources";
}
