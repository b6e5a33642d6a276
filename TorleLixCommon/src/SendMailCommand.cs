/*
 * Builds the server command that sends a mail; names and texts go in the escape code.
 */
namespace TorleLix.Common;

public sealed record SendMailCommand(Player Receiver, string Subject, string Message)
    : Command("PlayerMessageSend", $"{Receiver.Name.GetSFEncString()}/{Subject.GetSFEncString()}/{Message.GetSFEncString()}");
