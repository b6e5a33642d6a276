/*
 * Thrown when a command is sent for an account that has no game session, or whose session the
 * server no longer accepts. Handlers catch it to end quietly until the account logs in again.
 */
namespace TorleLix.Exceptions;

[Serializable]
public class NotLoggedInException : Exception
{
    public NotLoggedInException(string message) : base(message)
    {
    }
}
