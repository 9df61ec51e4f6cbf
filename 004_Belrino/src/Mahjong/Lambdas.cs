/*
 * Builds a read-only table of backend function identifiers from the "Lambda" array of a JSON
 * document. CreateFromJson maps each entry's FunctionName to its FunctionArn, then uses reflection
 * to copy into each private instance field the value whose name matches that field's name exactly.
 * CheckValidation then asserts that no field was left empty. Callers read the values only through
 * the public properties, and nothing in the class writes them afterwards.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using LitJson;
using UnityEngine.Assertions;

namespace Belrino.Mahjong {
    public class Lambdas {
        /// <summary>
        /// Each private instance field here is filled by reflection using its own name as the JSON
        /// FunctionName key, so renaming a field or adding another private instance field requires
        /// a JSON entry with that exact name.
        /// </summary>
        private string AskFriendsArn = string.Empty;  //詢問好友體力並要求體力
        private string GetConfigurationArn = string.Empty;  //取得遊戲的常數值
        private string GetFriendsProgressArn = string.Empty;  //查看朋友進度
        private string SendHeartArn = string.Empty;  //送愛送體力
        private string SendSNSTokenArn = string.Empty;  //寄送SNS註冊事件
        private string ThirdPartyLoginArn = string.Empty;  //使用第三方登入
        private string SyncUserProgressArn = string.Empty;  //同步使用者進度
        private string UpdateUserProgressArn = string.Empty;  //更新使用者進度
        private string GetInboxArn = string.Empty;  //取得信箱內容
        private string GetLeaderboardRankingArn = string.Empty;  //取得使用者排行榜位置
        private string RedeemGiftCodeArn = string.Empty;  //兌換禮物碼
        private string SyncUserProfileArn = string.Empty;  //取得使用者個人資料
        private string GetLevelRankingArn = string.Empty;  //取得特定關卡End任意取前十名
        private string StoreBuyGoodsArn = string.Empty;  //購商店商品
        private string OnlineLoggerArn = string.Empty;  //寄送後端的訊息到前端(DMZ)

        /// <summary>
        /// A directly constructed instance keeps every value empty and would fail CheckValidation,
        /// so instances are meant to come from CreateFromJson.
        /// </summary>
        public Lambdas () { }

        /// <summary>
        /// These getters have no setters, so values fixed at load time stay unchanged for the
        /// object's life.
        /// </summary>
        public string AskFriendsARN { get { return AskFriendsArn; } }
        public string GetConfigurationARN { get { return GetConfigurationArn; } }
        public string GetFriendsProgressARN { get { return GetFriendsProgressArn; } }
        public string SendHeartARN { get { return SendHeartArn; } }
        public string SendSNSTokenARN { get { return SendSNSTokenArn; } }
        public string ThirdPartyLoginARN { get { return ThirdPartyLoginArn; } }
        public string SyncUserProgressARN { get { return SyncUserProgressArn; } }
        public string UpdateUserProgressARN { get { return UpdateUserProgressArn; } }
        public string GetInboxARN { get { return GetInboxArn; } }
        public string GetLeaderboardRankingARN { get { return GetLeaderboardRankingArn; } }
        public string RedeemGiftCodeARN { get { return RedeemGiftCodeArn; } }
        public string SyncUserProfileARN { get { return SyncUserProfileArn; } }
        public string GetLevelRankingARN { get { return GetLevelRankingArn; } }
        public string StoreBuyGoodsARN { get { return StoreBuyGoodsArn; } }
        public string OnlineLoggerARN { get { return OnlineLoggerArn; } }

        /// <summary>
        /// Runs after reflection has filled the fields and catches a matching JSON entry whose
        /// FunctionArn is an empty string, which the key lookup alone would accept.
        /// </summary>
        private void CheckValidation() {
            Assert.IsFalse(string.IsNullOrEmpty(AskFriendsArn), @"string.IsNullOrEmpty(AskFriendsArn)");
            Assert.IsFalse(string.IsNullOrEmpty(GetConfigurationArn), @"string.IsNullOrEmpty(GetConfigurationArn)");
            Assert.IsFalse(string.IsNullOrEmpty(GetFriendsProgressArn), @"string.IsNullOrEmpty(GetFriendsProgressArn)");
            Assert.IsFalse(string.IsNullOrEmpty(SendHeartArn), @"string.IsNullOrEmpty(SendHeartArn)");
            Assert.IsFalse(string.IsNullOrEmpty(SendSNSTokenArn), @"string.IsNullOrEmpty(SendSNSTokenArn)");
            Assert.IsFalse(string.IsNullOrEmpty(ThirdPartyLoginArn), @"string.IsNullOrEmpty(ThirdPartyLoginArn)");
            Assert.IsFalse(string.IsNullOrEmpty(SyncUserProgressArn), @"string.IsNullOrEmpty(SyncUserProgressArn)");
            Assert.IsFalse(string.IsNullOrEmpty(UpdateUserProgressArn), @"string.IsNullOrEmpty(UpdateUserProgressArn)");
            Assert.IsFalse(string.IsNullOrEmpty(GetInboxArn), @"string.IsNullOrEmpty(GetInboxArn)");
            Assert.IsFalse(string.IsNullOrEmpty(GetLeaderboardRankingArn), @"string.IsNullOrEmpty(GetLeaderboardRankingArn)");
            Assert.IsFalse(string.IsNullOrEmpty(RedeemGiftCodeArn), @"string.IsNullOrEmpty(RedeemGiftCodeArn)");
            Assert.IsFalse(string.IsNullOrEmpty(SyncUserProfileArn), @"string.IsNullOrEmpty(SyncUserProfileArn)");
            Assert.IsFalse(string.IsNullOrEmpty(GetLevelRankingArn), @"string.IsNullOrEmpty(GetLevelRankingArn)");
            Assert.IsFalse(string.IsNullOrEmpty(StoreBuyGoodsArn), @"string.IsNullOrEmpty(StoreBuyGoodsArn)");
            Assert.IsFalse(string.IsNullOrEmpty(OnlineLoggerArn), @"string.IsNullOrEmpty(OnlineLoggerArn)");
        }

        /// <summary>
        /// Expects data to contain "Lambda" as an array of objects, each with FunctionName and
        /// FunctionArn members.
        /// </summary>
        public static Lambdas CreateFromJson(JsonData data) {
            var lambda = data[@"Lambda"];
            Assert.IsTrue(lambda != null, @"lambda != null");

            // Keyed by FunctionName, so entries whose names match no field are ignored.
            var arrayList = new Dictionary<string, string>();
            for(int i=0, length=lambda.Count; i<length; ++i) {
                string functionName = lambda[i][@"FunctionName"].ToString();
                // The indexer assignment overwrites, so if two entries share a FunctionName, the
                // later one wins.
                arrayList[functionName] = lambda[i][@"FunctionArn"].ToString();
            }

            var obj = new Lambdas();
            try {
                // NonPublic | Instance selects exactly the private instance fields, so the public
                // properties are not touched.
                var fields = obj.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
                foreach(FieldInfo field in fields) {
                    // A field name absent from the dictionary throws KeyNotFoundException. For
                    // example, an empty "Lambda" array fails on the first field, and the exception
                    // leaves CreateFromJson without returning an instance.
                    field.SetValue(obj, arrayList[field.Name]);
                }
            }
            catch (KeyNotFoundException e) {
                throw e;
            }
            // Validation must follow the reflection loop because it checks the values that the
            // loop has just set.
            obj.CheckValidation();
            return obj;
        }
    }
}
