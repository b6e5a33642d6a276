/*
 * The error answer of the remote service, built from the exception that ended a request. It is
 * written as JSON like any resource, and the status it is sent with follows from the exception.
 */
using System.Net;
using System.ServiceModel;
using System.Text.Json;

namespace TorleLix.Remote;

public class RemoteException : RemoteBaseClass
{
    /// <summary>
    /// The fault code of a FaultException, otherwise the exception's type name.
    /// </summary>
    [DataMember]
    public string Error { get; }

    [DataMember]
    public string Message { get; }

    internal HttpStatusCode Status { get; }

    public RemoteException(Exception e) : base(nameof(RemoteException))
    {
        Message = e.Message;
        Error = e is FaultException withCode && !string.IsNullOrEmpty(withCode.Code?.Name) ? withCode.Code.Name : e.GetType().Name;
        Status = e switch
        {
            // The services raise their access refusals as faults with the code "Access Denied".
            FaultException fault => fault.Code?.Name == "Access Denied" ? HttpStatusCode.Forbidden : HttpStatusCode.BadRequest,
            UnauthorizedAccessException => HttpStatusCode.Forbidden,
            KeyNotFoundException => HttpStatusCode.NotFound,
            NotSupportedException => HttpStatusCode.MethodNotAllowed,
            ArgumentException or FormatException or JsonException => HttpStatusCode.BadRequest,
            _ => HttpStatusCode.InternalServerError,
        };
    }
}
