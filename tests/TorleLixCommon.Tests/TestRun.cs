using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestFramework("TorleLix.Tests.TestRun", "TorleLixCommon.Tests")]

namespace TorleLix.Tests;

/// <summary>
/// xunit's own framework, which also ends the processes that live as long as the test run
/// (Processes.InProcessHost) when the run ends: the test host is killed from outside, so its
/// ProcessExit never comes.
/// </summary>
public sealed class TestRun : XunitTestFramework
{
    public TestRun(IMessageSink sink) : base(sink)
    {
        DisposalTracker.Add(Processes.Host);
    }
}
