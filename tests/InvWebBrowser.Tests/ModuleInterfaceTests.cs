/*
 * Checks two static members: WriteCERLog passes its message to the proxy set through
 * SetWebBrowserBridgeProxy, and Util.IsTurboBuild reads a Build.Config file that sits beside the
 * library.
 */
using System;
using System.IO;
using Autodesk.Inventor.WebBrowser;
using Xunit;

// The service and the caches are static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InvWebBrowser.Tests
{
    public class ModuleInterfaceTests
    {
        class RecordingBridgeProxy : IWebBrowserBridgeProxy
        {
            public string Message;

            public void WriteCERLog(string message)
            {
                Message = message;
            }
        }

        [Fact]
        public void WriteCERLogReachesTheBridgeProxy()
        {
            var proxy = new RecordingBridgeProxy();
            ModuleInterface.SetWebBrowserBridgeProxy(proxy);

            ModuleInterface.WriteCERLog("page failed");

            Assert.Equal("page failed", proxy.Message);
        }

        [Fact]
        public void IsTurboBuildReadsTheTypeLineOfBuildConfigInAnyCase()
        {
            // Build.Config is written next to the assembly that holds Util, and finally deletes it
            // so that no other test sees a turbo build.
            string config = Path.Combine(Path.GetDirectoryName(typeof(Util).Assembly.Location), "Build.Config");
            File.WriteAllLines(config, new[] { "Name=Test", "type=TURBO" });
            try
            {
                Assert.True(Util.IsTurboBuild);
            }
            finally
            {
                File.Delete(config);
            }
        }
    }
}
