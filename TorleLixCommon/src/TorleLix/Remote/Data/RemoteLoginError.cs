/*
 * Describes failed login attempts for one user and address: the user, IP, port, how many tries
 * were made and when the last one happened.
 */
using System;
using TorleLix.Common;

namespace TorleLix.Remote.Data
{
    [RemoteAccess(HttpMethod.GET)]
    [RequiresAdmin]
    public class RemoteLoginError : RemoteBaseClass
    {
        [DataMember(false)]
        public string User { get; set; }
        [DataMember(false)]
        public string IP { get; set; }
        [DataMember(false)]
        public string Port { get; set; }
        [DataMember(false)]
        public int TryCount { get; set; }

        [DataMember(false)]
        public DateTime LastTry { get; set; }

        public RemoteLoginError(): base(nameof(RemoteLoginError))
        {
        }
    }
}
