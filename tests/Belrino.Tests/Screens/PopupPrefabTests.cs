/*
 * PlayerStart starts a fresh install with the game's server handed in, and stands in the answers
 * of Facebook login and the graph as well as the Lambda functions. PopupPrefabTests builds on it
 * to open popups, tap their buttons and compare Startup.Screen, which gives the scene followed by
 * the open popups in brackets (for example "LevelMap []" when none is open). Each test gets its
 * own temporary save folder named with a new GUID. Dispose logs out of Facebook, clears every
 * Lambda handler and deletes that folder, so no login or handler carries over into the next test.
 * Server handlers can record the JSON payloads the game sends, so tests can check the requests.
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
using Belrino.Tests.Data;
using Facebook.Unity;
using LitJson;
using Player;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;
using Xunit;

namespace Belrino.Tests.Screens
{
    /// <summary>
    /// The player's start with the game's server behind it: the test's own credentials and function names handed in
    /// where the hidden resources would be read, and the Lambda handlers the test registers answering.
    /// </summary>
    internal static class PlayerStart
    {

        /// <summary>A fresh install under the save folder, started up to the title (the "Play" button there).</summary>
        internal static DataFramework Start(string save)
        {
            // Startup.Setup runs first, then HandInServer, and only then the first scene is
            // loaded, so the scene starts with the server already handed in.
            Startup.Setup(DataFrameworkSetup.RepoFile("004_Belrino/Data"), save);
            var framework = DataFrameworkSetup.HandInServer();
            Engine.LoadScene(Startup.FirstScene);
            // Ten seconds of frames let the start reach the title.
            Startup.Run(10f);
            return framework;
        }

        /// <summary>
        /// Facebook answers a login as user 100 with the friends given (each playing, on level 3 unless "id:maxLevel" says otherwise, 1500 points
        /// on level 1), the server links the account; the title's Facebook button logs in and enters the map.
        /// </summary>
        internal static void LogInByTap(params string[] friendIds)
        {
            // Each id may carry a ":maxLevel" suffix, so the split gives [id] or [id, maxLevel].
            var friends = friendIds.Select(id => id.Split(':')).ToArray();
            // Facebook login answers as user id 100.
            FB.StandInLogin = StandInLoginAnswer.User("100");
            FB.StandInGraph["/me?fields=id,first_name,gender"] = "{\"id\":\"100\",\"first_name\":\"Ann\",\"gender\":\"female\"}";
            // Each friend becomes a graph entry named "F" plus its id; for example "200" gives
            // {"id":"200","first_name":"F200","gender":"male"}.
            FB.StandInGraph["/me/friends?fields=id,first_name,gender&limit=5000"] = "{\"data\":["
                + string.Join(",", friends.Select(f => "{\"id\":\"" + f[0] + "\",\"first_name\":\"F" + f[0] + "\",\"gender\":\"male\"}")) + "]}";
            Server("ThirdPartyLogin", "{}");
            Server("SyncUserProgress", "{}");
            // A friend's maxLevel comes from its suffix, otherwise "2": "300:7" gives maxLevel 7
            // and "200" gives 2. Every friend gets 1500 points on world key "0_1".
            Server("GetFriendsProgress", "[" + string.Join(",", friends.Select(f => "{\"fbUserId\":\"" + f[0] + "\",\"maxWorld\":0,\"maxLevel\":" + (f.Length > 1 ? f[1] : "2") + ",\"worlds\":{\"0_1\":1500},\"goldenStarCount\":0}")) + "]");
            Assert.True(Startup.TapWhenThere("fBButtonObject"));
            // Five seconds of frames let the login, account link and progress fetch answer before
            // the login is checked.
            Startup.Run(5f);
            Assert.True(FB.IsLoggedIn);
        }

        /// <summary>The server function answers the JSON; what it was sent goes to the list.</summary>
        internal static void Server(string function, string answer, List<JsonData> sent = null)
        {
            // The handler is keyed "test:" plus the function name. On each call it parses the
            // request payload as JSON into the list, if one was given, and then answers.
            AmazonLambdaClient.RegisterHandler("test:" + function, r =>
            {
                if (sent != null)
                {
                    sent.Add(JsonMapper.ToObject(r.Payload));
                }
                // A new stream is built on each call, so every invocation reads the answer from
                // its start.
                return new InvokeResponse { Payload = new MemoryStream(Encoding.UTF8.GetBytes(answer)) };
            });
        }

        /// <summary>The device's back key, pressed for one frame.</summary>
        internal static void BackKey()
        {
            // Escape is down for exactly one step, then cleared.
            Input.KeysDown.Add(KeyCode.Escape);
            Engine.Step();
            Input.KeysDown.Clear();
            // The press blocks the buttons for two frames.
            Startup.Run(0.5f);
        }
    }

    /// <summary>
    /// The popups as their prefabs hold them, from the player's start: close buttons and the back key, each button's
    /// handler, the rows and items the popups list.
    /// </summary>
    [Collection("Engine")]
    public class PopupPrefabTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own new save folder.
        /// </summary>
        private readonly string save = Path.Combine(Path.GetTempPath(), "belrino-popup-prefabs-" + Guid.NewGuid().ToString("N"));
        private readonly DataFramework framework;

        public PopupPrefabTests()
        {
            // Every test begins at the title with the server handed in.
            framework = PlayerStart.Start(save);
        }

        public void Dispose()
        {
            FB.LogOut();
            AmazonLambdaClient.ClearHandlers();
            // Deleted recursively, including everything the game saved there.
            Directory.Delete(save, true);
        }

        /// <summary>The popup opens, closes by its close button, opens again and closes by the back key.</summary>
        private static void ClosesByButtonAndBackKey(string closeButton, Action open)
        {
            // A screen ending in " []" means no popup is open, both after the close button and
            // after the back key.
            open();
            Assert.True(Startup.TapWhenThere(closeButton), closeButton);
            Assert.EndsWith(" []", Startup.Screen());
            open();
            Startup.Run(0.5f);
            // After half a second the reopened popup must be on the stack before the back key is
            // pressed.
            Assert.DoesNotContain(" []", Startup.Screen());
            PlayerStart.BackKey();
            Assert.EndsWith(" []", Startup.Screen());
        }

        [Fact]
        public void PopupsCloseByTheirCloseButtonAndByTheBackKey()
        {
            Assert.True(Startup.TapWhenThere("playButtonObject"));
            // Level 1's tutorial, played: it would keep its play popup open.
            framework.UserData.Progress.PlayedFTUEs = new List<string> { typeof(FirstLvlFTUE).Name };
            ClosesByButtonAndBackKey("Play/CloseButton", () => Assert.True(Startup.TapWhenThere("Level1/button")));
            // With no hearts, the same Level1 tap opens the new-hearts popup instead of the play
            // popup.
            framework.UserData.Consumables.Hearts = 0;
            ClosesByButtonAndBackKey("NewHearts/CloseButton", () => Assert.True(Startup.TapWhenThere("Level1/button")));

            // These popups are opened directly by type. Their close buttons are named after the
            // type, for example "Shop/CloseButton"; TournamentStart is shown with null data.
            var popups = new Dictionary<PopupType, Func<PopupBase.PopupDataBase>>
            {
                { PopupType.Shop, () => new ShopPopupData() },
                { PopupType.SaleResult, () => new SaleResultData() },
                { PopupType.TournamentStart, () => null },
                { PopupType.TournamentEnd, () => new PopupTournamentEndData() },
            };
            foreach (var popup in popups)
            {
                // The data factory is called inside the opener, so each of the two openings gets
                // new data.
                ClosesByButtonAndBackKey(popup.Key + "/CloseButton", () => Assert.NotNull(PopupManager.Instance.ShowPU(popup.Key, OpenFlags.None, popup.Value())));
            }
        }

        [Fact]
        public void TheShopListsItsPacksAndAnUnpaidBuyShowsTheSaleFailure()
        {
            Assert.True(Startup.TapWhenThere("playButtonObject"));
            int gold = framework.UserData.Consumables.Gold;
            var shop = PopupManager.Instance.ShowPU(PopupType.Shop, OpenFlags.None, new ShopPopupData());
            Startup.Run(1f);

            // The icon texts of the listed shop items, in the order they appear.
            var packs = shop.GetComponentsInChildren<ShopItem>().Select(item => item.IconText.text).ToArray();
            // The expected packs are the first six configured shop products, skipping one id, each
            // given as its gold count in text.
            var products = framework.GameConfig.GameConfiguration.ui.shopPopup.products.Where(p => p.id != "storeGoldPack14000-4.0.1").Take(6);
            Assert.Equal(products.Select(p => framework.GameConfig.GameConfiguration.GetProductById(p.id).goods.gold.count.ToString()), packs);
            // The tap on the first item attempts a purchase that is never paid, so a sale-result
            // popup appears and the gold stays unchanged.
            Assert.True(Startup.TapWhenThere("ShopItem(Clone)/button"));

            Assert.Equal("LevelMap [PopupSaleResult]", Startup.Screen());
            Assert.Equal(gold, framework.UserData.Consumables.Gold);
        }

        [Fact]
        public void AskingTwoFriendsForHeartsSendsTheirIdsToTheServerAndTheSelectAllBoxTogglesThem()
        {
            PlayerStart.LogInByTap("200", "300");
            var sent = new List<JsonData>();
            // Registered after login, so the request sent by the popup is recorded in the list.
            PlayerStart.Server("AskFriends", "{}", sent);
            Assert.True(Startup.TapWhenThere("PageSocialButton"));
            Assert.True(Startup.TapWhenThere("askForButton"));
            var popup = PopupManager.Instance.GetComponentInChildren<PopupAskFriends>();
            // Both friends' rows start selected; the first tap on select-all clears both, and the
            // second selects both again.
            Assert.Equal(2, popup.GetComponentsInChildren<InterfaceFBSelectionItem>().Count(item => item.Selected));
            Assert.True(Startup.TapWhenThere("AskFriends/selectAllCheck"));
            Assert.Equal(0, popup.GetComponentsInChildren<InterfaceFBSelectionItem>().Count(item => item.Selected));
            Assert.True(Startup.TapWhenThere("AskFriends/selectAllCheck"));

            Assert.True(Startup.TapWhenThere("AskFriends/sendButton"));

            // Sending closes the popup, leaving the map with no popup open.
            Assert.Equal("LevelMap []", Startup.Screen());
            // The ids sent are the selected rows', read before the popup's close clears them.
            Assert.Equal("100", Assert.Single(sent)["fromId"].ToString());
            // Both selected friends' ids are sent, in list order.
            Assert.Equal("[\"200\",\"300\"]", sent[0]["userIds"].ToJson());
        }

        [Fact]
        public void TheInboxListsItsRowsAnAcceptedHeartAddsOneAndItsFacebookButtonOpensTheInvite()
        {
            PlayerStart.LogInByTap("200");
            // The inbox holds one request sent by 200 (req1) and one unclaimed gift CODE1, which
            // makes two message rows.
            PlayerStart.Server("GetInbox", "{\"sent\":{\"200\":\"req1\"},\"unclaimed\":{\"CODE1\":{\"redeemCode\":\"CODE1\",\"productId\":\"gift\",\"giftId\":\"SimpleBox\"}}}");
            FB.StandInGraph["/200?fields=first_name"] = "{\"first_name\":\"Bob\"}";
            // The graph answers the lookup of the request id req1 with success.
            FB.StandInGraph["req1"] = "{\"success\":true}";
            var consumables = framework.UserData.Consumables;
            consumables.Hearts = 1;
            // Stands in for the messages bubble; the popup's decrement action lowers it once for
            // each accepted row.
            int bubble = 2;
            var popup = PopupManager.Instance.ShowPU(PopupType.Messages, OpenFlags.None, new FacebookGiftingBehaviourData { decrementBubbleAction = () => bubble-- });
            // The requests are fetched after the popup is open, and one second of frames lets the
            // rows fill.
            framework.FBHandler.Gifting.FetchAllRequest();
            Startup.Run(1f);
            Assert.Equal(2, popup.GetComponentsInChildren<InterfaceMessageItem>().Length);

            // Accepting the first request row turns hearts from 1 to 2 and the bubble from 2 to 1,
            // and removes that row.
            Assert.True(Startup.TapWhenThere("fbRequest(Clone)/button"));

            Assert.Equal(2, consumables.Hearts);
            Assert.Equal(1, bubble);
            Assert.Single(popup.GetComponentsInChildren<InterfaceMessageItem>());
            // The invite list answers with one friend, so FBInvite shows a single selection row.
            FB.StandInGraph["/me/invitable_friends?fields=id,first_name,name,picture&limit=50"] = "{\"data\":[{\"id\":\"400\",\"first_name\":\"Ann\",\"name\":\"Ann Lee\"}]}";
            Assert.True(Startup.TapWhenThere("Messages/FbButton"));
            // The Facebook button stacks the ask-friends popup on the still-open messages popup,
            // and its close leaves the messages popup alone.
            Assert.Equal("LevelMap [FacebookGiftingBehaviour,PopupAskFriends]", Startup.Screen());
            Startup.Run(0.5f);
            Assert.Single(GameObject.Find("FBInvite").GetComponentsInChildren<InterfaceFBSelectionItem>());
            Assert.True(Startup.TapWhenThere("FBInvite/CloseButton"));
            Assert.Equal("LevelMap [FacebookGiftingBehaviour]", Startup.Screen());
        }

        [Fact]
        public void TheContinuePopupContinuesTheLevelAndDeclinesIntoTheFailPopupWhichCloses()
        {
            Engine.LoadScene("MahjongScene");
            Startup.Run(0.5f);
            var controller = MahjongSceneManager.Instance.GameController;
            var level = Resources.Load<LevelData>("Levels/Paris_03");
            // Paris_03 is started with a fixed butterfly seed and one butterfly, so the level
            // plays the same way on every run.
            controller.StartLevel(level, new LevelContext { butterflySeed = new Seed { seed = 3 }, butterflyCount = 1 });
            // Running one second past the level's timed limit makes time run out, which opens the
            // continue popup.
            Startup.Run(level.GoalDefinition.TimedSecondsToClear + 1);
            Assert.EndsWith(" [PopupContinue]", Startup.Screen());

            // The first continue is the tutorial's: its click area over the continue button presses it.
            Assert.True(Startup.TapWhenThere("continueButton/FTUEClickArea"));
            // Pressing continue resumes the game and closes the popup.
            Assert.Equal(GameState.Ongoing, controller.Model.State);
            Assert.EndsWith(" []", Startup.Screen());
            // Running one second past the time the power-up added makes time run out a second
            // time.
            Startup.Run(controller.Model.TimePowerUpSeconds + 1);
            Assert.EndsWith(" [PopupContinue]", Startup.Screen());

            // No tutorial is active on the second continue, so its decline button can be tapped
            // directly.
            Assert.Equal("None", FTUEManager.Instance.GetCurrentFTUEName());
            Assert.True(Startup.TapWhenThere("Continue/declineButton"));
            Assert.EndsWith(" [PopupFail]", Startup.Screen());
            Assert.True(Startup.TapWhenThere("Fail/CloseButton"));
            Assert.EndsWith(" []", Startup.Screen());
        }

        [Fact]
        public void ThePlayPopupsBombBoostIsBoughtAndChosenByATapTakenBackByASecondAndTheLevelStartsWithIt()
        {
            // From the title into level 1, a fixed series of tile taps, then the gift and its
            // continue button, ending on level 2's play popup.
            foreach (var tap in new[] { "playButtonObject", "Level1/button", "Play/playButton", "Tile_4_1_0", "Tile_12_1_0", "Tile_6_1_0",
                "Tile_10_1_0", "Tile_8_1_0", "Tile_8_5_0", "giftsAnchor/giftPrefab(Clone)", "giftSection/contButton", "Level2/button" })
            {
                Assert.True(Startup.TapWhenThere(tap), tap);
            }
            var consumables = framework.UserData.Consumables;
            // With 1000 gold and the bomb boost's gold price, the expected balance after one
            // purchase is 1000 minus price.
            consumables.Gold = 1000;
            int price = framework.GameConfig.GameConfiguration.GetProductById("boost_bombs").price.gold;

            // Bought and chosen, taken back, chosen again from the stock.
            foreach (var tap in new[] { "bombBoost/selection/button", "bombBoost/selection/button", "bombBoost/selection/button", "Play/playButton" })
            {
                Assert.True(Startup.TapWhenThere(tap), tap);
            }

            // Only one price is taken: the third tap chooses the boost again from the stock the
            // first tap bought.
            Assert.Equal(1000 - price, consumables.Gold);
            // Two bomb tiles are in the level started with the boost.
            Assert.Equal(2, MahjongSceneManager.Instance.GameController.Model.Tiles.OfType<BombSpecialTileModel>().Count());
        }
    }
}
