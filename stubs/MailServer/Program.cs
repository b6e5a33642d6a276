/*
 * Stand-in for the mail server, which can't be had here: enough SMTP for .NET's SmtpClient, with
 * STARTTLS and AUTH LOGIN/PLAIN against one user and password. Each mail it receives is written as a
 * file "<time>_<n>.eml" into the mail folder. The TLS certificate is a self-signed one for 127.0.0.1,
 * made on the first start as cert.pem and key.pem in the mail folder; a client trusts it through
 * SSL_CERT_FILE=<mail folder>/cert.pem.
 * Usage: dotnet run --project stubs/MailServer -- <port> <mail folder> <user> <password>
 */
using System.Net;
using System.Net.Security;
using System.Security.Authentication;
using System.Net.Sockets;
using System.Text;

// Runs a loopback-only SMTP listener that serves each connection on its own task. Each connection
// is a line-by-line command loop: STARTTLS swaps the stream, reader and writer for TLS ones, AUTH
// sets the flag that MAIL and DATA check, and DATA writes the dot-terminated body to a numbered
// file in the mail folder.
var port = int.Parse(args[0]);
var folder = Directory.CreateDirectory(args[1]).FullName;
var user = args[2];
var password = args[3];
var certificate = SelfSignedCertificate.Load(folder);
var count = 0;

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SMTP stand-in on 127.0.0.1:{port}, mails in {folder}");
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => Serve(client));
}

async Task Serve(TcpClient client)
{
    using var _ = client;
    Stream stream = client.GetStream();
    var reader = new StreamReader(stream, Encoding.ASCII);
    var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
    var authenticated = false;
    var secure = false;
    var recipients = new List<string>();
    await writer.WriteLineAsync("220 127.0.0.1 ESMTP stand-in");
    try
    {
        while (await reader.ReadLineAsync() is { } line)
        {
            var verb = line.Split(' ')[0].ToUpperInvariant();
            switch (verb)
            {
                case "EHLO":
                case "HELO":
                    await writer.WriteLineAsync("250-127.0.0.1");
                    await writer.WriteLineAsync(secure ? "250-AUTH LOGIN PLAIN" : "250-STARTTLS");
                    await writer.WriteLineAsync("250 8BITMIME");
                    break;
                case "STARTTLS":
                    await writer.WriteLineAsync("220 Ready to start TLS");
                    var ssl = new SslStream(stream);
                    await ssl.AuthenticateAsServerAsync(certificate);
                    stream = ssl;
                    reader = new StreamReader(stream, Encoding.ASCII);
                    writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                    secure = true;
                    break;
                case "AUTH":
                    authenticated = await Authenticate(line, reader, writer);
                    await writer.WriteLineAsync(authenticated ? "235 Authentication successful" : "535 Authentication failed");
                    break;
                case "MAIL":
                    recipients.Clear();
                    await writer.WriteLineAsync(authenticated ? "250 OK" : "530 Authentication required");
                    break;
                // RCPT is accepted here in any state, even before MAIL or AUTH, whereas SMTP
                // servers answer 503 to RCPT given before MAIL.
                case "RCPT":
                    recipients.Add(line[(line.IndexOf(':') + 1)..].Trim());
                    await writer.WriteLineAsync("250 OK");
                    break;
                case "DATA":
                    if (!authenticated || recipients.Count == 0)
                    {
                        await writer.WriteLineAsync("503 Bad sequence of commands");
                        break;
                    }
                    await writer.WriteLineAsync("354 End data with <CR><LF>.<CR><LF>");
                    var mail = new StringBuilder();
                    while (await reader.ReadLineAsync() is { } dataLine && dataLine != ".")
                    {
                        mail.AppendLine(dataLine.StartsWith("..") ? dataLine[1..] : dataLine);
                    }
                    var name = $"{DateTime.Now:yyyyMMdd_HHmmss}_{Interlocked.Increment(ref count)}.eml";
                    await File.WriteAllTextAsync(Path.Combine(folder, name), $"X-Recipients: {string.Join(", ", recipients)}\r\n{mail}");
                    Console.WriteLine($"Mail for {string.Join(", ", recipients)} saved as {name}");
                    await writer.WriteLineAsync("250 OK");
                    break;
                case "RSET":
                case "NOOP":
                    await writer.WriteLineAsync("250 OK");
                    break;
                case "QUIT":
                    await writer.WriteLineAsync("221 Bye");
                    return;
                default:
                    await writer.WriteLineAsync("502 Command not implemented");
                    break;
            }
        }
    }
    catch (Exception e) when (e is IOException or AuthenticationException)
    {
        Console.WriteLine("Connection ended: " + e.Message);
    }
}

async Task<bool> Authenticate(string line, StreamReader reader, StreamWriter writer)
{
    var parts = line.Split(' ');
    string Decode(string text) => Encoding.UTF8.GetString(Convert.FromBase64String(text));
    if (parts.Length > 1 && parts[1].Equals("PLAIN", StringComparison.OrdinalIgnoreCase))
    {
        if (parts.Length < 3)
        {
            await writer.WriteLineAsync("334 ");
        }
        var fields = Decode(parts.Length > 2 ? parts[2] : await reader.ReadLineAsync() ?? "").Split('\0');
        return fields.Length == 3 && fields[1] == user && fields[2] == password;
    }

    // .NET's SmtpClient sends the user name with the command: "AUTH LOGIN <user>".
    if (parts.Length < 3)
    {
        await writer.WriteLineAsync("334 " + Convert.ToBase64String(Encoding.ASCII.GetBytes("Username:")));
    }
    var name = Decode(parts.Length > 2 ? parts[2] : await reader.ReadLineAsync() ?? "");
    await writer.WriteLineAsync("334 " + Convert.ToBase64String(Encoding.ASCII.GetBytes("Password:")));
    return name == user && Decode(await reader.ReadLineAsync() ?? "") == password;
}
