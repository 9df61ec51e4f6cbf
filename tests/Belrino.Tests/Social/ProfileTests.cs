/*
 * Buys profile picture 1 for 50 of 70 gold through a ProfileSelectionObject tile, then uses it and
 * checks what is synced to the server. The art files are copied from the repository's resources
 * before the framework starts, and a SyncUserProfile handler keeps the payload it was sent. The
 * tile's button field is reached by reflection and clicked twice: the first click buys the
 * picture, the second selects it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Amazon.Lambda;
using Amazon.Lambda.Model;
using Belrino.Mahjong;
using LitJson;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Belrino.Tests.Social
{
    /// <summary>
    /// Profile pictures and frames bought with gold and then used, through ProfileSelectionObject.
    /// </summary>
    [Collection("Engine")]
    public class ProfileTests : IDisposable
    {
        public void Dispose()
        {
            Data.DataFrameworkSetup.Stop();
        }

        [Fact]
        public void APictureIsBoughtWithGoldThenUsedAndSentToTheServer()
        {
            // The shipped blank art of the picture and of the frame worn now.
            foreach (var art in new[] { "Avatars/1.png", "Frames/0.png" })
            {
                // Written before SocialSetup.Start so the art is present when the framework loads.
                Data.DataFrameworkSetup.WriteResource(art, File.ReadAllText(Data.DataFrameworkSetup.RepoFile("004_Belrino/Data/Resources/" + art)));
            }
            var framework = SocialSetup.Start();
            JsonData synced = null;
            AmazonLambdaClient.RegisterHandler("test:SyncUserProfile", r =>
            {
                synced = JsonMapper.ToObject(r.Payload);
                return new InvokeResponse { Payload = new MemoryStream(Encoding.UTF8.GetBytes("{}")) };
            });
            // 70 gold against a price of 50 leaves 20 after the purchase.
            framework.UserData.Consumables.Gold = 70;
            var tile = Engine.BuildRoot(typeof(ProfileSelectionObject)).GetComponent<ProfileSelectionObject>();
            var button = (Button)typeof(ProfileSelectionObject).GetField("button", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tile);
            int updates = 0;
            // UpdateWithData is expected to accept this data; its callback counts the tile's
            // updates.
            Assert.True(tile.UpdateWithData(() => updates++, new ProfileSelectionData { ContentType = ProfileSelectionContentType.Picture, ContentValue = 1, GoldPrice = 50 }));

            button.onClick.Invoke();

            Assert.Equal(20, framework.UserData.Consumables.Gold);
            Assert.Contains("1", framework.UserData.Progress.BoughtPictures);
            // Buying only adds the picture to BoughtPictures; it is not selected yet.
            Assert.NotEqual(1, framework.UserData.Settings.ProfilePictureSpriteId);

            // The second click on an owned picture selects it without charging again; the step
            // lets the sync go out.
            button.onClick.Invoke();
            Engine.Step();

            Assert.Equal(1, framework.UserData.Settings.ProfilePictureSpriteId);
            Assert.Equal(1, updates);
            Assert.Equal(1, (int)synced["profile"]["profilePictureSpriteId"]);
            Assert.Equal(20, framework.UserData.Consumables.Gold);
        }
    }
}
