using System;
using System.Threading;
using Xunit;

namespace Belrino.Tests.Services
{
    public class TimeHelperTests
    {
        [Fact]
        public void SystemTicksAdvanceWithRealTime()
        {
            long before = TimeHelper.GetCurrentSystemTicks();
            Thread.Sleep(50);
            long elapsed = TimeHelper.GetCurrentSystemTicks() - before;

            Assert.InRange(elapsed, 45 * TimeSpan.TicksPerMillisecond, 5000 * TimeSpan.TicksPerMillisecond);
        }
    }
}
