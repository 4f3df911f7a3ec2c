// Stand-in for the Facebook SDK for Unity's types (namespace Facebook.Unity): the delegates, HttpMethod, AccessToken
// and the login and Graph API results, with the members the game reads. See FB.cs.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE,
    }

    public class AccessToken
    {
        internal AccessToken(string userId, IEnumerable<string> permissions)
        {
            UserId = userId;
            Permissions = new List<string>(permissions).AsReadOnly();
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }

        public IEnumerable<string> Permissions { get; private set; }
    }

    public interface IResult
    {
        string Error { get; }

        bool Cancelled { get; }

        // Parsed JSON as the SDK gives it: objects as IDictionary<string, object>, arrays as List<object>, whole
        // numbers as long.
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    internal class StandInResult : ILoginResult, IGraphResult
    {
        internal StandInResult(IDictionary<string, object> resultDictionary, string error)
        {
            ResultDictionary = resultDictionary;
            Error = error;
        }

        public string Error { get; private set; }

        public bool Cancelled { get { return false; } }

        public IDictionary<string, object> ResultDictionary { get; private set; }
    }
}
