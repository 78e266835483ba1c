using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using DaldeNex.ServiceContract;
using DaldeNex.WebApi.Client;
using Mathematics.Knowledges;
using Mathematics.MathEditor.Core;
using Xunit;

namespace MathPad.Tests.EduServer
{
    /// <summary>
    /// The backend stand-in as the app sees it: through 003's EduApi.
    /// </summary>
    [Collection("EduServer")]
    public class EduServerTests
    {
        /// <summary>
        /// Started once for the collection; tests only add users and data to it.
        /// </summary>
        private readonly EduServerFixture _server;

        public EduServerTests(EduServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// Returns the last step's MathML, or null when the result has no steps; the full result
        /// comes out through result.
        /// </summary>
        private static string Solve(EduApi api, string mathMl, string actionCode, out SolverResultDto result)
        {
            result = api.Solve(new SolverParametersDto { MathMl = mathMl, ActionCode = actionCode });
            // Every step must read back through the app's parser.
            foreach (SolutionStepDto step in result.Steps ?? new SolutionStepDto[0])
            {
                // A null Steps list counts as empty here, so no step is parsed.
                Assert.NotNull(new MathMLParser().Parse(step.MathMl));
            }
            return result.Steps?.Last().MathMl;
        }

        /// <summary>
        /// "PROBLEM = ANSWER" in one row, built as the training screen builds it.
        /// </summary>
        private static CheckerResultDto Check(EduApi api, MathProblemDto problem, string answerMathMl)
        {
            var parser = new MathMLParser();
            // Joins the parsed problem and answer with an equality operation into one tree before
            // serialising it.
            IMathTreeElement row = MathTreeTools.AddElement(parser.Parse(problem.MathMl), new Operation(OperationTypes.Equality), parser.Parse(answerMathMl));
            // The problem id ties the check to the problem that was issued.
            return api.CheckSolution(row.SaveMathMl(true), problem.ProblemId);
        }

        [Fact]
        public async Task Accounts_RegisterLogInAndReadUserInfo()
        {
            EduApi api = _server.SignedIn(out string userName);

            UserInfoDto info = api.GetUserInfo();

            Assert.Equal(userName, info.Username);
            Assert.Equal(userName + "@mail.test", info.Email);
            Assert.True(info.HasRegistered);
            // With the fixture left at its default, the server answers 5.0 and no update is
            // required.
            Assert.Equal("5.0", await api.GetApiVersion());
            Assert.False(await api.IsUpdateRequired());
        }

        [Fact]
        public async Task Accounts_ExternalLoginRedirectsWithTokenThenRegisters()
        {
            // Redirects are not followed, so the test can read the Location header itself.
            var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            string url = _server.BaseUrl + "api/account/externallogin?provider=VKontakte&response_type=token&client_id=self&redirect_uri="
                + Uri.EscapeDataString("http://127.0.0.1/done/");

            HttpResponseMessage response = await browser.GetAsync(url);

            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Uri location = response.Headers.Location;
            Assert.Equal("http://127.0.0.1/done/", location.GetLeftPart(UriPartial.Path));
            // The token comes in the URL fragment as key=value pairs joined by &; for example,
            // #access_token=abc&token_type=bearer gives two entries.
            var fragment = location.Fragment.TrimStart('#').Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => p[1]);
            EduApi api = _server.NewApi();
            api.SetToken(fragment["access_token"], fragment["token_type"]);
            UserInfoDto before = api.GetUserInfo();
            // Before registering, the external user carries the provider's name and is not yet
            // registered.
            Assert.Equal("VKontakte", before.Username);
            Assert.False(before.HasRegistered);
            api.RegisterExternal(new ExternalRegistrationDto { UserName = "vk-user", Email = "vk@mail.test", Culture = "ru" });
            UserInfoDto after = api.GetUserInfo();
            Assert.True(after.HasRegistered);
            Assert.Equal("vk-user", after.Username);
        }

        [Fact]
        public void Accounts_WrongPasswordFailsAndTakenNameIsRefused()
        {
            _server.SignedIn(out string userName);
            EduApi api = _server.NewApi();

            // A wrong password makes Login return false instead of throwing.
            Assert.False(api.Login(_server.TokenUrl, userName, "wrong"));
            var error = Assert.Throws<WebApiProxyResponseException>(() =>
                api.Register(new RegistrationDto { UserName = userName, Email = "x@mail.test", Password = "p", Culture = "en" }));
            Assert.Equal(HttpStatusCode.BadRequest, error.StatusCode);
            Assert.Contains("already taken", error.Content);
            // This api never got a token, so reading user info is refused.
            Assert.Equal(HttpStatusCode.Unauthorized, Assert.Throws<WebApiProxyResponseException>(() => api.GetUserInfo()).StatusCode);
        }

