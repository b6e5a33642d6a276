/*
 * Serves as the root object of the remote interface, linking to the bot, the general log, global
 * settings, start time and the login error table. Child objects are built lazily on first read and
 * then reused. The delete and shutdown methods repeat the admin check through
 * RequestInformation.AdminLogin, so a non-admin request that reaches them gets false or a fault.
 */
using System.ServiceModel;
using TorleLix.Common;

namespace TorleLix.Remote.Data;

[RemoteAccess(HttpMethod.OPTIONS | HttpMethod.GET | HttpMethod.DELETE)]
public class RemoteRoot : RemoteBaseClass
{
    /// <summary>
    /// A Lazy with no factory builds RemoteBot through its parameterless constructor on first use;
    /// each of these three objects is created at most once per RemoteRoot.
    /// </summary>
    private readonly Lazy<RemoteBot> _bot = new();
    private readonly Lazy<RemoteLog> _logs = new(() => new RemoteLog(Log.GeneralLog));
    private readonly Lazy<RemoteSettings> _settings = new(() => new RemoteSettings(GlobalSettings.Settings));

    [Comment("general logs, supports entry limitation with ?count=50")]
    [DataMember(false)]
    [RequiresAdmin]
    public RemoteLog Logs => _logs.Value;
    
    [Comment("global settings")]
    [DataMember(false)]
    [RequiresAdmin]
    public RemoteSettings Settings => _settings.Value;

    [DataMember]
    [Comment("access to Bot")]
    public RemoteBot Bot => _bot.Value;

    [DataMember]
    [Comment("date and time of last bot start")]
    public DateTime UpTime => BaseProgram.StartTime;

    [DataMember(false)]
    [Comment("list of all login errors(grouped by username@ip) since startup")]
    [RequiresAdmin]
    public Dictionary<string, RemoteLoginError> LoginErrors => MyCustomUserNameValidator.LoginErrors;
    
    public RemoteRoot() : base(nameof(RemoteRoot))
    {
    }

    [Comment("allow deletion of LoginErrors")]
    protected override bool HttpDeleteInternal(string propertyName, string propertyIndex)
    {
        if (!RequestInformation.AdminLogin) return false;

        if (propertyName == nameof(LoginErrors))
        {
            // A null index clears every entry and reports true; otherwise Remove returns false
            // when no entry has that key.
            if (propertyIndex != null)
                return LoginErrors.Remove(propertyIndex);

            LoginErrors.Clear();
            return true;
        }

        return false;
    }

    [OperationContract]
    [RequiresAdmin]
    public void Shutdown()
    {
        if (RequestInformation.AdminLogin)
        {
            // Accounts are stopped before the process closes; ShutdownPC follows the same order.
            Bot.Data.stopAllAccounts(null, false);
            BaseProgram.Instance.ForceClose(0);
        }
        else
            throw new FaultException(new FaultReason("only allowed for admin user"), new FaultCode("Access Denied"), string.Empty);
    }

    [OperationContract]
    [RequiresAdmin]
    public void ShutdownPC()
    {
        if (RequestInformation.AdminLogin)
        {
            Bot.Data.stopAllAccounts(null, false);
            BaseProgram.Instance.ShutdownPC();
        }
        else
            throw new FaultException(new FaultReason("only allowed for admin user"), new FaultCode("Access Denied"), string.Empty);
    }
}
