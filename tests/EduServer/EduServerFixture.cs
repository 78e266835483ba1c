using System;
using System.Linq;
using DaldeNex.ServiceContract;
using DaldeNex.WebApi.Client;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace MathPad.Tests.EduServer
{
    /// <summary>
    /// The backend stand-in started inside the test run on a free loopback port.
    /// </summary>
    public sealed class EduServerFixture : IDisposable
    {
        private readonly WebApplication _app;

        public EduServerFixture()
        {
            _app = global::EduServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            _app.StartAsync().Wait();
            BaseUrl = _app.Urls.First().TrimEnd('/') + "/";
        }

        public string BaseUrl { get; }

        public string TokenUrl => BaseUrl + "token";

        /// <summary>
        /// The version that /api/version answers; null gives back "5.0".
        /// </summary>
        public void SetApiVersion(string version)
        {
            _app.Configuration["ApiVersion"] = version;
        }

        /// <summary>
        /// The server's data, to see what the app sent.
        /// </summary>
        internal global::EduServer.Store Store => (global::EduServer.Store)_app.Services.GetService(typeof(global::EduServer.Store));

        public EduApi NewApi()
        {
            return new EduApi(BaseUrl + "api/");
        }

        /// <summary>
        /// A newly registered user, signed in.
        /// </summary>
        public EduApi SignedIn(out string userName)
        {
            userName = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
            EduApi api = NewApi();
            api.Register(new RegistrationDto { UserName = userName, Email = userName + "@mail.test", Password = "secret", Culture = "en" });
            Assert.True(api.Login(TokenUrl, userName, "secret"));
            return api;
        }

        public void Dispose()
        {
            _app.StopAsync().Wait();
        }
    }

    [CollectionDefinition("EduServer")]
    public class EduServerCollection : ICollectionFixture<EduServerFixture>
    {
    }
}
