/*
 * The character's scrapbook (album). Exists tells whether the character owns it; rawScrapbook is
 * the server's record of collected entries (base64 of a bit field, one bit per entry, highest bit
 * of each byte first), and FinishedStuff holds those bits decoded, null until a record has been
 * read.
 */
namespace TorleLix.Common;

public class Album
{
    public bool Exists { get; private set; }

    public string? rawScrapbook { get; private set; }

    /// <summary>
    /// One flag per scrapbook entry, true when the entry is collected.
    /// </summary>
    public bool[]? FinishedStuff { get; private set; }

    internal void update(bool exists)
    {
        Exists = exists;
    }

    /// <summary>
    /// Keeps the raw record; a record that is not base64 leaves FinishedStuff null.
    /// </summary>
    internal void updateScrapbook(string raw)
    {
        rawScrapbook = raw;
        try
        {
            var bytes = Convert.FromBase64String(raw);
            FinishedStuff = Enumerable.Range(0, bytes.Length * 8)
                .Select(i => (bytes[i / 8] & (0x80 >> (i % 8))) != 0).ToArray();
        }
        catch (FormatException)
        {
            FinishedStuff = null;
        }
    }
}
