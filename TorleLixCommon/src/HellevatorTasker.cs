/*
 * Hellevator side of an account. The tasker only exists so that every account holds one; no
 * Hellevator job is run by this version.
 */
namespace TorleLix.Common;

public class HellevatorTasker(Account a) : Tasker(a)
{
    protected override LogSource LogSource => LogSource.Core;
}
