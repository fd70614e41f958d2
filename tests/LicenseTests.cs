/*
 * Each test instance starts its own StubServer on a fresh loopback port and disposes it
 * afterwards, so accounts and OTP codes kept in one test never reach another. The sign-up path
 * reads the code straight from the server with KeptOtp, because the stub only prints it to the
 * console. Each result is judged by the answer's title, SUCCESS or FAILED, and after verify also
 * by the licence data it carries.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using LicenseServer;
using ObsaTra;
using ObsaTra.Models;
using Xunit;

namespace ObsaTra.Tests
{
    /// <summary>
    /// LicenseClient against the licence server stand-in, as the sign-up, registration and login
    /// call it.
    /// </summary>
    public class LicenseTests : IDisposable
    {
        private readonly StubServer server = new StubServer();
        private readonly string url = "http://localhost:" + FreePort() + "/";

        public LicenseTests()
        {
            server.Start(url);
        }

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// Binding to port 0 lets the system pick an unused port. The probe stops at once, so the
        /// port is free again, either for the server or, in NoServerGivesError, with nothing
        /// listening on it.
        /// </summary>
        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public async Task AccountPath()
        {
            string email = "ann@example.com";
            Response<object> resp = await LicenseClient.PostRequest(new Json { Name = "Ann Lee", Email = email }, "api/otp", url);
            Assert.Equal("SUCCESS", resp.title);
            // Value throws if the otp request kept no code for this email, which fails the test at
            // this line.
            int code = server.KeptOtp(email).Value;

            // An Otp of 0 can never match, because the stub draws codes from 100000 to 999999, so
            // this first sign-up is refused.
            Json signup = new Json { Name = "Ann Lee", Email = email, Password = "x", Otp = 0, MachineId = "M1", Type = "Trial" };
            resp = await LicenseClient.PostRequest(signup, "api/signup", url);
            Assert.Equal("FAILED", resp.title);

            signup.Otp = code;
            resp = await LicenseClient.PostRequest(signup, "api/signup", url);
            Assert.Equal("SUCCESS", resp.title);

            // This password differs from the one used at sign-up. The stub's verify checks only
            // that an account exists for the email.
            resp = await LicenseClient.PostRequest(new Json { Email = email, Password = "Secret!1", MachineId = "M1", AppRelease = "1.0" }, "api/verify", url);
            Assert.Equal("SUCCESS", resp.title);
            Assert.False(resp.LicenseInfo.Registered);
            Assert.Equal("Trial", resp.LicenseInfo.AppVariant);

            resp = await LicenseClient.PostRequest(new Json { Email = email, KeyId = "ANY-KEY", MachineId = "M1" }, "api/activate", url);
            Assert.Equal("FAILED", resp.title);
        }

        [Fact]
        public async Task VerifyWithoutAccountIsRefused()
        {
            Response<object> resp = await LicenseClient.PostRequest(new Json { Email = "nobody@example.com", Password = "p" }, "api/verify", url);
            Assert.Equal("FAILED", resp.title);
            Assert.Null(resp.LicenseInfo);
        }

        [Fact]
        public async Task Contact()
        {
            Response<object> resp = await LicenseClient.PostRequest(new Json { Email = "ann@example.com", Type = "Issue", Message = "Hello" }, "api/contact", url);
            Assert.Equal("SUCCESS", resp.title);
            // Without a Message, the stub's contact route refuses the request.
            resp = await LicenseClient.PostRequest(new Json { Email = "ann@example.com", Type = "Issue" }, "api/contact", url);
            Assert.Equal("FAILED", resp.title);
        }

        [Fact]
        public async Task NoServerGivesError()
        {
            // No server listens on this fresh port. The test expects PostRequest to return an
            // answer whose title contains Error rather than throw.
            Response<object> resp = await LicenseClient.PostRequest(new Json { Email = "ann@example.com" }, "api/otp", "http://localhost:" + FreePort() + "/");
            Assert.Contains("Error", resp.title);
        }
    }
}
