/*
 * Parameterless Exception subtype with no data; callers tell it apart by type.
 */
namespace TorleLix.Common;
[Serializable]
public class BagIsFullException : Exception
{
    public BagIsFullException() : base()
    {
    }
}
