using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

// The program's state is static (CommonConst, the cache, one SQLite file), so test collections run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenbeZo.Tests
{
    /// <summary>
    /// The platform server stand-in on a free 127.0.0.1 port, shared by the tests of a collection.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public PlatformServer.Server Server { get; private set; }

        public string Url { get; private set; }

        public ServerFixture()
        {
            int port = FreePort();
            Server = new PlatformServer.Server(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"), port);
            Url = "http://127.0.0.1:" + port;
        }

        /// <summary>
        /// A 127.0.0.1 port nothing listens on.
        /// </summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
