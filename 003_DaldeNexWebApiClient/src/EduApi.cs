/*
 * Wraps one HttpClient as a JSON client for an education service. Each call joins a relative path
 * to the base URL, sends or fetches JSON through Newtonsoft, and passes the response to
 * EnsureSuccess, which turns any non-success status into a WebApiProxyResponseException. The
 * client's default headers are shared by every call: Login or SetToken sets Authorization and
 * SetAcceptLanguage sets the language, so they must run before the calls that depend on them.
 * SetFirebaseToken stores a value that CheckSolution sends with each check, and IsUpdateRequired
 * compares the server's version with SupportedApiVersion.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using DaldeNex.ServiceContract;
using Newtonsoft.Json;

namespace DaldeNex.WebApi.Client
{
    public class EduApi
    {
        /// <summary>
        /// Paths are joined by plain concatenation, so the base needs a trailing slash: a base
        /// ending in "api/" plus "version" gives "api/version", while a base ending in "api" would
        /// give "apiversion".
        /// </summary>
        private readonly string _apiUrl;
        private readonly HttpClient _client;
        /// <summary>
        /// Null until SetFirebaseToken runs, in which case CheckSolution sends firebaseKey as JSON
        /// null.
        /// </summary>
        private string _firebaseToken;

        /// <summary>
        /// IsUpdateRequired reads only the major number, so a server at 5.9 needs no update and one
        /// at 6.0 does.
        /// </summary>
        public static readonly Version SupportedApiVersion = new Version(5, 0);

        public EduApi(string apiUrl)
        {
            // Null is rejected here; an empty or malformed base only fails later, when a call
            // builds its Uri from it and the Uri constructor throws.
            _apiUrl = apiUrl ?? throw new ArgumentNullException(nameof(apiUrl));

            // ReSharper disable once AssignNullToNotNullAttribute
            _client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true });
            // Leaves out the "Connection: close" header so connections can be reused across
            // requests.
            _client.DefaultRequestHeaders.ConnectionClose = false;
            _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // A response body larger than 20,000,000 bytes makes the buffered request fail instead
            // of being read in full.
            _client.MaxResponseContentBufferSize = 20000000;
        }

        /// <summary>
        /// Posts the credentials as JSON to tokenUrl, an absolute URL separate from _apiUrl, and on
        /// success installs the returned token through SetToken. Unlike the other calls it returns
        /// false on a non-success status or a missing token instead of throwing.
        /// </summary>
        public bool Login(string tokenUrl, string userName, string password)
        {
            Uri uri = new Uri(tokenUrl);
            StringContent content = CreateStringContent(new CredentialsDto
            {
                UserName = userName,
                Password = password
            });

            HttpResponseMessage response = _client.PostAsync(uri, content).Result;
            if (response.IsSuccessStatusCode)
            {
                AccessToken accessToken = JsonConvert.DeserializeObject<AccessToken>(response.Content.ReadAsStringAsync().Result);
                // A JSON body of null deserializes to null, so both checks are needed before any
                // header is set.
                if (accessToken == null || string.IsNullOrWhiteSpace(accessToken.Token))
                {
                    return false;
                }

                SetToken(accessToken.Token, accessToken.TokenType);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Replaces the Authorization header for all later requests; token "abc" with type "Bearer"
        /// gives "Bearer abc".
        /// </summary>
        public void SetToken(string token, string tokenType)
        {
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(tokenType, token);
        }

        /// <summary>
        /// Awaits the request where most methods here block on Result. The body is a JSON string
        /// such as "5.0", so it is deserialized as a string to remove the quotes.
        /// </summary>
        public async Task<string> GetApiVersion()
        {
            Uri uri = new Uri(_apiUrl + "version");
            HttpResponseMessage response = await _client.GetAsync(uri);
            EnsureSuccess(response);
            return JsonConvert.DeserializeObject<string>(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// A null or empty value leaves the current header as it is; otherwise the new value
        /// replaces any earlier language instead of being added to it.
        /// </summary>
        public void SetAcceptLanguage(string acceptLanguage)
        {
            if (!string.IsNullOrEmpty(acceptLanguage))
            {
                _client.DefaultRequestHeaders.AcceptLanguage.Clear();
                _client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(acceptLanguage));
            }
        }

        public UserInfoDto GetUserInfo()
        {
            Uri uri = new Uri(_apiUrl + "account/userinfo");
            HttpResponseMessage response = _client.GetAsync(uri).Result;
            EnsureSuccess(response);
            return JsonConvert.DeserializeObject<UserInfoDto>(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// ResponseContentRead buffers the whole image before the call returns, so the byte read
        /// that follows does not wait on the network.
        /// </summary>
        public byte[] GetAvatar()
        {
            Uri uri = new Uri(_apiUrl + "avatar/mini");
            HttpResponseMessage response = _client.GetAsync(uri, HttpCompletionOption.ResponseContentRead).Result;
            EnsureSuccess(response);
            return response.Content.ReadAsByteArrayAsync().Result;
        }

        public void DeleteAvatar()
        {
            Uri uri = new Uri(_apiUrl + "avatar");
            HttpResponseMessage response = _client.DeleteAsync(uri).Result;
            EnsureSuccess(response);
        }

        /// <summary>
        /// Sends the bytes as one form part named "file" with file name "avatar". They pass through
        /// a MemoryStream and StreamContent only to be read back into a ByteArrayContent. The using
        /// blocks dispose the form, stream and wrapper after the post. A null array makes the
        /// MemoryStream constructor throw ArgumentNullException.
        /// </summary>
        public void SaveAvatar(byte[] avatar)
        {
            Uri uri = new Uri(_apiUrl + "avatar/upload");

            using (MultipartFormDataContent multipartContent = new MultipartFormDataContent())
            {
                using (MemoryStream fileStream = new MemoryStream(avatar))
                {
                    using (StreamContent streamContent = new StreamContent(fileStream))
                    {
                        ByteArrayContent content = new ByteArrayContent(streamContent.ReadAsByteArrayAsync().Result);
                        content.Headers.ContentType = MediaTypeHeaderValue.Parse("multipart/form-data");
                        multipartContent.Add(content, "file", "avatar");
                        HttpResponseMessage response = _client.PostAsync(uri, multipartContent).Result;

                        EnsureSuccess(response);
                    }
                }
            }
        }

        public void RegisterExternal(ExternalRegistrationDto registration)
        {
            Uri uri = new Uri(_apiUrl + "account/registerexternal");
            StringContent content = CreateStringContent(registration);
            HttpResponseMessage response = _client.PostAsync(uri, content).Result;
            EnsureSuccess(response);
        }
        public void Register(RegistrationDto registration)
        {
            Uri uri = new Uri(_apiUrl + "account/register");
            StringContent content = CreateStringContent(registration);
            HttpResponseMessage response = _client.PostAsync(uri, content).Result;
            EnsureSuccess(response);
        }

        /// <summary>
        /// Uses POST because the configuration travels in the body.
        /// </summary>
        public MathProblemDto GetMathProblemToSolve(MathProblemTypeConfigDto config)
        {
            Uri uri = new Uri(_apiUrl + "mathproblems/tosolve");
            StringContent content = CreateStringContent(config);
            HttpResponseMessage response = _client.PostAsync(uri, content).Result;
            EnsureSuccess(response);
            return JsonConvert.DeserializeObject<MathProblemDto>(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// A body of JSON null yields null rather than an empty sequence, as in the other list
        /// calls.
        /// </summary>
        public System.Collections.Generic.IEnumerable<MathProblemTypeDto> GetMathProblemTypes()
        {
            Uri uri = new Uri(_apiUrl + "mathproblems/types");
            HttpResponseMessage response = _client.GetAsync(uri).Result;
            EnsureSuccess(response);
            return JsonConvert.DeserializeObject<System.Collections.Generic.IEnumerable<MathProblemTypeDto>>(response.Content.ReadAsStringAsync().Result);
        }

        public System.Collections.Generic.IEnumerable<MathProblemExampleDto> GetMathProblemExamples()
        {
            Uri uri = new Uri(_apiUrl + "mathproblems/examples");
            HttpResponseMessage response = _client.GetAsync(uri).Result;
            EnsureSuccess(response);
            return JsonConvert.DeserializeObject<System.Collections.Generic.IEnumerable<MathProblemExampleDto>>(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Returns the same type GetMathProblemToSolve accepts, so the result can be passed
        /// straight back to it.
        /// </summary>
        public MathProblemTypeConfigDto GetLastUsedMathProblemType()
        {
            Uri uri = new Uri(_apiUrl + "mathproblems/types/lastused");
            HttpResponseMessage response = _client.GetAsync(uri).Result;
            EnsureSuccess(response);
            return JsonConvert.DeserializeObject<MathProblemTypeConfigDto>(response.Content.ReadAsStringAsync().Result);
        }

        public CheckerResultDto CheckSolution(string mathMl, string problemId)
        {
            Uri uri = new Uri(_apiUrl + "mathproblems/check");
            // Newtonsoft takes the anonymous members' names as they are, giving
            // {"mathMl":...,"problemId":...,"firebaseKey":...}.
            var dto = new { mathMl, problemId, firebaseKey = _firebaseToken };
            StringContent content = CreateStringContent(dto);
            HttpResponseMessage response = _client.PostAsync(uri, content).Result;
            EnsureSuccess(response);
            return JsonConvert.DeserializeObject<CheckerResultDto>(response.Content.ReadAsStringAsync().Result);
        }

        public SolverResultDto Solve(SolverParametersDto solverParams)
        {
            Uri uri = new Uri(_apiUrl + "mathproblems/solve");
            StringContent content = CreateStringContent(solverParams);
            HttpResponseMessage response = _client.PostAsync(uri, content).Result;
            EnsureSuccess(response);
            return JsonConvert.DeserializeObject<SolverResultDto>(response.Content.ReadAsStringAsync().Result);
        }

        public MathHelpDto GetMathHelp(string mathMl, string problemId)
        {
            Uri uri = new Uri(_apiUrl + "mathproblems/help");
            // Same body as CheckSolution, without firebaseKey.
            var dto = new { mathMl, problemId };
            StringContent content = CreateStringContent(dto);
            HttpResponseMessage response = _client.PostAsync(uri, content).Result;
            EnsureSuccess(response);
            return JsonConvert.DeserializeObject<MathHelpDto>(response.Content.ReadAsStringAsync().Result);
        }

        public AchievementDto GetDailyAchievement(string problemType)
        {
            // problemType becomes a path segment, so a '/' or '?' in it would change the path
            // being requested.
            Uri uri = new Uri(_apiUrl + "achievements/daily/" + problemType);
            HttpResponseMessage response = _client.GetAsync(uri).Result;
            EnsureSuccess(response);
            return JsonConvert.DeserializeObject<AchievementDto>(response.Content.ReadAsStringAsync().Result);
        }

        public RatingDto GetRating(string problemType)
        {
            Uri uri = new Uri(_apiUrl + "achievements/rating/" + problemType);
            HttpResponseMessage response = _client.GetAsync(uri).Result;
            EnsureSuccess(response);
            return JsonConvert.DeserializeObject<RatingDto>(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// stars is a byte, so the rating is held to 0–255 before it is sent.
        /// </summary>
        public void SendFeedback(string requestId, string userName, string userEmail, string message, byte stars)
        {
            Uri uri = new Uri(_apiUrl + "feedbacks");
            StringContent content = CreateStringContent(new FeedbackDto
            {
                Message = message,
                RequestId = requestId,
                SenderEmail = userEmail,
                SenderName = userName,
                Stars = stars
            });
            HttpResponseMessage response = _client.PostAsync(uri, content).Result;
            EnsureSuccess(response);
        }

        public System.Collections.Generic.IEnumerable<ChatDto> GetChats()
        {
            Uri uri = new Uri(_apiUrl + "chats");
            HttpResponseMessage response = _client.GetAsync(uri).Result;
            EnsureSuccess(response);
            return JsonConvert.DeserializeObject<System.Collections.Generic.IEnumerable<ChatDto>>(response.Content.ReadAsStringAsync().Result);
        }

        public System.Collections.Generic.IEnumerable<UserChatInfoDto> GetUserChatInfo(string chatId, int lastMessageCount)
        {
            // Chat "7" with 20 gives "chats/7/messages/last/20" after the base URL.
            Uri uri = new Uri(string.Format("{0}chats/{1}/messages/last/{2}", _apiUrl, chatId, lastMessageCount));
            HttpResponseMessage response = _client.GetAsync(uri).Result;
            EnsureSuccess(response);
            return JsonConvert.DeserializeObject<System.Collections.Generic.IEnumerable<UserChatInfoDto>>(response.Content.ReadAsStringAsync().Result);
        }

        public System.Collections.Generic.IEnumerable<MessageDto> GetChatMessages(string chatId)
        {
            Uri uri = new Uri(_apiUrl + "chats/" + chatId + "/messages");
            HttpResponseMessage response = _client.GetAsync(uri).Result;
            EnsureSuccess(response);
            return JsonConvert.DeserializeObject<System.Collections.Generic.IEnumerable<MessageDto>>(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Posts to the path GetChatMessages reads, with only Body set on the MessageDto.
        /// </summary>
        public void AddMessage(string chatId, string body)
        {
            Uri uri = new Uri(_apiUrl + "chats/" + chatId + "/messages");
            var message = new MessageDto { Body = body };
            StringContent content = CreateStringContent(message);
            HttpResponseMessage response = _client.PostAsync(uri, content).Result;
            EnsureSuccess(response);
        }

        /// <summary>
        /// Returns at once on any 2xx status. Otherwise it reads the body and tries to parse an
        /// object with a Message property, which Newtonsoft matches case-insensitively. Virtual, so
        /// a subclass can change how failures are reported.
        /// </summary>
        public virtual void EnsureSuccess(HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
            {
                return;
            }

            var content = response.Content.ReadAsStringAsync().Result;
            ErrorMessage err = null;
            // A body that is not such JSON, such as plain text or an HTML error page, makes
            // parsing throw. Swallowing that still lets the status code be reported, with a null
            // message.
            try
            {
                err = JsonConvert.DeserializeObject<ErrorMessage>(content);
            }
            catch
            {
                //nop
            }

            // The exception's Content gets the parsed message, not the raw body.
            throw new WebApiProxyResponseException(response.StatusCode, err?.Message);
        }

        /// <summary>
        /// Serializes with Newtonsoft defaults and labels the body application/json; charset=utf-8.
        /// </summary>
        private static StringContent CreateStringContent(object item)
        {
            return new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Builds the same JSON as CreateStringContent, but as raw UTF-8 bytes whose Content-Type
        /// has no charset parameter.
        /// </summary>
        private static ByteArrayContent GetByteArrayContent(object item)
        {
            string json = JsonConvert.SerializeObject(item);
            return new ByteArrayContent(Encoding.UTF8.GetBytes(json))
            {
                Headers = { ContentType = new MediaTypeHeaderValue("application/json") }
            };
        }

        private class ErrorMessage
        {
            public string Message { get; set; }
        }

        /// <summary>
        /// Maps the snake_case fields of the token response, e.g.
        /// {"access_token":"abc","token_type":"bearer"}.
        /// </summary>
        private class AccessToken
        {
            [JsonProperty(PropertyName = "access_token")]
            public string Token { get; set; }

            [JsonProperty(PropertyName = "token_type")]
            public string TokenType { get; set; }
        }

        /// <summary>
        /// Returns true only when the server's major version is above SupportedApiVersion.Major:
        /// "6.1" gives true, while "5.3" and "4.0" give false. A null or unparsable string,
        /// including a bare "6", also gives false. A failed request throws from GetApiVersion
        /// instead.
        /// </summary>
        public async Task<bool> IsUpdateRequired()
        {
            string s = await GetApiVersion();
            if (Version.TryParse(s, out Version ver))
            {
                if (SupportedApiVersion.Major < ver.Major)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only stores the value; it is first sent by the next CheckSolution call.
        /// </summary>
        public void SetFirebaseToken(string token)
        {
            _firebaseToken = token;
        }
    }
}
