// Stand-in for the app's backend: serves every endpoint that 003's EduApi calls, on 127.0.0.1, with data in memory.
// Start: dotnet run --project stubs/EduServer --urls http://127.0.0.1:5080
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DaldeNex.ServiceContract;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace EduServer
{
    /// <summary>
    /// Builds a small HTTP backend that keeps all its data in memory, using ASP.NET Core minimal
    /// APIs. A single Store is registered as a singleton, and every endpoint except the version and
    /// examples routes works on it. Request bodies are read as JSON with Newtonsoft.Json before any
    /// lock is taken, and every answer is JSON; a refusal carries its text in a Message field.
    /// Sign-in and registration issue bearer tokens that map to users in the store. Authorized
    /// routes find the caller from the Authorization header and run under the store's lock, so
    /// their handlers change users, problems and chats one at a time.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// Builds the server with a fresh store; without --urls it listens on http://127.0.0.1:5080.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            if (builder.Configuration["urls"] == null)
            {
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            }
            // The store is a service too, so that tests can read what the app sent.
            var store = new Store();
            builder.Services.AddSingleton(store);
            WebApplication app = builder.Build();
            MapAccounts(app, store);
            MapMathProblems(app, store);
            MapChats(app, store);
            return app;
        }

        static async Task<T> Body<T>(HttpContext context)
        {
            using (var reader = new StreamReader(context.Request.Body))
            {
                return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
            }
        }

        static IResult Json(object value)
        {
            return Results.Content(JsonConvert.SerializeObject(value), "application/json");
        }

        /// <summary>
        /// A refused request: EduApi reads the Message field into WebApiProxyResponseException.Content.
        /// </summary>
        static IResult Error(int status, string message)
        {
            return Results.Content(JsonConvert.SerializeObject(new { Message = message }), "application/json", null, status);
        }

        /// <summary>
        /// The user of the "Authorization: SCHEME TOKEN" header, or null.
        /// </summary>
        static User Caller(Store store, HttpContext context)
        {
            string header = context.Request.Headers.Authorization;
            int space = header == null ? -1 : header.IndexOf(' ');
            if (space < 0)
            {
                return null;
            }
            store.Tokens.TryGetValue(header.Substring(space + 1).Trim(), out User user);
            return user;
        }

        /// <summary>
        /// Runs the handler under the store's lock for a signed-in caller; others get 401.
        /// </summary>
        static IResult Authorized(Store store, HttpContext context, Func<User, IResult> handler)
        {
            lock (store.Lock)
            {
                User user = Caller(store, context);
                return user == null ? Error(401, "Authorization has been denied for this request.") : handler(user);
            }
        }

        static void MapAccounts(WebApplication app, Store store)
        {
            // "5.0" unless the setting ApiVersion says otherwise (a test sets it for the update-required dialog).
            app.MapGet("/api/version", () => Json(app.Configuration["ApiVersion"] ?? "5.0"));

            app.MapPost("/token", async (HttpContext context) =>
            {
                var credentials = await Body<CredentialsDto>(context);
                lock (store.Lock)
                {
                    User user = store.FindUser(credentials?.UserName);
                    if (user == null || user.Password == null || user.Password != credentials.Password)
                    {
                        return Error(400, "The user name or password is incorrect.");
                    }
                    return Json(new { access_token = store.IssueToken(user), token_type = "bearer" });
                }
            });

            app.MapPost("/api/account/register", async (HttpContext context) =>
            {
                var registration = await Body<RegistrationDto>(context);
                lock (store.Lock)
                {
                    if (string.IsNullOrWhiteSpace(registration?.UserName) || string.IsNullOrEmpty(registration.Password))
                    {
                        return Error(400, "The user name and the password are required.");
                    }
                    if (store.FindUser(registration.UserName) != null)
                    {
                        return Error(400, "The name " + registration.UserName + " is already taken.");
                    }
                    var user = new User
                    {
                        UserName = registration.UserName,
                        Email = registration.Email,
                        Culture = registration.Culture,
                        Password = registration.Password,
                        HasRegistered = true
                    };
                    store.Users.Add(user);
                    store.AddWelcomeChat(user);
                    return Results.Ok();
                }
            });

            app.MapGet("/api/account/userinfo", (HttpContext context) => Authorized(store, context, user =>
                Json(new UserInfoDto { Username = user.UserName, Email = user.Email, Culture = user.Culture, HasRegistered = user.HasRegistered })));

            // The external provider's stand-in: it signs in at once, as a user named after the provider, and sends the
            // browser on to redirect_uri with the token in the fragment.
            app.MapGet("/api/account/externallogin", (HttpContext context) =>
            {
                string provider = context.Request.Query["provider"];
                string redirectUri = context.Request.Query["redirect_uri"];
                if (string.IsNullOrEmpty(provider) || string.IsNullOrEmpty(redirectUri))
                {
                    return Error(400, "provider and redirect_uri are required.");
                }
                lock (store.Lock)
                {
                    User user = store.Users.FirstOrDefault(u => u.Provider == provider);
                    if (user == null)
                    {
                        user = new User { UserName = provider, Provider = provider };
                        store.Users.Add(user);
                    }
                    return Results.Redirect(redirectUri + "#access_token=" + store.IssueToken(user) + "&token_type=bearer");
                }
            });

            app.MapPost("/api/account/registerexternal", async (HttpContext context) =>
            {
                var registration = await Body<ExternalRegistrationDto>(context);
                return Authorized(store, context, user =>
                {
                    User other = store.FindUser(registration?.UserName);
                    if (other != null && other != user)
                    {
                        return Error(400, "The name " + registration.UserName + " is already taken.");
                    }
                    if (!user.HasRegistered)
                    {
                        user.HasRegistered = true;
                        store.AddWelcomeChat(user);
                    }
                    user.UserName = registration.UserName;
                    user.Email = registration.Email;
                    user.Culture = registration.Culture;
                    return Results.Ok();
                });
            });

            app.MapGet("/api/avatar/mini", (HttpContext context) => Authorized(store, context, user =>
                Results.Bytes(user.Avatar ?? new byte[0], "image/jpeg")));

            app.MapPost("/api/avatar/upload", async (HttpContext context) =>
            {
                IFormCollection form = await context.Request.ReadFormAsync();
                IFormFile file = form.Files["file"];
                var bytes = new MemoryStream();
                if (file != null)
                {
                    await file.CopyToAsync(bytes);
                }
                return Authorized(store, context, user =>
                {
                    if (bytes.Length == 0)
                    {
                        return Error(400, "The file is missing.");
                    }
                    user.Avatar = bytes.ToArray();
                    return Results.Ok();
                });
            });

            app.MapDelete("/api/avatar", (HttpContext context) => Authorized(store, context, user =>
            {
                user.Avatar = null;
                return Results.Ok();
            }));

            app.MapPost("/api/feedbacks", async (HttpContext context) =>
            {
                var feedback = await Body<FeedbackDto>(context);
                lock (store.Lock)
                {
                    store.Feedbacks.Add(feedback);
                }
                return Results.Ok();
            });
        }

        static void MapMathProblems(WebApplication app, Store store)
        {
            app.MapPost("/api/mathproblems/solve", async (HttpContext context) =>
            {
                var parameters = await Body<SolverParametersDto>(context);
                if (string.IsNullOrEmpty(parameters?.MathMl))
                {
                    return Error(400, "MathMl is required.");
                }
                lock (store.Lock)
                {
                    SolverResultDto result;
                    try
                    {
                        result = Solver.Run(parameters.MathMl, parameters.ActionCode);
                    }
                    catch (NotSolvableException)
                    {
                        result = new SolverResultDto { Status = SolverResultStatusesDto.NoSolution };
                    }
                    result.RequestId = Guid.NewGuid().ToString("N");
                    store.SolveRequests[result.RequestId] = parameters.MathMl;
                    return Json(result);
                }
            });

            app.MapGet("/api/mathproblems/examples", () => Json(Training.Examples));

            app.MapGet("/api/mathproblems/types", (HttpContext context) => Authorized(store, context, user => Json(Training.Types)));

            app.MapGet("/api/mathproblems/types/lastused", (HttpContext context) => Authorized(store, context, user => Json(user.LastUsedType)));

            app.MapPost("/api/mathproblems/tosolve", async (HttpContext context) =>
            {
                var config = await Body<MathProblemTypeConfigDto>(context);
                return Authorized(store, context, user =>
                {
                    MathProblemTypeDto type = Training.Types.FirstOrDefault(t => string.Equals(t.Type, config?.Type, StringComparison.OrdinalIgnoreCase));
                    if (type == null)
                    {
                        return Error(400, "Unknown problem type " + config?.Type + ".");
                    }
                    var problem = new StoredProblem
                    {
                        ProblemId = Guid.NewGuid().ToString("N"),
                        Type = type.Type,
                        Level = config.Level,
                        MathMl = Training.MakeProblem(type.Type, config.Level),
                        User = user
                    };
                    store.Problems[problem.ProblemId] = problem;
                    user.LastUsedType = new MathProblemTypeConfigDto { Type = type.Type, Level = config.Level };
                    return Json(new MathProblemDto { ProblemId = problem.ProblemId, MathMl = problem.MathMl });
                });
            });

            app.MapPost("/api/mathproblems/check", async (HttpContext context) =>
            {
                var solution = await Body<UserSolutionDto>(context);
                return Authorized(store, context, user =>
                {
                    if (!store.Problems.TryGetValue(solution?.ProblemId ?? "", out StoredProblem problem) || problem.User != user)
                    {
                        return Error(404, "The problem was not found.");
                    }
                    try
                    {
                        return Json(Training.Check(store, problem, solution.MathMl));
                    }
                    catch (NotSolvableException)
                    {
                        return Json(new CheckerResultDto());
                    }
                });
            });

            app.MapPost("/api/mathproblems/help", async (HttpContext context) =>
            {
                var solution = await Body<UserSolutionDto>(context);
                return Authorized(store, context, user =>
                {
                    if (!store.Problems.TryGetValue(solution?.ProblemId ?? "", out StoredProblem problem) || problem.User != user)
                    {
                        return Error(404, "The problem was not found.");
                    }
                    return Json(Training.Help(string.IsNullOrEmpty(solution.MathMl) ? problem.MathMl : solution.MathMl));
                });
            });

            app.MapGet("/api/achievements/rating/{problemType}", (HttpContext context, string problemType) =>
                Authorized(store, context, user => Json(Training.Rating(user, problemType))));

            app.MapGet("/api/achievements/daily/{problemType}", (HttpContext context, string problemType) =>
                Authorized(store, context, user => Json(new AchievementDto
                {
                    SolvedProblems = user.Today == DateTime.UtcNow.Date ? user.SolvedToday.GetValueOrDefault(problemType) : 0
                })));
        }

        static void MapChats(WebApplication app, Store store)
        {
            app.MapGet("/api/chats", (HttpContext context) => Authorized(store, context, user =>
                Json(store.Chats.Where(c => c.Members.Contains(user)).Select(c => c.Chat).ToList())));

            app.MapGet("/api/chats/{chatId}/messages/last/{count:int}", (HttpContext context, string chatId, int count) =>
                Authorized(store, context, user =>
                {
                    StoredChat chat = store.Chats.FirstOrDefault(c => c.Chat.ChatId == chatId && c.Members.Contains(user));
                    if (chat == null)
                    {
                        return Error(404, "The chat was not found.");
                    }
                    return Json(new[]
                    {
                        new UserChatInfoDto
                        {
                            ChatId = chatId,
                            UnreadCount = chat.Messages.Count(m => !m.ReadBy.Contains(user)),
                            LastMessages = chat.Messages.Skip(Math.Max(0, chat.Messages.Count - count)).Select(m => m.Message).ToList()
                        }
                    });
                }));

            app.MapGet("/api/chats/{chatId}/messages", (HttpContext context, string chatId) => Authorized(store, context, user =>
            {
                StoredChat chat = store.Chats.FirstOrDefault(c => c.Chat.ChatId == chatId && c.Members.Contains(user));
                if (chat == null)
                {
                    return Error(404, "The chat was not found.");
                }
                // Reading the messages marks them read for the caller.
                chat.Messages.ForEach(m => m.ReadBy.Add(user));
                return Json(chat.Messages.Select(m => m.Message).ToList());
            }));

            app.MapPost("/api/chats/{chatId}/messages", async (HttpContext context, string chatId) =>
            {
                var message = await Body<MessageDto>(context);
                return Authorized(store, context, user =>
                {
                    StoredChat chat = store.Chats.FirstOrDefault(c => c.Chat.ChatId == chatId && c.Members.Contains(user));
                    if (chat == null)
                    {
                        return Error(404, "The chat was not found.");
                    }
                    store.AddMessage(chat, user.UserName, message?.Body);
                    return Results.Ok();
                });
            });
        }
    }
}
