/*
 * Facts about the remote request being handled, for the resource classes that it reaches. The
 * service sets them for the flow of each request and clears them afterwards.
 */
namespace TorleLix.Remote;

public static class RequestInformation
{
    private static readonly AsyncLocal<bool> _adminLogin = new();

    /// <summary>
    /// True when the request authenticated as the configured remote user (the admin); false
    /// outside a request.
    /// </summary>
    public static bool AdminLogin
    {
        get => _adminLogin.Value;
        internal set => _adminLogin.Value = value;
    }
}
