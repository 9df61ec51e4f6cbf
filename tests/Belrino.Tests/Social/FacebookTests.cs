/*
 * Drives Facebook login and logout, friend loading, inbox and heart gifting, the level ranking
 * popup and friend pictures on the maps through the game's social code. Login and Graph answers
 * are scripted on FB, and server functions are registered on AmazonLambdaClient under "test:"
 * names. Most tests begin with StartLoggedIn, which answers the three login-time server functions
 * and steps the engine until both the login callback and the friends list have arrived. The
 * received dictionary is shared within a test: each Server handler files the payload it was sent
 * under its function name, so assertions can read what the game sent. Dispose stops the data
 * framework after every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Amazon.Lambda;
using Amazon.Lambda.Model;
using Belrino.Mahjong;
using Facebook.Unity;
using LitJson;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Belrino.Tests.Social
{
    /// <summary>
    /// Facebook login and logout, friends with their progress, and hearts between friends,
    /// through FBHandler and FacebookGifting over the Facebook and server stand-ins.
    /// </summary>
    [Collection("Engine")]
    public class FacebookTests : IDisposable
    {
        /// <summary>
        /// Parsed request payload per server function name; a later call to the same function
        /// overwrites the earlier one, so assertions see only the latest.
        /// </summary>
        private readonly Dictionary<string, JsonData> received = new Dictionary<string, JsonData>();

        public void Dispose()
        {
            Data.DataFrameworkSetup.Stop();
        }

        /// <summary>
        /// The server function answers the JSON and keeps what it was sent.
        /// </summary>
        private void Server(string function, string answer, string functionError = null)
        {
            // The handler parses the request payload into received before answering. Passing
            // functionError lets a test make the call report a function error with the given JSON
            // as its body, as the refused-account test does with "Handled".
            AmazonLambdaClient.RegisterHandler("test:" + function, r =>
            {
                received[function] = JsonMapper.ToObject(r.Payload);
                return new InvokeResponse { Payload = new MemoryStream(Encoding.UTF8.GetBytes(answer)), FunctionError = functionError };
            });
        }

        /// <summary>
        /// Returns the handler with user 100 logged in and friend 200 loaded with progress; the
        /// caller can then add server functions for what it tests.
        /// </summary>
        private FBHandler StartLoggedIn()
        {
            var framework = SocialSetup.Start();
            var fb = framework.FBHandler;
            // The login succeeds as user 100, which is the thirdPartyId later expected in the
            // ThirdPartyLogin payload.
            FB.StandInLogin = StandInLoginAnswer.User("100");
            // Keyed by the exact Graph query paths the handler is expected to request for the own
            // profile and the friends list.
            FB.StandInGraph["/me?fields=id,first_name,gender"] = "{\"id\":\"100\",\"first_name\":\"Ann\",\"gender\":\"female\"}";
            FB.StandInGraph["/me/friends?fields=id,first_name,gender&limit=5000"] = "{\"data\":[{\"id\":\"200\",\"first_name\":\"Bob\",\"gender\":\"male\"}]}";
            Server("ThirdPartyLogin", "{}");
            Server("SyncUserProgress", "{}");
            // Friend 200's progress: maxWorld 0 and maxLevel 3 are expected as ProgressIndices (0,
            // 3), the "0_1" entry as level score 1500, and goldenStarCount as GoldenStars 7.
            Server("GetFriendsProgress", "[{\"fbUserId\":\"200\",\"maxWorld\":0,\"maxLevel\":3,\"worlds\":{\"0_1\":1500},\"goldenStarCount\":7}]");
            List<FBUser> friends = null;
            // Subscribed before Login so the list delivered during the login sequence is not
            // missed.
            fb.FriendsUpdated += f => friends = f;
            bool loggedIn = false;
            fb.Login(() => loggedIn = true);
            // Both conditions must hold, because the login callback alone does not show that the
            // friends list has been delivered.
            Assert.True(SocialSetup.StepUntil(() => loggedIn && friends != null));
            return fb;
        }

        [Fact]
        public void LoginLinksTheAccountAndBringsFriendsWithTheirProgressLogoutDropsThem()
        {
            var fb = StartLoggedIn();

            Assert.True(FB.IsLoggedIn);
            Assert.Equal("100", received["ThirdPartyLogin"]["thirdPartyId"].ToString());
            Assert.Equal("Ann", fb.Me.FirstName);
            Assert.Equal("female", fb.Me.Gender);
            var bob = Assert.Single(fb.Friends);
            Assert.Equal("Bob", bob.FirstName);
            Assert.Equal(new WorldLevelIndex(0, 3), bob.ProgressIndices);
            // LevelScores is keyed by WorldLevelIndex.ToString(), which must match the "0_1" key
            // the server sent.
            Assert.Equal(1500, bob.LevelScores[new WorldLevelIndex(0, 1).ToString()]);
            Assert.Equal(7, bob.GoldenStars);

            bool? loggedIn = null;
            fb.LoggedInChanged += (l, onInit) => loggedIn = l;
            fb.Logout(null);

            // loggedIn.Value throws if LoggedInChanged never fired, so this line also checks that
            // the event was raised.
            Assert.False(loggedIn.Value);
            Assert.False(FB.IsLoggedIn);
            Assert.Empty(fb.Friends);
            // Me itself is still readable after logout; only its Facebook id is cleared.
            Assert.True(string.IsNullOrEmpty(fb.Me.FacebookID));
        }

        [Fact]
        public void AnAccountTheServerRefusesIsLoggedOutAndReported()
        {
            var framework = SocialSetup.Start();
            FB.StandInLogin = StandInLoginAnswer.User("100");
            // The error object comes with FunctionError "Handled"; its errorType is what the
            // account error event is expected to carry.
            Server("ThirdPartyLogin", "{\"errorType\":\"account Error\",\"errorMessage\":\"linked\"}", "Handled");
            SocialAccountErrorEventArgs reported = null;
            framework.UserData.SocialAccountErrorOccured += (s, e) => reported = e;
            bool cancelled = false;
            bool failed = false;

            // A refused account is expected to take the third callback, the cancelled one, not the
            // failed one, and to log out again.
            framework.FBHandler.Login(null, () => failed = true, () => cancelled = true);

            Assert.True(SocialSetup.StepUntil(() => cancelled));
            Assert.False(failed);
            Assert.False(FB.IsLoggedIn);
            Assert.Equal(ThirdPartyLoginTypes.Facebook, reported.ThirdPartyLoginType);
            Assert.Equal("account Error", reported.ErrorType);
        }

        [Fact]
        public void ACancelledOrFailedLoginAnswersItsCallback()
        {
            var framework = SocialSetup.Start();
            bool cancelled = false;
            // With no FB.StandInLogin answer set, this first login is expected to end in the
            // cancelled callback.
            framework.FBHandler.Login(null, null, () => cancelled = true);
            Assert.True(SocialSetup.StepUntil(() => cancelled));

            // A failed login takes the failed callback and leaves the user logged out.
            FB.StandInLogin = StandInLoginAnswer.Failed("network");
            bool failed = false;
            framework.FBHandler.Login(null, () => failed = true);
            Assert.True(SocialSetup.StepUntil(() => failed));
            Assert.False(FB.IsLoggedIn);
        }

        [Fact]
        public void TheInboxIsFetchedAndAnAcceptedHeartIsGrantedAndDeleted()
        {
            var fb = StartLoggedIn();
            var consumables = Mahjong.DataFramework.Instance.UserData.Consumables;
            // Starting at one heart lets the accepted heart show as a rise to 2.
            consumables.Hearts = 1;
            // Inbox shape: sent maps friend id to request id, askFor likewise, and unclaimed maps
            // redeem code to its gift; only sent and unclaimed are checked.
            Server("GetInbox", "{\"sent\":{\"200\":\"req1\"},\"askFor\":{\"300\":\"req2\"},\"unclaimed\":{\"CODE1\":{\"redeemCode\":\"CODE1\",\"productId\":\"comeback_day\"}}}");
            Dictionary<string, string> sent = null;
            Dictionary<string, UnclaimedRequest> unclaimed = null;
            FacebookGifting.RequestsReceivedHandler onReceived = (s, a, u) => { sent = s; unclaimed = u; };
            // Both events are static, so the finally block unsubscribes to keep these handlers
            // from firing in later tests.
            FacebookGifting.OnRequestsReceivedEvent += onReceived;
            string handled = null;
            Action<string> onHandled = id => handled = id;
            FacebookGifting.OnRequestHandledEvent += onHandled;
            try
            {
                fb.Gifting.FetchAllRequest();
                Assert.True(SocialSetup.StepUntil(() => sent != null));

                Assert.Equal("req1", sent["200"]);
                Assert.Equal("CODE1", unclaimed["CODE1"].redeemCode);

                // Accepting friend 200's heart is expected to use its request id req1 from the
                // fetched inbox; this Graph answer lets handling of req1 succeed.
                FB.StandInGraph["req1"] = "{\"success\":true}";
                // Starting at Unknown makes the later None prove that the callback ran.
                ErrorType result = ErrorType.Unknown;
                fb.Gifting.AcceptHeart("200", e => result = e);

                Assert.True(SocialSetup.StepUntil(() => handled != null));
                Assert.Equal("req1", handled);
                Assert.Equal(ErrorType.None, result);
                Assert.Equal(2, consumables.Hearts);
            }
            finally
            {
                FacebookGifting.OnRequestsReceivedEvent -= onReceived;
                FacebookGifting.OnRequestHandledEvent -= onHandled;
            }
        }

        [Fact]
        public void HeartsAreSentAndAskedForThroughTheServer()
        {
            var fb = StartLoggedIn();
            Server("SendHeart", "{}");
            Server("AskFriends", "{}");
            var results = new List<ErrorType>();

            // Both calls report into one list; the wait needs two results, and their order is not
            // relied on because both are expected to be None.
            fb.Gifting.SendHearts(new[] { "200" }, results.Add);
            fb.Gifting.AskFriends(new[] { "200", "300" }, results.Add);
            Assert.True(SocialSetup.StepUntil(() => results.Count == 2));

            Assert.Equal(new[] { ErrorType.None, ErrorType.None }, results);
            // fromId is the own user, and userId is an array of recipients, here only friend 200.
            Assert.Equal("100", received["SendHeart"]["fromId"].ToString());
            Assert.Equal("200", received["SendHeart"]["userId"][0].ToString());
            Assert.Equal(2, received["AskFriends"]["userIds"].Count);

            // This removes every registered handler, so the next SendHeart has no server to answer
            // it and is expected to report LambdaError.
            AmazonLambdaClient.ClearHandlers();
            fb.Gifting.SendHearts(new[] { "200" }, results.Add);
            Assert.True(SocialSetup.StepUntil(() => results.Count == 3));
            Assert.Equal(ErrorType.LambdaError, results[2]);
        }

        [Fact]
        public void TheLevelRankingJoinsTheOwnScoreFriendsAndTheServerRanking()
        {
            // Each run gets its own save folder, deleted in finally even when an assertion fails.
            string save = Path.Combine(Path.GetTempPath(), "belrino-ranking-" + Guid.NewGuid().ToString("N"));
            try
            {
                Screens.PlayerStart.Start(save);
                Screens.PlayerStart.LogInByTap("200");
                // The server ranking holds Top at 2000 and Zero at 0, against the own score of
                // 1000 passed to Init.
                Server("GetLevelRanking", "[{\"score\":2000,\"profileName\":\"Top\",\"userId\":\"u1\"},{\"score\":0,\"profileName\":\"Zero\",\"userId\":\"u2\"}]");
                var ranking = PopupManager.Instance.FBFriendsRanking;
                ranking.gameObject.SetActive(true);
                // The map's world, as its asset bundle would have loaded it.
                var world = ScriptableObject.CreateInstance<WorldData>();
                // Two levels are enough for the level index (0, 1) that Init uses to exist in the
                // world.
                world.Levels = new[] { ScriptableObject.CreateInstance<LevelData>(), ScriptableObject.CreateInstance<LevelData>() };
                // CurrentWorldData is set through reflection on the framework's
                // AssetBundleManager, so the popup reads this world.
                typeof(AssetBundleManager).GetProperty("CurrentWorldData").SetValue(DataFramework.Instance.AssetBundleManager, world);

                ranking.Init(new WorldLevelIndex(0, 1), new LevelResultData { score = 1000 });
                Assert.True(SocialSetup.StepUntil(() => received.ContainsKey("GetLevelRanking")));
                // One more step after the request is seen lets the server answer be applied to the
                // list.
                Engine.Step();

                var list = (List<RankingEntry>)typeof(FBFriendsRanking).GetField("rankList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ranking);
                // Top comes first, friend F200 second and the own entry third; the own entry's
                // name is masked to null since only Top and F200 are compared. Zero, with score 0,
                // is not among the three entries.
                Assert.Equal(new[] { "Top", "F200", null }, list.Select(e => e.profileName == "Top" || e.profileName == "F200" ? e.profileName : null));
                Assert.True(list[2].isOwn);
                // Ranks are zero-based and follow list order.
                Assert.Equal(new[] { 0, 1, 2 }, list.Select(e => e.rank));
                Assert.Equal(18, (int)received["GetLevelRanking"]["count"]);
            }
            finally
            {
                Directory.Delete(save, true);
            }
        }

        [Fact]
        public void FriendsPicturesStandAtTheirLevelsOnTheCityMapAndOnTheWorldMap()
        {
            // Friend 200 is on level 3 of Paris, 300 on level 2; the login from the title brings them before the city map is built.
            Screens.PlayerStart.Start(Data.DataFrameworkSetup.NewFolder("friends"));
            // Logging in from the title brings both friends before the city map is built.
            Screens.PlayerStart.LogInByTap("200", "300:1");
            // Level 3 sits under "LevelCollection 0_2" and level 2 under "0_1", so the collection
            // names are one below the level numbers in the comment above.
            Assert.Equal("LevelCollection 0_2", GameObject.Find("FBFriend: 200").transform.parent.name);
            Assert.Equal("LevelCollection 0_1", GameObject.Find("FBFriend: 300").transform.parent.name);

            // On the world map both pictures move under worldLayout.
            Assert.True(Player.Startup.TapWhenThere("worldMapButton"));
            Assert.Equal("worldLayout", GameObject.Find("FBFriend: 200").transform.parent.name);
            Assert.Equal("worldLayout", GameObject.Find("FBFriend: 300").transform.parent.name);
            // Going back into Paris puts friend 300 back under its level collection.
            Assert.True(Player.Startup.TapWhenThere("CitySign_Paris(Clone)/cityButton"));
            Assert.Equal("LevelCollection 0_1", GameObject.Find("FBFriend: 300").transform.parent.name);
        }

        [Fact]
        public void AnUnclaimedGiftInTheInboxIsRedeemedWithItsCode()
        {
            string save = Path.Combine(Path.GetTempPath(), "belrino-inbox-" + Guid.NewGuid().ToString("N"));
            try
            {
                var framework = Screens.PlayerStart.Start(save);
                Server("GetInbox", "{\"unclaimed\":{\"CODE1\":{\"redeemCode\":\"CODE1\",\"productId\":\"gift\",\"giftId\":\"SimpleBox\"}}}");
                // Redeeming the code grants 40 gold.
                Server("RedeemGiftCode", "{\"gold\":{\"count\":40}}");
                int gold = framework.UserData.Consumables.Gold;
                // The counter starts at 1; redeeming is expected to call decrementBubbleAction
                // once, bringing it to 0.
                int bubble = 1;
                // The Messages popup is opened before the fetch so the unclaimed gift can appear
                // in it as a tappable entry.
                PopupManager.Instance.ShowPU(PopupType.Messages, OpenFlags.None, new FacebookGiftingBehaviourData { decrementBubbleAction = () => bubble-- });

                framework.FBHandler.Gifting.FetchAllRequest();
                Assert.True(Player.Startup.TapWhenThere("unclaimedRequest(Clone)/button"));

                // Waits for the gold, since redemption completes only after the server answer.
                Assert.True(SocialSetup.StepUntil(() => framework.UserData.Consumables.Gold == gold + 40));
                Assert.Equal("CODE1", received["RedeemGiftCode"]["giftCode"].ToString());
                Assert.Equal(0, bubble);
            }
            finally
            {
                Directory.Delete(save, true);
            }
        }
    }
}
