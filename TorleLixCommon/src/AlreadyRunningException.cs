/*
 * Parameterless InvalidOperationException subtype; only its type marks the condition raised.
 */
namespace TorleLix.Common;

[Serializable]
public class AlreadyRunningException : InvalidOperationException
{
    public AlreadyRunningException()
    {
    }
}
