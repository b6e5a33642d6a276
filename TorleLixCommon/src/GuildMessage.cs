/*
 * One line of a guild's chat: when it was written (on the server's clock, which stays the same from
 * answer to answer), by whom, and the text. Stored as JSON in the database
 * (ISqliteDao.Save/LoadGuildMessages); two lines with the same values are the same line.
 */
namespace TorleLix.Common;

public record GuildMessage(DateTime Time, string Sender, string Text);
