using System;
using System.Threading;
using Torverex.Base.SingleInstance;
using Xunit;

namespace Sympholight.Tests.Start
{
    public class SingleInstanceTests
    {
        [Fact]
        public void ASecondStartHandsItsCommandLineToTheRunningOne()
        {
            string name = "SympholightTest" + Guid.NewGuid().ToString("N");
            using (var running = new SingleInstanceControl())
            using (var received = new ManualResetEventSlim())
            {
                string commandLine = null;
                running.NewCommandArgsReady += (sender, e) => { commandLine = e.Value; received.Set(); };
                Assert.True(running.RegisterInstance(name, new string[0]));

                Assert.False(new SingleInstanceControl().RegisterInstance(name, new[] { "/shows/my show.show" }));

                Assert.True(received.Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal("\"/shows/my show.show\"", commandLine);
            }

            // the running instance is gone: the next start runs
            using (var next = new SingleInstanceControl())
            {
                Assert.True(next.RegisterInstance(name, new string[0]));
            }
        }
    }
}
