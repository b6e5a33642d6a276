/*
 * Theme of the running event tasks, as the server codes it.
 */
namespace TorleLix.Common;

public enum EventTaskTheme
{
}
