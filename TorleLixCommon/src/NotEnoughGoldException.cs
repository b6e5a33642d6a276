/*
 * Bare Exception subtype; its type alone tells callers which failure occurred.
 */
namespace TorleLix.Common;

[Serializable]
public class NotEnoughGoldException : Exception
{
    public NotEnoughGoldException() : base()
    {
    }
}
