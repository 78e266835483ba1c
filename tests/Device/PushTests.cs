/*
 * Covers push messaging on the phone. A pushed message shows as a notification, and tapping it
 * opens the solver. A refreshed messaging token goes with solution checks; that test builds its
 * own server, with a middleware that records each check request's firebaseKey before passing the
 * request on.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DaldeNex.ServiceContract;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MathPad.Tests.Device
{
    [Collection("Device")]
    public class PushTests
    {
        private readonly PhoneFixture _phones;

        public PushTests(PhoneFixture phones)
        {
            _phones = phones;
        }

        [Fact]
        public void Push_NotificationOpensMainScreen()
        {
            using (var phone = _phones.Start(_phones.NewDataDirectory()))
            {
                phone.Send("screen");
                phone.Send("back");
                Assert.Contains("notification: FCM Message: Your daily problem is ready\n", phone.Send("push Your daily problem is ready"));

                var main = phone.Send("tap notification");
                Assert.StartsWith("activity: MainActivity \"Solver\"", main);
                Assert.DoesNotContain("notification:", main);
            }
        }

        [Fact]
        public void Token_RefreshedTokenGoesWithSolutionChecks()
        {
            // A server of its own, that notes the messaging key of each solution check.
            var server = global::EduServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            var keys = new List<string>();
            server.Use(async (context, next) =>
            {
                if (context.Request.Path == "/api/mathproblems/check")
                {
                    // Buffering lets the body be read here and rewound to 0, so the endpoint can
                    // read it in full again.
                    context.Request.EnableBuffering();
                    keys.Add((string)JObject.Parse(await new StreamReader(context.Request.Body, leaveOpen: true).ReadToEndAsync())["firebaseKey"]);
                    context.Request.Body.Position = 0;
                }
                await next();
            });
            server.StartAsync().Wait();
            try
            {
                // Port 0 lets the server take a free port; the real address comes from Urls, with
                // one trailing slash added.
                var baseUrl = server.Urls.First().TrimEnd('/') + "/";
                var api = new DaldeNex.WebApi.Client.EduApi(baseUrl + "api/");
                // The user has to exist on this server for the phone's sign-in against it to pass.
                api.Register(new RegistrationDto { UserName = "pushuser", Email = "push@mail.test", Password = "secret", Culture = "en" });
                using (var phone = InboxTests.SignedIn(_phones, api, "pushuser", baseUrl))
                {
                    phone.Send("token refreshed-token");
                    phone.Send("menu nav_training");
                    phone.Send("key 12");
                    phone.Send("key 66");
                    // Exactly one check went out, and it carried the refreshed token.
                    Assert.Equal(new[] { "refreshed-token" }, keys);
                }
            }
            finally
            {
                // Stopping the server in finally frees its port even when an assertion fails.
                server.StopAsync().Wait();
            }
        }
    }
}
