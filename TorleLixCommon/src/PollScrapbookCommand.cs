/*
 * Builds the server command that asks for the scrapbook contents.
 */
namespace TorleLix.Common;

public sealed record PollScrapbookCommand() : Command("PlayerPollScrapbook");
