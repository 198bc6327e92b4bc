using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using NewsServer;
using TorteTra.DeviceConsole;
using Xunit;

namespace TorteTra.Tests
{
    /// <summary>One news server stand-in for the whole run; the app reaches it as its HTTP proxy.</summary>
    public sealed class NewsPortalFixture : IDisposable
    {
        public NewsPortal Portal { get; } = NewsServerHost.Start();

        public NewsPortalFixture()
        {
            HttpClient.DefaultProxy = new WebProxy(Portal.ProxyUrl);
        }

        public void Dispose()
        {
            Portal.Dispose();
        }
    }

    [CollectionDefinition("phone")]
    public class PhoneCollection : ICollectionFixture<NewsPortalFixture>
    {
    }

    /// <summary>
    /// Each test drives the app as the stand-in device does, on a phone with a clean files folder.
    /// </summary>
    [Collection("phone")]
    public abstract class PhoneTest : IDisposable
    {
        protected readonly NewsPortal portal;
        protected readonly DeviceDriver device = new DeviceDriver();
        private readonly string dataDir = Path.Combine(Path.GetTempPath(), "tortetra-" + Guid.NewGuid().ToString("N"));

        protected PhoneTest(NewsPortalFixture fixture)
        {
            portal = fixture.Portal;
            portal.RecoverAll();
        }

        protected void launch(bool online = true)
        {
            device.Start(dataDir, false, online);
        }

        /// <summary>The app's process ends and starts again on the same files.</summary>
        protected void relaunch(bool online)
        {
            device.Stop();
            device.Start(dataDir, false, online);
        }

        protected string screen => device.Render();

        protected string[] lines => screen.Split('\n').Select(line => line.Trim()).ToArray();

        /// <summary>List rows start with "* " followed by the story's title.</summary>
        protected string[] rows => lines.Where(line => line.StartsWith("* ")).Select(line => line.Substring(2)).ToArray();

        public void Dispose()
        {
            device.Stop();
            portal.RecoverAll();
            Directory.Delete(dataDir, true);
        }
    }
}
