using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Magister.Tests
{
    // The stand-in phone the tests run the app on: the replacement server on a loopback port, the device's
    // proxy pointing at it (as the host sets it), and a fresh app data folder.
    public sealed class Phone : IDisposable
    {
        private readonly WebApplication server;

        public Phone()
        {
            // Loaded once per collection. All tests share this data and change it, so a test that
            // alters a record puts it back.
            Magister.StubServer.Db.Load(Path.Combine(AppContext.BaseDirectory, "data.json"));
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            // Port 0 lets the system pick a free port. The real address is read from Urls after
            // start.
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            server = builder.Build();
            Magister.StubServer.Program.Build(server);
            server.StartAsync().GetAwaiter().GetResult();
            var address = new Uri(server.Urls.First());
            // Set before any AppOnPhone reads these properties for its browser and traffic.
            Java.Lang.JavaSystem.SetProperty("http.proxyHost", address.Host);
            Java.Lang.JavaSystem.SetProperty("http.proxyPort", address.Port.ToString());
            // The default data folder until an AppOnPhone sets its own.
            Plugins.PhoneState.AppDataDirectory = Directory.CreateTempSubdirectory("magister-tests").FullName;
        }

        public void Dispose() => server.StopAsync().GetAwaiter().GetResult();

        // The server's records of a kind, read between two requests (the server changes them while it answers).
        public static System.Collections.Generic.List<System.Text.Json.Nodes.JsonObject> All(string name)
        {
            // Holding the gate keeps the read from interleaving with a request that changes the
            // records. ToList copies the records before the gate is released.
            Magister.StubServer.Program.Gate.Wait();
            try { return Magister.StubServer.Db.All(name).ToList(); }
            finally { Magister.StubServer.Program.Gate.Release(); }
        }
    }

    [CollectionDefinition("phone")]
    public class PhoneCollection : ICollectionFixture<Phone> { }
}