        [Fact]
        public void Solver_SolvesLinearEquationInStepsAndWithTheOtherAction()
        {
            EduApi api = _server.NewApi();
            const string equation = "<math><mrow><mn>5</mn><mi>x</mi><mo>−</mo><mn>2</mn><mo>=</mo><mn>3</mn><mi>x</mi><mo>+</mo><mn>8</mn></mrow></math>";

            // A null action code leaves the way of solving to the server.
            string answer = Solve(api, equation, null, out SolverResultDto result);

            Assert.Equal(SolverResultStatusesDto.Success, result.Status);
            Assert.Equal("<math><mrow><mi>x</mi><mo>=</mo><mn>5</mn></mrow></math>", answer);
            // Three steps, the middle one being 2x = 10 and the last one x = 5.
            Assert.Equal(3, result.Steps.Count());
            Assert.Equal("<math><mrow><mn>2</mn><mi>x</mi><mo>=</mo><mn>10</mn></mrow></math>", result.Steps.ElementAt(1).MathMl);
            Assert.True(result.Steps.ElementAt(1).StepExplanation.IsSupported());
            Assert.Equal(SolutionFormats.Equivalence, result.SolutionFormat);
            // Exactly one other action is offered; it reaches the same answer by way of 2x − 10 =
            // 0.
            SolverActionDto other = result.AlternativeActions.Single();
            Assert.Equal(answer, Solve(api, equation, other.Code, out SolverResultDto again));
            Assert.Equal(other.Code, again.Action.Code);
            Assert.Equal("<math><mrow><mn>2</mn><mi>x</mi><mo>−</mo><mn>10</mn><mo>=</mo><mn>0</mn></mrow></math>", again.Steps.ElementAt(1).MathMl);
        }

        [Fact]
        public void Solver_EvaluatesExpressionsAndExamples()
        {
            EduApi api = _server.NewApi();

            string value = Solve(api, "<math><mrow><mo>(</mo><mn>2</mn><mo>+</mo><mn>3</mn><mo>)</mo><mo>×</mo><mn>4</mn><mo>−</mo><mfrac><mn>6</mn><mn>4</mn></mfrac></mrow></math>", null, out SolverResultDto result);

            // (2 + 3) × 4 − 6/4 is 20 − 3/2 = 37/2, given as a fraction; the alternative result is
            // 18.5.
            Assert.Equal("<math><mrow><mfrac><mn>37</mn><mn>2</mn></mfrac></mrow></math>", value);
            Assert.Equal("<math><mrow><mn>18.5</mn></mrow></math>", result.AlternativeResults.Single().MathMl);
            // Running the first step with the alternative action gives the decimal form.
            Assert.Equal("<math><mrow><mn>18.5</mn></mrow></math>", Solve(api, result.Steps.First().MathMl, result.AlternativeActions.Single().Code, out _));
            var examples = api.GetMathProblemExamples().ToList();
            Assert.NotEmpty(examples);
            // Every example the server offers must lead to a last step.
            Assert.All(examples, e => Assert.NotNull(Solve(api, e.MathMl, null, out _)));
        }

        [Fact]
        public void Solver_UnsolvableProblemAnswersNoSolution()
        {
            EduApi api = _server.NewApi();

            // x × x = 4 comes back as NoSolution, still with a request id that feedback can cite.
            Solve(api, "<math><mrow><mi>x</mi><mo>×</mo><mi>x</mi><mo>=</mo><mn>4</mn></mrow></math>", null, out SolverResultDto result);

            Assert.Equal(SolverResultStatusesDto.NoSolution, result.Status);
            Assert.False(string.IsNullOrEmpty(result.RequestId));
            // In 2x + 1 = 2x the x cancels, so the answer is x in the empty set.
            Assert.Equal("<math><mrow><mi>x</mi><mo>∈</mo><mi>∅</mi></mrow></math>",
                Solve(api, "<math><mrow><mn>2</mn><mi>x</mi><mo>+</mo><mn>1</mn><mo>=</mo><mn>2</mn><mi>x</mi></mrow></math>", null, out _));
        }

