/*
 * Sends notification mail and builds the HTML around it. For every mail, send posts the receiver
 * address to a web service, reads the SMTP host, port, account and sender title from its JSON
 * reply, and then sends over SMTP with SSL. The static constructor builds one shared HttpClient
 * that honours the proxy settings read at that moment. buildOuterHTML and buildTable produce a
 * page and a four-column log table that callers can pass as an HTML body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using TorleLix.Common;
using TorleLix.Properties;
using TorleLix.Updater;
using Environment = System.Environment;

namespace TorleLix.Utilities;

public static class MailHelper
{
    /// <summary>
    /// Sent as the user-agent header on every mail-information request.
    /// </summary>
    private const string AGENT = "API_AGENT_PLACEHOLDER";

    /// <summary>
    /// Shared by every send call; its proxy is fixed when the class is first used.
    /// </summary>
    private static readonly HttpClient _httpClient;

    static MailHelper()
    {
        var httpClientHandler = new HttpClientHandler()
        {
            AutomaticDecompression = DecompressionMethods.All,
        };
        _httpClient = new HttpClient(handler: httpClientHandler, disposeHandler: true);

        // Changing the handler after the HttpClient exists still takes effect, because no request
        // has been sent yet.
        if (!string.IsNullOrEmpty(GlobalSettings.Settings.Proxy))
        {
            ICredentials proxyAuth = new NetworkCredential(GlobalSettings.Settings.ProxyUser, GlobalSettings.Settings.ProxyPasswd);
            httpClientHandler.Proxy = new WebProxy(GlobalSettings.Settings.Proxy)
            {
                Credentials = GlobalSettings.Settings.ProxyUser != "" ? proxyAuth : null
            };
        }
        else
        {
            httpClientHandler.Proxy = null;
        }
    }

    /// <summary>
    /// versendet eine Email, wird vom TorleLix benutzt um aktuelle Information ueber zb beenden Expeditionen zu versenden
    /// </summary>
    /// <param name="receiver">Empfaenger der Email</param>
    /// <param name="subject">Betreff der Email</param>
    /// <param name="text">Textinhalt der Email</param>
    /// <param name="html">ob es sich um einen HTML-Mail Inhalt handelt</param>
    public static void send(string receiver, string subject, string text, bool html = false)
    {
        // Without a connection to the API server no mail is sent and the caller gets no error.
        if (!TorleLixUpdater.Instance.getAPIServerConnected)
        {
            return;
        }

        try
        {
            var values = new Dictionary<string, string>
            {
                { "mail", receiver },
            };

            // The receiver address is posted as the form field "mail"; the reply carries the SMTP
            // settings used for this one mail.
            using var request = new HttpRequestMessage(HttpMethod.Post, GlobalSettings.Settings.ApiAddress + "botinterface/getMailformation.php");
            request.Content = new FormUrlEncodedContent(values);
            request.Headers.Add("user-agent", AGENT);

            // Blocks on the async calls, so the calling thread waits for the whole HTTP round
            // trip.
            using var response = _httpClient.SendAsync(request).Result;
            using var responseContent = response.Content.ReadAsStreamAsync().Result;
            // Uses the source-generated JSON context; fields missing from the reply keep their
            // defaults, so Blocked reads false and strings read null.
            var mailInformation = JsonSerializer.Deserialize<MailCredentials>(responseContent, SFSerializerContext.Default.MailCredentials);

            // A blocked reply ends the call quietly with no mail.
            if (mailInformation.Blocked)
            {
                return;
            }

            var toAddress = new MailAddress(receiver);

            // The service account and title form the sender, and toAddress, which holds the
            // receiver, is the To address.
            var message = new MailMessage(new MailAddress(mailInformation.User, mailInformation.UserTitle), toAddress)
            {
                Subject = subject,
                Body = text,
                IsBodyHtml = html
            };

            var smtp = new SmtpClient
            {
                Host = mailInformation.Host,
                Port = Convert.ToInt32(mailInformation.Port),
                Credentials = new NetworkCredential(mailInformation.User, mailInformation.Password),
                EnableSsl = true
            };

            smtp.Send(message);
        }
        catch (Exception)
        {
            // ignored
        }
    }

    /// <summary>
    /// The body is inserted without escaping, so it must already be valid HTML. With darkDesign the
    /// first body rule sets colours and the later body rule adds padding and font, so both apply.
    /// </summary>
    public static string buildOuterHTML(string body = "", bool darkDesign = true)
    {
        var result = new StringBuilder();

        result.AppendLine("<!DOCTYPE html PUBLIC \" -//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
        result.AppendLine("<html xmlns=\"http://www.w3.org/1999/xhtml\">");
        result.AppendLine("<head>");
        result.AppendLine("<meta http-equiv=\"Content-Type\" content=\"text/html; charset = UTF-8\" />");
        result.AppendLine("<title>" + Resources.NotificationMailTitle + "</title>");
        result.AppendLine("<meta name=\"viewport\" content=\"width = device-width, initial-scale = 1.0\"/>");
        result.AppendLine("<style>");
        if (darkDesign)
        {
            result.AppendLine("body { color: #909696; background-color:#353535; }");
        }

        result.AppendLine("table, th, td {padding: 5px; border: 1px solid black; border-collapse: collapse;}");
        result.AppendLine("body { padding:0px; font-family: arial, helvetica, tahoma ,verdana,  sans-serif; font-size: 97%; }");
        result.AppendLine("footer {margin-top: 10px; font-size: small; color: gray;}");
        result.AppendLine("</style>");
        result.AppendLine("</head>");

        result.AppendLine("");

        result.AppendLine("<body>");
        result.AppendLine("<h3>" + Resources.NotificationMailTitle + "</h3>");
        // The intro resource receives "<br/>" as its first format argument, which lets the text
        // place a line break.
        result.AppendLine("<p>" + string.Format(Resources.NotificationMailIntro, "<br/>") + "</p>");

        result.AppendLine(body);
        result.AppendLine("<footer>-- <br/>" + string.Format(Resources.NotificationMailSignature, "<a href=\"mailto:support@botservice.example?subject=E-Mail Notification Problem\">support@botservice.example</a>") + "</footer>");

        result.AppendLine("</body>");

        result.AppendLine("</html>");

        return result.ToString();
    }

    /// <summary>
    /// content goes between tbody tags unchanged, so it must consist of complete tr rows with four
    /// cells each, matching the header.
    /// </summary>
    public static string buildTable(string content)
    {
        var result = new StringBuilder();
        result.AppendLine("<table>");
        result.AppendLine("<thead>");
        result.AppendLine("<tr>");
        result.AppendLine("<th>" + Resources.DateTime + "</th>");
        result.AppendLine("<th>" + Resources.LogWeight + "</th>");
        result.AppendLine("<th>" + Resources.LogSource + "</th>");
        result.AppendLine("<th>" + Resources.LogEntry + "</th>");
        result.AppendLine("</tr>");
        result.AppendLine("</thead>");
        result.AppendLine("<tbody>");
        result.Append(content);
        result.AppendLine("</tbody>");
        result.AppendLine("</table>");

        return result.ToString();
    }
}

/// <summary>
/// Maps the lowercase JSON fields of the mail-information reply; the port arrives as a string.
/// </summary>
public struct MailCredentials
{
    [JsonPropertyName("blocked")]
    public bool Blocked { get; set; }

    [JsonPropertyName("host")]
    public string Host { get; set; }

    [JsonPropertyName("port")]
    public string Port { get; set; }

    [JsonPropertyName("user")]
    public string User { get; set; }

    [JsonPropertyName("password")]
    public string Password { get; set; }

    [JsonPropertyName("usertitle")]
    public string UserTitle { get; set; }
}
