/*
 * Runs AccessHEATApi calls against an in-process HeatServer.Server on a free loopback port, with
 * the static Settings filled in the way a sign-in leaves them. xUnit builds a new instance for
 * each test, so every test gets its own server. Dispose stops that server and puts back the
 * configuration system captured when the instance was created. Results are compared with fixed
 * arrays, so their order matters as well as their content.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using WelneLia.Helpers;
using Xunit;

namespace WelneLia.Tests
{
    /// <summary>
    /// The web service calls, made through the service desk stand-in as the sign-in window and
    /// the pages after it make them.
    /// </summary>
    public class HeatApiTests : IDisposable
    {
        readonly HeatServer.Server server;
        readonly string tenant;
        /// <summary>
        /// The static ConfigSystem is set before any instance exists, so this reads the program's
        /// own configuration system before this test makes any web service call.
        /// </summary>
        readonly object configSystem = ConfigSystem.GetValue(null);

        /// <summary>
        /// Under Mono the first web service call swaps in System.Web's configuration system, which
        /// reads no appSettings outside a web site; Dispose puts the program's own back.
        /// </summary>
        static readonly FieldInfo ConfigSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);

        public HeatApiTests()
        {
            // Port 0 makes the system pick a free port. The probe is stopped only to learn that
            // number, which the server then binds.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            tenant = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new HeatServer.Server("http://" + tenant + "/");
            server.Start();

            // The service path comes from appSettings and is read here, before any call swaps the
            // configuration system.
            Settings.HeatUrl = "http://" + tenant + ConfigurationManager.AppSettings["HEATServiceExt"];
            Settings.HeatUserName = "admin";
            Settings.HeatPassword = "StandIn#2026";
            Settings.HeatTenantID = tenant;
        }

        public void Dispose()
        {
            server.Dispose();
            ConfigSystem.SetValue(null, configSystem);
        }

        [Fact]
        public void SignInSetsTheSessionKeyAndAWrongPasswordFails()
        {
            // The key is cleared first, so the assertion after the call proves that LoginCheck set
            // it.
            Settings.HeatSessionKey = null;
            Assert.True(new AccessHEATApi().LoginCheck(Settings.HeatUrl, "admin", "StandIn#2026", tenant));
            Assert.False(string.IsNullOrEmpty(Settings.HeatSessionKey));

            // A wrong password still fails after a successful sign-in in the same test.
            Assert.False(new AccessHEATApi().LoginCheck(Settings.HeatUrl, "admin", "wrong", tenant));
        }

        [Fact]
        public void EmployeeFieldNamesComeBack()
        {
            Assert.Equal(new[] { "LoginID", "PrimaryEmail", "FirstName", "LastName", "Department", "Manager" }, new AccessHEATApi().GetHeatEmployeeAttribs());
        }

        [Fact]
        public void RolesComeBackAsIdAndDisplayName()
        {
            var roles = new AccessHEATApi().GetRoleList().Select(r => r.Value + "=" + r.Text);

            Assert.Equal(new[] { "ServiceDeskAnalyst=Service Desk Analyst", "SelfService=Self Service" }, roles);
        }

        [Fact]
        public void IntegrationNamesFollowSelectInNameOrder()
        {
            // "Select" comes first, then the names in ascending order.
            Assert.Equal(new[] { "Select", "Asset Import", "Employee Import", "Employee Removal" }, new AccessHEATApi().GetHeatIntegrationNames());
        }

        [Fact]
        public void SchedulingAnIntegrationNowSucceedsOnlyForAKnownName()
        {
            var known = new AccessHEATApi().HeatIntegrationScheduleNow("Employee Import");
            Assert.Equal("Success", known.status);
            Assert.Null(known.exceptionReason);

            var unknown = new AccessHEATApi().HeatIntegrationScheduleNow("Nightly Import");
            Assert.Equal("Failed", unknown.status);
            // For an unknown name, the failure reason has to include the name that was asked for.
            Assert.Contains("Nightly Import", unknown.exceptionReason);
        }
    }
}
