/*
 * Checks how Settings lays out settings.txt and how BoostApiService.CallPluginAsync turns each
 * kind of reply into a result or an exception, against the server process that StandIn runs for
 * the "StandIn" collection. Both tests write the one settings file. After each save they reset the
 * service with BoostApiService.Reset, through UseSettings or directly, before calling it again.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace TalraVan.Tests
{
    /// <summary>
    /// The rules that every job rests on: the settings file and the service's calls.
    /// </summary>
    [Collection("StandIn")]
    public class RuleTests
    {
        /// <summary>
        /// xUnit builds one collection fixture per collection, so both tests talk to the same
        /// server process and share one settings folder.
        /// </summary>
        private readonly StandIn standIn;

        public RuleTests(StandIn standIn)
        {
            this.standIn = standIn;
        }

        [Fact]
        public void Settings_file_holds_api_id_then_user_id_then_an_optional_endpoint()
        {
            Settings.Save(new SettingsData { ApiID = "api", UserID = "user", Endpoint = standIn.Endpoint });
            Assert.Equal(new[] { "api", "user", standIn.Endpoint }, File.ReadAllLines(standIn.SettingsPath));
            Assert.Equal(standIn.Endpoint, Settings.Load().Endpoint);

            // With only two lines the optional third is absent, so Load must fall back to
            // Settings.BOOSTAPI_URL for the endpoint.
            File.WriteAllLines(standIn.SettingsPath, new[] { "api", "user" });
            var loaded = Settings.Load();
            Assert.Equal("api", loaded.ApiID);
            Assert.Equal("user", loaded.UserID);
            Assert.Equal(Settings.BOOSTAPI_URL, loaded.Endpoint);
        }

        [Fact]
        public async Task CallPluginAsync_sends_basic_credentials_and_reports_each_failure()
        {
            // The stand-in accepts only "Basic " + Base64("UserID:ApiID").
            standIn.UseSettings(StandIn.ApiId);
            Assert.Contains("Harbour Floors Ltd", await BoostApiService.CallPluginAsync(HttpMethod.Get, "plugin/verify"));

            // ThrowsAsync requires exactly Exception, not a subtype, so each failure kind is told
            // apart by its message or its inner exception.
            var unsupported = await Assert.ThrowsAsync<Exception>(() => BoostApiService.CallPluginAsync(HttpMethod.Get, "plugin/no-such-feature"));
            Assert.Equal("Plug-in does not support this feature", unsupported.Message);

            standIn.UseSettings("wrong");
            var refused = await Assert.ThrowsAsync<Exception>(() => BoostApiService.CallPluginAsync(HttpMethod.Get, "plugin/verify"));
            Assert.Equal("The User ID or API ID is not valid.", refused.Message);

            // The port from FreePort is released as soon as FreePort returns, so no server answers
            // there. The connection failure must arrive as an Exception whose InnerException is an
            // HttpRequestException.
            Settings.Save(new SettingsData { Endpoint = "http://127.0.0.1:" + StandIn.FreePort() + "/" });
            BoostApiService.Reset();
            var unreachable = await Assert.ThrowsAsync<Exception>(() => BoostApiService.CallPluginAsync(HttpMethod.Get, "plugin/verify"));
            Assert.IsType<HttpRequestException>(unreachable.InnerException);
        }
    }
}
