/*
 * Runs the back end end to end through WebApplicationFactory<Program>, which hosts Program in
 * memory with the test settings. One factory, and so one app with its singletons, is shared by
 * every test in the class. A test that needs a given discovery endpoint or display name therefore
 * sets it itself instead of relying on what another test left behind. Protected endpoints are
 * called with a token made by CreateClient; the token-free cases use the factory's client
 * directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Evvovik.Configuration.Web.Models;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Xunit;

namespace Evvovik.Configuration.Web.Tests
{
    /// <summary>
    /// Each job of the back end, through the program as Program joins it.
    /// </summary>
    public class ProgramTests : IClassFixture<WebApplicationFactory<Program>>
    {
        private readonly WebApplicationFactory<Program> _factory;

        public ProgramTests(WebApplicationFactory<Program> factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// Signs a token with the issuer and key that the app reads from its own settings, so the
        /// token passes validation. Passing a different signingKey gives a token the app must
        /// reject.
        /// </summary>
        private HttpClient CreateClient(string signingKey = null)
        {
            var configuration = _factory.Services.GetRequiredService<IConfiguration>();
            var token = new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
            {
                Issuer = configuration["Sts:Issuer"],
                Subject = new ClaimsIdentity(new[] { new Claim("sub", "tester") }),
                SigningCredentials = new SigningCredentials(
                    new SymmetricSecurityKey(Encoding.UTF8.GetBytes(signingKey ?? configuration["Sts:SigningKey"])), SecurityAlgorithms.HmacSha256)
            });
            // Redirects are not followed, so a test can see the redirect that 'configuration'
            // answers with.
            var client = _factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return client;
        }

        private static Task<HttpResponseMessage> PointDiscoveryAt(HttpClient client, string ip, int port)
        {
            return client.PostAsJsonAsync("api/v2/System/UpdateDiscoveryConfiguration", new { ip, port });
        }

        [Fact]
        public async Task Ping_AnswersOkWithoutToken()
        {
            // A client with no Authorization header still gets an answer from Ping.
            Assert.Equal("Ok", await _factory.CreateClient().GetStringAsync("api/v2/System/Ping"));
        }

        [Fact]
        public async Task ThrowException_Gives500_AndTheExceptionShowsInGetLogs()
        {
            var client = CreateClient();

            var response = await client.GetAsync("api/v2/System/ThrowException");
            // The exception is already logged when the request returns, so the GetLogs call that
            // follows includes it. The records returned leave out Debug and Verbose.
            var logs = await client.GetFromJsonAsync<List<Log>>("api/v2/System/GetLogs");

            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains(logs, l => l.Level == "Error" && l.Exception.StartsWith("System.Exception: Test-Exception thrown at"));
            Assert.DoesNotContain(logs, l => l.Level == "Debug" || l.Level == "Verbose");
        }

        [Fact]
        public async Task GetSystemInfo_GivesHostNameInterfacesAndTheSameFingerprint()
        {
            var client = CreateClient();

            var first = await client.GetFromJsonAsync<SystemInfo>("api/v2/System/GetSystemInfo");
            var second = await client.GetFromJsonAsync<SystemInfo>("api/v2/System/GetSystemInfo");

            Assert.Equal(Dns.GetHostName(), first.HostName);
            Assert.NotEmpty(first.NetworkInterfaces);
            Assert.Contains(".NET", first.DotNetVersion);
            Assert.False(string.IsNullOrEmpty(first.HardwareFingerprint));
            // Two reads give the same fingerprint, because HardwareFingerprint computes it lazily
            // once and is held as a singleton.
            Assert.Equal(first.HardwareFingerprint, second.HardwareFingerprint);
        }

        [Fact]
        public async Task GetUiPlugins_GivesThePluginsInSettings()
        {
            var plugins = await CreateClient().GetFromJsonAsync<List<MicroServiceInformation>>("api/v2/System/GetUiPlugins");

            // The test settings hold exactly one UI plugin, with this root component URL.
            Assert.Equal("configuration/app.js", Assert.Single(plugins).RootComponentUrl);
        }

        [Fact]
        public async Task LogFiles_AreListedWithTheirDate_AndOnlyListedFilesAreDownloaded()
        {
            var client = CreateClient();
            // This request is logged, so today's log file exists and contains 'Ping'.
            await client.GetAsync("api/v2/System/Ping");

            var logFile = Assert.Single(await client.GetFromJsonAsync<List<LogFile>>("api/v2/System/GetLogFiles"), f => f.Date == DateTime.Today);
            var download = await client.GetAsync("api/v2/System/DownloadLogFile?filename=" + logFile.FileName);

            Assert.Equal("text/plain", download.Content.Headers.ContentType.MediaType);
            Assert.Contains("Ping", await download.Content.ReadAsStringAsync());
            // A name that reaches outside the log directory and an empty name both give 404.
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("api/v2/System/DownloadLogFile?filename=../appsettings.json")).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("api/v2/System/DownloadLogFile?filename=")).StatusCode);
        }

        [Fact]
        public async Task GetDiscoveryNetworkInformation_GivesThisMachinesAddresses()
        {
            var information = await CreateClient().GetFromJsonAsync<DiscoveryNetworkInformation>("api/v2/System/GetDiscoveryNetworkInformation");

            // Loopback addresses are among those gathered from all interfaces.
            Assert.Contains("127.0.0.1", information.LocalAddresses);
        }

        [Fact]
        public async Task UpdateDiscoveryConfiguration_ChangesGetDiscoveryConfiguration()
        {
            var client = CreateClient();

            (await PointDiscoveryAt(client, "127.0.0.2", 4321)).EnsureSuccessStatusCode();
            // The change stays in the singleton, so the next read returns it.
            var configuration = await client.GetFromJsonAsync<DiscoveryConfiguration>("api/v2/System/GetDiscoveryConfiguration");

            Assert.Equal("127.0.0.2", configuration.IP);
            Assert.Equal(4321, configuration.Port);
        }

        [Fact]
        public async Task ChangeDisplayName_ChangesGetDisplayName()
        {
            var client = CreateClient();

            (await client.PostAsJsonAsync("api/v2/RegistrationClient/ChangeDisplayName", "Test name")).EnsureSuccessStatusCode();

            // The display name is posted as a bare JSON string.
            Assert.Equal("Test name", await client.GetFromJsonAsync<string>("api/v2/RegistrationClient/GetDisplayName"));
        }

        [Fact]
        public async Task Configuration_ServesTheEmbeddedUiFiles()
        {
            var client = CreateClient();

            // Without the slash the answer is a redirect to '/configuration/', which serves the
            // embedded index page that references app.js.
            var redirect = await client.GetAsync("configuration");
            var index = await client.GetAsync("configuration/");
            var app = await client.GetAsync("configuration/app.js");

            Assert.Equal("/configuration/", redirect.Headers.Location.OriginalString);
            Assert.Equal("text/html", index.Content.Headers.ContentType.MediaType);
            Assert.Contains("app.js", await index.Content.ReadAsStringAsync());
            Assert.Equal("text/javascript", app.Content.Headers.ContentType.MediaType);
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("configuration/unknown.js")).StatusCode);
        }

        [Fact]
        public async Task Configuration_WithDevelopmentDirectory_ServesItsFiles()
        {
            var directory = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(directory, "app.js"), "// development app.js");
            // A derived factory with its own app, started with the development directory set and
            // disposed at the end, so the shared app is left unchanged. Its client sends no token,
            // yet the file is served.
            using var factory = _factory.WithWebHostBuilder(b => b.UseSetting("ConfigurationWeb:DevelopmentDirectory", directory));
            var client = factory.CreateClient();

            var app = await client.GetAsync("configuration/app.js");

            Assert.Equal("// development app.js", await app.Content.ReadAsStringAsync());
            Assert.Equal("text/javascript", app.Content.Headers.ContentType.MediaType);
            // The directory has no index page, so the root gives 404.
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("configuration/")).StatusCode);
        }

        [Fact]
        public async Task ProtectedEndpoint_WithoutTokenOrWithAnotherKey_Gives401()
        {
            var withoutToken = await _factory.CreateClient().GetAsync("api/v2/System/GetSystemInfo");
            var withAnotherKey = await CreateClient("another signing key that is long enough for HS256").GetAsync("api/v2/System/GetSystemInfo");

            Assert.Equal(HttpStatusCode.Unauthorized, withoutToken.StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, withAnotherKey.StatusCode);
        }

        [Fact]
        public async Task GetAuthUrls_WithNoSrsAnswering_GivesAnEmptyList()
        {
            var client = CreateClient();
            // No SRS answers at this loopback port, so discovery yields no services and
            // GetAuthUrls returns an empty list rather than an error.
            await PointDiscoveryAt(client, "127.0.0.1", 9);

            Assert.Empty(await client.GetFromJsonAsync<List<Uri>>("api/v2/System/GetAuthUrls"));
        }

        [Fact]
        public async Task GetAuthUrls_ThroughTheStandIn_PrefersRunningOverRegisteredSts()
        {
            using var standIn = new WebApplicationFactory<StandIns.Program>();
            // Runs StandIns.Program on Kestrel at port 0, so a free port is picked, because the
            // back end reaches the SRS over real HTTP and not through the in-memory server.
            standIn.UseKestrel(0);
            standIn.StartServer();
            var address = new Uri(standIn.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var srs = new HttpClient { BaseAddress = address };
            var client = CreateClient();
            await PointDiscoveryAt(client, "127.0.0.1", address.Port);

            await srs.PostAsJsonAsync("api/v2/Registration/AuthenticationServices",
                new { running = false, registered = true, addresses = new[] { new { serverUrl = "http://127.0.0.1:5201/" } } });
            Assert.Equal(new[] { new Uri("http://127.0.0.1:5201/ids/") }, await client.GetFromJsonAsync<List<Uri>>("api/v2/System/GetAuthUrls"));

            await srs.PostAsJsonAsync("api/v2/Registration/AuthenticationServices",
                new { running = true, registered = true, addresses = new[] { new { serverUrl = "http://127.0.0.1:5202/" } } });
            // The SRS now lists both services, yet only the running one's URL is returned.
            Assert.Equal(new[] { new Uri("http://127.0.0.1:5202/ids/") }, await client.GetFromJsonAsync<List<Uri>>("api/v2/System/GetAuthUrls"));
        }
    }
}
