/*
 * Kind of front end hosting BaseProgram. Only the WinForm front end may show update notices in
 * its own windows; the console front end reports them in the log.
 */
namespace TorleLix.Common;

public enum AppType
{
    WinForm,
    Console
}
