/*
 * Checks the service helpers against a text file named by WINAPI_SERVICES, which holds one line
 * per service with its name, state and start mode. Start and stop throw Win32Exception with a
 * native error code when the request is refused. Queries about a service that isn't listed return
 * 0, -1 or false instead of throwing.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.ServiceProcess;
using Solbetec.Win32API;
using Xunit;

namespace LDRConfigurator.Tests
{
    public class ServicesTests
    {
        [Fact]
        public void RefusalsThrowOnlyFromStartAndStopWhileQueriesOfAMissingServiceDoNot()
        {
            // A new file name for each run keeps runs apart.
            string file = Path.Combine(Path.GetTempPath(), "ldr-services-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("WINAPI_SERVICES", file);
            File.WriteAllText(file, "DranolinLDR stopped disabled\n");

            Assert.Equal(1058, Assert.Throws<Win32Exception>(() => Services.StartService(".", "DranolinLDR")).NativeErrorCode);
            Assert.Equal(1062, Assert.Throws<Win32Exception>(() => Services.StopService(".", "DranolinLDR")).NativeErrorCode);
            Assert.Equal(1722, Assert.Throws<Win32Exception>(() => Services.StartService("replica1", "DranolinLDR")).NativeErrorCode);
            // Setting Manual lets the start succeed, and the file then records the mode as demand.
            Assert.True(Services.setServiceStartMode(".", "DranolinLDR", ServiceStartMode.Manual));
            Services.StartService(".", "DranolinLDR");
            Assert.True(Services.WaitForServiceStatus(".", "DranolinLDR", ServiceControllerStatus.Running, 1));
            Assert.Equal("DranolinLDR running demand", File.ReadAllText(file).Trim());

            Assert.Equal((ServiceControllerStatus)0, Services.getServiceStatus(".", "Missing"));
            Assert.Equal((ServiceStartMode)(-1), Services.getServiceStartMode(".", "Missing"));
            Assert.False(Services.setServiceStartMode(".", "Missing", ServiceStartMode.Automatic));
            Assert.False(Services.WaitForServiceStatus(".", "Missing", ServiceControllerStatus.Running, 0));
            File.Delete(file);
        }
    }
}
