/*
 * Empty serializable Exception subtype, recognised only by catching its type.
 */
namespace TorleLix.Common;
[Serializable]
public class NoAccountAvailableException : Exception
{
    public NoAccountAvailableException() : base()
    {
    }
}
