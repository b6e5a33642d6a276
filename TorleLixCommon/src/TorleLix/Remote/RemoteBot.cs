/*
 * The remote view of the running bot. Data is the live Bot, which the remote operations use to
 * act on the accounts.
 */
using TorleLix.Common;

namespace TorleLix.Remote;

[RemoteAccess(HttpMethod.OPTIONS | HttpMethod.GET)]
public class RemoteBot : RemoteBaseClass
{
    public Bot Data { get; }

    public RemoteBot() : base(nameof(RemoteBot))
    {
        Data = Bot.CurrentBot;
    }
}
