// Stand-in for Facebook.Unity's results (IResult, ILoginResult, IGraphResult, IAppRequestResult) and AccessToken.
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
        IList<object> ResultList { get; }
        Texture2D Texture { get; }
    }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }
        IEnumerable<string> To { get; }
    }

    /// <summary>The logged-in user's token; null while logged out.</summary>
    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }

    /// <summary>Every answer of the stand-in: an error, a cancel, a login, a graph reply (JSON parsed
    /// into dictionaries, lists, strings, longs, doubles and bools) or a sent request.</summary>
    internal sealed class StandInResult : ILoginResult, IGraphResult, IAppRequestResult
    {
        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public IList<object> ResultList { get; private set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get; private set; }
        public AccessToken AccessToken { get; private set; }
        /// <summary>
        /// Texture is always null in this stub, unlike the Facebook SDK, where a graph reply that
        /// is an image carries that image as a Texture2D.
        /// </summary>
        public Texture2D Texture { get { return null; } }
        public string RequestID { get; private set; }
        public IEnumerable<string> To { get; private set; }

        public static StandInResult Failed(string error) { return new StandInResult { Error = error }; }
        public static StandInResult Cancel() { return new StandInResult { Cancelled = true }; }
        public static StandInResult Login(AccessToken token) { return new StandInResult { AccessToken = token }; }
        public static StandInResult Request(string requestId, IEnumerable<string> to) { return new StandInResult { RequestID = requestId, To = to }; }

        public static StandInResult Graph(string json)
        {
            var parsed = ToPlain(JsonMapper.ToObject(json));
            return new StandInResult
            {
                RawResult = json,
                ResultDictionary = parsed as IDictionary<string, object>,
                ResultList = parsed as IList<object>
            };
        }

        static object ToPlain(JsonData data)
        {
            if (data == null) return null;
            if (data.IsObject)
            {
                var dict = new Dictionary<string, object>();
                foreach (var key in data.Keys) dict[key] = ToPlain(data[key]);
                return dict;
            }
            if (data.IsArray)
            {
                var list = new List<object>();
                for (int i = 0; i < data.Count; i++) list.Add(ToPlain(data[i]));
                return list;
            }
            if (data.IsString) return (string)data;
            if (data.IsBoolean) return (bool)data;
            if (data.IsDouble) return (double)data;
            if (data.IsInt) return (long)(int)data;
            if (data.IsLong) return (long)data;
            return null;
        }
    }
}