        [Fact]
        public void Training_ChecksHelpsAndRates()
        {
            EduApi api = _server.SignedIn(out _);
            // A new user has no last topic until a problem is asked for.
            Assert.Null(api.GetLastUsedMathProblemType());
            Assert.True(api.GetMathProblemTypes().Count() >= 2);
            var config = new MathProblemTypeConfigDto { Type = "LinearEquations", Level = DifficultyLevelsDto.Basic };

            MathProblemDto problem = api.GetMathProblemToSolve(config);

            Assert.Equal("LinearEquations", api.GetLastUsedMathProblemType().Type);
            string problemRow = new MathMLParser().Parse(problem.MathMl).SaveMathMl(false);
            MathHelpDto hint = api.GetMathHelp(problemRow, problem.ProblemId);
            Assert.False(hint.IsAnswer);
            CheckerResultDto keepSolving = Check(api, problem, hint.MathMl);
            // The hint is a step on the recommended path, not yet the answer.
            Assert.True(keepSolving.KeepSolving && keepSolving.MatchesRecommendedSolution && !keepSolving.Correct);
            // Sending the problem back as its own answer is flagged as useless.
            Assert.True(Check(api, problem, problem.MathMl).UselessSolution);
            CheckerResultDto wrong = Check(api, problem, "<math><mrow><mi>x</mi><mo>=</mo><mn>1000</mn></mrow></math>");
            Assert.False(wrong.Correct || wrong.KeepSolving || wrong.UselessSolution);
            // Help on the hint's row gives the final answer.
            MathHelpDto answer = api.GetMathHelp(new MathMLParser().Parse(hint.MathMl).SaveMathMl(false), problem.ProblemId);
            Assert.True(answer.IsAnswer);
            Assert.True(Check(api, problem, answer.MathMl).Correct);
            RatingDto rating = api.GetRating("LinearEquations");
            // One correct answer gives rating 10 and no stars, and counts as one problem solved
            // today.
            Assert.Equal(10, rating.Rating);
            Assert.Equal(0, rating.Stars);
            Assert.Equal(1, api.GetDailyAchievement("LinearEquations").SolvedProblems);
        }

        [Fact]
        public void Feedback_IsAcceptedWithOrWithoutSignIn()
        {
            // Feedback without sign-in, with an empty request id and a null user name.
            _server.NewApi().SendFeedback("", null, "guest@mail.test", "Nice app", 5);
            EduApi api = _server.SignedIn(out string userName);
            Solve(api, "<math><mrow><mi>x</mi><mo>×</mo><mi>x</mi><mo>=</mo><mn>4</mn></mrow></math>", null, out SolverResultDto result);

            // Signed-in feedback cites the request id of the solve that found no solution.
            api.SendFeedback(result.RequestId, userName, userName + "@mail.test", "Cannot solve this", 2);
        }

        [Fact]
        public void Chats_NewUserHasAWelcomeChatAndCanPost()
        {
            EduApi api = _server.SignedIn(out string userName);

            // A new user has exactly one chat, the welcome one.
            ChatDto chat = api.GetChats().Single();

            UserChatInfoDto info = api.GetUserChatInfo(chat.ChatId, 1).Single();
            // The welcome message is unread and written by someone else; reading the messages then
            // brings the unread count to 0.
            Assert.Equal(1, info.UnreadCount);
            Assert.NotEqual(userName, info.LastMessages.Single().CreatedBy);
            Assert.Single(api.GetChatMessages(chat.ChatId));
            Assert.Equal(0, api.GetUserChatInfo(chat.ChatId, 1).Single().UnreadCount);
            api.AddMessage(chat.ChatId, "Hello");
            MessageDto last = api.GetChatMessages(chat.ChatId).Last();
            Assert.Equal("Hello", last.Body);
            Assert.Equal(userName, last.CreatedBy);
            // An unknown chat id gives 404.
            Assert.Equal(HttpStatusCode.NotFound, Assert.Throws<WebApiProxyResponseException>(() => api.GetChatMessages("none")).StatusCode);

            // A recipient of a message not read yet (status unset) goes through the data contract.
            new System.Runtime.Serialization.DataContractSerializer(typeof(MessageRecepientDto))
                .WriteObject(new System.IO.MemoryStream(), new MessageRecepientDto { MessageId = last.MessageId, UserLogin = userName });
        }

        [Fact]
        public void Avatar_UploadReadAndDelete()
        {
            EduApi api = _server.SignedIn(out _);
            var jpeg = new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 };
            // A user with no avatar reads back an empty array, not null.
            Assert.Empty(api.GetAvatar());

            api.SaveAvatar(jpeg);

            // The uploaded bytes come back unchanged.
            Assert.Equal(jpeg, api.GetAvatar());
            api.DeleteAvatar();
            Assert.Empty(api.GetAvatar());
        }
    }
}
