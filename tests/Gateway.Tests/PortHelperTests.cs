/*
 * Checks that piPortHelper resets one port, picked by its name or by its full instance id, as a
 * disable and then an enable of that one id. The port list and the log path reach the stub through
 * environment variables, and the test reads back the log the stub writes.
 */
using System;
using System.IO;
using bralaVo;
using Xunit;

namespace Gateway.Tests
{
    /// <summary>
    /// piPortHelper against stubs/setupapi, which the program's config maps setupapi.dll to.
    /// </summary>
    public class PortHelperTests
    {
        [Fact]
        public void ResetByNameDisablesThenEnablesThatPortOnly()
        {
            string log = Path.Combine(Path.GetTempPath(), "setupapi-" + Guid.NewGuid() + ".log");
            Environment.SetEnvironmentVariable("SETUPAPI_PORTS", @"ACPI\PNP0501\COM1;FTDIBUS\VID_0403+PID_6001+A5XK3RJT\COM2");
            Environment.SetEnvironmentVariable("SETUPAPI_LOG", log);

            // COM2's id is longer than the first port's
            Assert.True(piPortHelper.TryResetPortByName("COM2"));
            Assert.Equal(new[] { @"disable FTDIBUS\VID_0403+PID_6001+A5XK3RJT\COM2", @"enable FTDIBUS\VID_0403+PID_6001+A5XK3RJT\COM2" }, File.ReadAllLines(log));

            // Unknown names and ids return false and log nothing, so the two COM1 lines bring the
            // log to four lines.
            Assert.False(piPortHelper.TryResetPortByName("COM9"));
            Assert.False(piPortHelper.TryResetPortByInstanceId(@"USB\VID_0403\COM9"));
            Assert.True(piPortHelper.TryResetPortByInstanceId(@"ACPI\PNP0501\COM1"));
            Assert.Equal(4, File.ReadAllLines(log).Length);
            Assert.Equal(@"enable ACPI\PNP0501\COM1", File.ReadAllLines(log)[3]);
        }
    }
}
