// Stand-in for the Facebook SDK for Unity's Facebook.Unity.FB: there is no network. Init succeeds at once, and so does
// every login, for one local user (all permissions asked for are granted). The Facebook side's data, the friends who
// play (id, name, score) and the local user's posted score, lives in facebook.json in StandIn.Engine.PersistentDataPath,
// read on Init and written when a score is posted or deleted; a user lists friends there. The Graph API calls the game
// makes are answered at once from that data: GET /me (id, name, gender, location, birthday; "fields" picks),
// GET /me/friends, POST /me/scores (needs publish_actions; keeps the score), DELETE /me/scores and GET /app/scores (the
// friends' scores and the local user's posted score, if any). What is in memory is forgotten on StandIn.Engine.Reset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Facebook.Unity
{
    public static class FB
    {
        private const string LocalUserId = "1000000000000001";
        private const string LocalUserName = "Local Player";
        private const string PublishPermission = "publish_actions";

        public const string FileName = "facebook.json";

        // The file's shape.
        private sealed class Data
        {
            public List<Friend> friends { get; set; } = new List<Friend>();
            public long? score { get; set; }
        }

        private sealed class Friend
        {
            public string id { get; set; }
            public string name { get; set; }
            public long score { get; set; }
        }

        private static bool initialized;
        private static Data data = new Data();

        static FB()
        {
            StandIn.Engine.Resetting += () =>
            {
                initialized = false;
                data = new Data();
                AccessToken.CurrentAccessToken = null;
            };
        }

        public static bool IsInitialized { get { return initialized; } }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null)
        {
            string path = Path.Combine(StandIn.Engine.PersistentDataPath, FileName);
            data = File.Exists(path) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(path)) : new Data();
            initialized = true;
            onInitComplete?.Invoke();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            // Read and publish logins act alike here: either call grants every permission named.
            // The SDK rejects a publish permission such as publish_actions passed to a read login.
            LogIn(permissions, callback);
        }

        public static void LogOut()
        {
            CheckInitialized();
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            CheckInitialized();
            string error;
            IDictionary<string, object> answer = Answer(query, method, formData, out error);
            callback?.Invoke(new StandInResult(answer, error));
        }

        private static void CheckInitialized()
        {
            if (!initialized)
            {
                throw new InvalidOperationException("Facebook object is not yet loaded.  Did you call FB.Init()?");
            }
        }

        // Permissions add up over logins, as the SDK's do; public_profile is always granted.
        private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            CheckInitialized();
            var granted = new List<string> { "public_profile" };
            if (IsLoggedIn)
            {
                granted.AddRange(AccessToken.CurrentAccessToken.Permissions);
            }
            granted.AddRange(permissions ?? Enumerable.Empty<string>());
            AccessToken.CurrentAccessToken = new AccessToken(LocalUserId, granted.Distinct());
            callback?.Invoke(new StandInResult(new Dictionary<string, object> { { "user_id", LocalUserId } }, null));
        }

        private static IDictionary<string, object> Answer(string query, HttpMethod method, IDictionary<string, string> formData, out string error)
        {
            error = null;
            if (!IsLoggedIn)
            {
                error = "An active access token must be used to query information about the current user.";
                return null;
            }

            string[] split = (query ?? string.Empty).Split(new[] { '?' }, 2);
            string path = "/" + split[0].Trim('/');
            var parameters = new Dictionary<string, string>();
            foreach (string pair in split.Length > 1 ? split[1].Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries) : new string[0])
            {
                string[] keyValue = pair.Split(new[] { '=' }, 2);
                parameters[Uri.UnescapeDataString(keyValue[0])] = keyValue.Length > 1 ? Uri.UnescapeDataString(keyValue[1]) : string.Empty;
            }
            foreach (KeyValuePair<string, string> pair in formData ?? new Dictionary<string, string>())
            {
                parameters[pair.Key] = pair.Value;
            }

            switch (method + " " + path)
            {
                case "GET /me":
                    string fields;
                    var wanted = parameters.TryGetValue("fields", out fields) ? fields.Split(',').Select(f => f.Trim()).ToList() : new List<string> { "id", "name" };
                    // These profile values are fixed and the same on every run, not taken from any
                    // account.
                    var profile = new Dictionary<string, object>
                    {
                        { "id", LocalUserId },
                        { "name", LocalUserName },
                        { "gender", "male" },
                        { "location", new Dictionary<string, object> { { "id", "1" }, { "name", "Local" } } },
                        { "birthday", "01/01/1990" },
                    };
                    // A requested field the profile lacks is left out silently here. The Graph API
                    // answers such a request with a (#100) nonexisting-field error.
                    return profile.Where(p => p.Key == "id" || wanted.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value);
                case "GET /me/friends":
                    return new Dictionary<string, object>
                    {
                        { "data", data.friends.Select(f => (object)new Dictionary<string, object> { { "id", f.id }, { "name", f.name } }).ToList() },
                        { "summary", new Dictionary<string, object> { { "total_count", (long)data.friends.Count } } },
                    };
                case "GET /app/scores":
                    // Friends come in the file's order with the local user's score last, and
                    // nothing is sorted. The Graph API lists app scores from the highest down.
                    var scores = data.friends.Select(f => (object)new Dictionary<string, object>
                    {
                        { "user", new Dictionary<string, object> { { "id", f.id }, { "name", f.name } } },
                        { "score", f.score },
                    }).ToList();
                    if (data.score.HasValue)
                    {
                        scores.Add(new Dictionary<string, object>
                        {
                            { "user", new Dictionary<string, object> { { "id", LocalUserId }, { "name", LocalUserName } } },
                            { "score", data.score.Value },
                        });
                    }
                    return new Dictionary<string, object> { { "data", scores } };
                case "POST /me/scores":
                case "DELETE /me/scores":
                    long score = 0;
                    string scoreText;
                    if (!AccessToken.CurrentAccessToken.Permissions.Contains(PublishPermission))
                    {
                        error = "(#200) Requires extended permission: " + PublishPermission;
                        return null;
                    }
                    if (method == HttpMethod.POST && !(parameters.TryGetValue("score", out scoreText) && long.TryParse(scoreText, out score)))
                    {
                        error = "(#100) Param score must be an integer";
                        return null;
                    }
                    data.score = method == HttpMethod.POST ? score : (long?)null;
                    File.WriteAllText(Path.Combine(StandIn.Engine.PersistentDataPath, FileName), JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));
                    return new Dictionary<string, object> { { "success", true } };
            }
            error = "Unsupported " + method + " request: " + query + " (the stand-in answers /me, /me/friends, /me/scores and /app/scores)";
            return null;
        }
    }
}
