/*
 * Holder for once-only jobs of an account. The tasker only exists so that every account holds
 * one; no once-only job is run by this version.
 */
namespace TorleLix.Common;

public class SingleTimeTasker(Account a) : Tasker(a)
{
    protected override LogSource LogSource => LogSource.Core;
}
