/*
 * Holds the game's settings as plain classes that LitJson maps to and from JSON: the product
 * catalogue, per-screen UI settings, goods definitions, the leaderboard schedule and level retry
 * thresholds. Field initializers supply the values for keys the JSON omits. GameConfiguration
 * keeps one GameConfigurationWrapper through its base class. LoadFromPrefs restores it from
 * PlayerPrefs and falls back to the bundled "gameConfiguration" data when the stored copy was
 * saved by another app version, and SaveToPrefs stamps the current version before writing.
 * Product.Goods.Randomize turns a random value budget into concrete goods, pricing each one
 * through the products that the wrapper's goods section points at.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;
using Random = UnityEngine.Random;

namespace Belrino.Mahjong
{
    /// <summary>
    /// The wrapper instance lives in the base class's configuration field. This class only adds the
    /// version check, the bundled fallback and the non-null check after loading.
    /// </summary>
    public class GameConfiguration : BaseConfiguration<GameConfiguration.GameConfigurationWrapper>
    {
        #region types
        
        /// <summary>
        /// Root object of the JSON document; each public field is one top-level key.
        /// </summary>
        public class GameConfigurationWrapper
        {
            public AutoPopupLogic.AutoPopupConfigurationWrapper popupConfiguration;
            /// <summary>
            /// SaveToPrefs writes Application.version here, and LoadFromPrefs compares it to decide
            /// whether the stored copy is still usable.
            /// </summary>
            public string clientVersion = string.Empty;
            public bool useOnlineLogger = true;
            public List<Product> products = new List<Product>();
            public UI ui = new UI();
            public Goods goods = new Goods();
            /// <summary>
            /// Value of one souvenir in the same units as the randomizer budget. Randomize
            /// subtracts souvenirCount times this from the rolled budget, so 3 souvenirs at the
            /// default 10 remove 30.
            /// </summary>
            public int pricePerSouvenir = 10;
            /// <summary>
            /// Entries are thresholds on the zero-based absolute level index.
            /// GetLevelRetryInformation picks the one with the largest index not above the level.
            /// </summary>
            public List<LevelRetryInformation> levelRetryInformation = new List<LevelRetryInformation>();
            public List<ProfileSelectionData> profileSelectionData = new List<ProfileSelectionData>();
            public Leaderboard leaderboard = new Leaderboard();
            public List<string> filteredMobileAnalyticEvents = new List<string>();
            public string myLinkedCognitoId = string.Empty;
            
            /// <summary>
            /// When no thresholds are configured, returns a default LevelRetryInformation with
            /// index 0 and minRetryCountHard 0.
            /// </summary>
            public LevelRetryInformation GetLevelRetryInformation(LevelData level)
            {
                if (levelRetryInformation.IsNullOrEmpty())
                {
                    return new LevelRetryInformation();
                }

                // AbsoluteLevelNumber is one-based while the thresholds are zero-based.
                var absoluteLevelIndex = level.AbsoluteLevelNumber - 1;
                // Sorting in descending order and taking the first entry at or below the level
                // gives the closest lower threshold. With indices 0, 10 and 20, level 15 becomes
                // index 14, the order is 20, 10, 0, and the entry with index 10 is returned. The
                // list must hold an entry at or below every level index asked for, because First
                // throws InvalidOperationException when none matches.
                LevelRetryInformation ret = levelRetryInformation.OrderByDescending(i => i.index)
                    .First(i => absoluteLevelIndex >= i.index);

                return ret;
            }
            
            /// <summary>
            /// The assertion only fires when Unity assertions are enabled. With a non-empty list
            /// and an unknown id, List.Find returns null.
            /// </summary>
            public Product GetProductById(string id)
            {
                Assert.IsTrue(products.Any(), "products.Any()");
                return products.Find(p => p.id == id);
            }
            
            /// <summary>
            /// Keeps the order of ids and yields null in the matching slot for any id not in
            /// products.
            /// </summary>
            public List<Product> GetProductsByIds(IList<string> ids)
            {
                return (from id in ids select GetProductById(id)).ToList();
            }
        }

        
        public class Leaderboard
        {
            public TournamentInfo tournamentInfo = new TournamentInfo();
            public LeagueDefinition leagueDefinition = new LeagueDefinition();
            public string startDate = string.Empty;
            public string endDate = string.Empty;

            /// <summary>
            /// An empty endDate yields DateTime.MaxValue, so any comparison with a real date sees
            /// the end as later.
            /// </summary>
            public DateTime EndDate
            {
                get
                {
                    // ParseExact needs the string to match DataFramework.DateTimeFormat exactly
                    // and throws FormatException otherwise. RoundtripKind keeps a UTC or local
                    // marker in the string as the result's Kind instead of converting it.
                    return string.IsNullOrEmpty(endDate) ? DateTime.MaxValue :
                        DateTime.ParseExact(endDate, DataFramework.DateTimeFormat, 
                            System.Globalization.CultureInfo.InvariantCulture,
                            System.Globalization.DateTimeStyles.RoundtripKind);
                }
            }

            /// <summary>
            /// Mirrors EndDate: an empty startDate yields DateTime.MinValue, which is earlier than
            /// any real date.
            /// </summary>
            public DateTime StartDate
            {
                get
                {
                    return string.IsNullOrEmpty(startDate) ? DateTime.MinValue : 
                        DateTime.ParseExact(startDate, DataFramework.DateTimeFormat, 
                            System.Globalization.CultureInfo.InvariantCulture,
                            System.Globalization.DateTimeStyles.RoundtripKind);
                }
            }
            
            public class TournamentInfo
            {
                public int tournament;
                public int league;
                public int devision;
            }

            public class Reward
            {
                public int maxRank;
                public int minRank;
                public string productId;
            }
            
            public class LeagueDefinition
            {
                public int leagueId;
                public int playersPerDivision;
                public int promotionRanks;
                public int relegationRanks;
                public Reward[] rewards;
            }
        }

        public class UI
        {
            public class Leaderboard
            {
                public int minLevel;
            }

            public class DogChallenge
            {
                public string giftProductId = string.Empty;
                public int minAbsLevelNumber = 1;
                public Duration timeOut = new Duration();
                public int levelOffsetMin = 1;
                public int levelOffsetMax = int.MaxValue;
            }

            public class ShopPopup
            {
                public class Product
                {
                    public bool highlightButton;
                    public int iconIndex;
                    public string id = string.Empty;
                    public string tagLocId = string.Empty;
                }

                public List<Product> products = new List<Product>();
            }

            public class NewHeartsPopup
            {
                public string heartRefillProductId = string.Empty;
                public string freeHeartProductId = string.Empty;
                public Duration freeHeartCooldownDuration = new Duration();
                public string additionalHeartProductId = string.Empty;
                public List<string> unlimitedHeartProductIds = new List<string>();
            }
            
            public class LevelGift
            {
                public int minLevel;
                public string tier1_id = string.Empty;
                public string tier2_id = string.Empty;
                public string tier3_id = string.Empty;
            }
            
            public class Landmark
            {
                public List<string> productIds = new List<string>();
            }
            
            public class DailySpin
            {
                public int minLevel;
                public int minStars;
                public List<string> availablePrices = new List<string>();
            }

            public class TileSetsPopup
            {
                public class TileSet
                {
                    public int tileSetId;
                    public bool isSpecial;
                    public string productId = string.Empty;
                    public string locTagId = string.Empty;
                }

                public List<TileSet> tileSets = new List<TileSet>();
            }

            public class Challenges
            {
                public List<string> productIds = new List<string>();
            }
            
            public class FreeGoldAdManager
            {
                public float timeOutMinutes;
                public int maxAdCount;
                public string freeGoldProductId = string.Empty;
                public string firstFreeGoldProductId = string.Empty;
                public string followingFreeGoldProductId = string.Empty;
            }

            public class PlayPopup
            {
                public string boost1ProductId = string.Empty;
                public string boost2ProductId = string.Empty;
                public string boost3ProductId = string.Empty;
            }

            public class PowerUpBar
            {
                public class PowerUps
                {
                    public class PowerUp
                    {
                        public List<string> productIds = new List<string>();

                        /// <summary>
                        /// Repeats the last product once powerUpCount passes the end of the list.
                        /// With three ids, counts 0, 1 and 2 pick their own entry and 5 picks the
                        /// third. The list must be non-empty and the count non-negative, or the
                        /// index is out of range.
                        /// </summary>
                        public string GetProduct(int powerUpCount)
                        {
                            return productIds[Mathf.Min(powerUpCount, productIds.Count - 1)];
                        }
                    }

                    /// <summary>
                    /// The subclasses add no members; they only give each power-up slot its own
                    /// type.
                    /// </summary>
                    public class PowerUpBomb : PowerUp
                    {
                    }

                    public class PowerUpHint : PowerUp
                    {
                    }

                    public class ShufflePowerUp : PowerUp
                    {
                    }

                    public class TimePowerUp : PowerUp
                    {
                    }

                    public PowerUpBomb bomb = new PowerUpBomb();
                    public PowerUpHint hint = new PowerUpHint();
                    public ShufflePowerUp shuffle = new ShufflePowerUp();
                    public TimePowerUp time = new TimePowerUp();
                }

                public PowerUps powerUps = new PowerUps();
            }

            public class GiftPopup
            {
                public List<string> extraGiftProductIds = new List<string>();
                public string freeExtraGiftProductId = string.Empty;
                public Duration freeExtraGiftCooldownDuration = new Duration();
                public int minimumLevelIndexToBuy = 4;

                /// <summary>
                /// Uses the same clamping as PowerUp.GetProduct: the last id is reused for every
                /// count past the end, and an empty list or a negative count throws.
                /// </summary>
                public string GetExtraGiftProductId(int extaGiftCount)
                {
                    return extraGiftProductIds[Mathf.Min(extaGiftCount, extraGiftProductIds.Count - 1)];
                }
            }

            public class ConsumablesCaps
            {
                public int powerUpHint;
                public int powerUpBomb;
                public int powerUpShuffle;
                public int powerUpTime;
                public int boostHighlight;
                public int boostBombs;
                public int boostScore;
            }

            public class ContinuePopup
            {
                public Duration continueShowDuration = new Duration();
                public List<string> continueProductIds = new List<string>();

                /// <summary>
                /// Clamped like the other product lookups. For example, with two ids, continue
                /// counts 1, 2 and 3 all map to the second one.
                /// </summary>
                public string GetProduct(int continueCount)
                {
                    return continueProductIds[Mathf.Min(continueCount, continueProductIds.Count - 1)];
                }
            }


            public int minLevelSpin;
            public int minLevelTileSets;

            public DailySpin dailySpin = new DailySpin();
            public ShopPopup shopPopup = new ShopPopup();
            public ContinuePopup continuePopup = new ContinuePopup();
            public PowerUpBar powerUpBar = new PowerUpBar();
            public Leaderboard leaderboards = new Leaderboard();
            public PlayPopup playPopup = new PlayPopup();
            public Challenges challenges = new Challenges();
            public List<Landmark> landmarks = new List<Landmark>();
            public List<LevelGift> levelGifts = new List<LevelGift>();
            public LevelGift butterflyGift = new LevelGift();
            public NewHeartsPopup newHeartsPopup = new NewHeartsPopup();
            public GiftPopup giftPopup = new GiftPopup();
            public FreeGoldAdManager freeGoldAdManager = new FreeGoldAdManager();
            public TileSetsPopup tileSetsPopup = new TileSetsPopup();
            public DogChallenge dogChallenge = new DogChallenge();
            public ConsumablesCaps consumablesCaps = new ConsumablesCaps();
            public List<string> comebackStreakProducts = new List<string>();
            public string skipComebackDayProductId = string.Empty;
        }

        /// <summary>
        /// id is the key that GetProductById searches for. price.gold is the value Randomize uses
        /// to weigh a product-backed good against the budget.
        /// </summary>
        [Serializable]
        public class Product
        {
            [Serializable]
            public class Price
            {
                public int storeType;
                public int tier;
                public int gold;
                public string storeId = string.Empty;
                public string watch = string.Empty;
            }
            
            [Serializable]
            public class Goods
            {
                [Serializable]
                public class Good
                {
                    public int count;
                    public Duration duration = new Duration();

                    /// <summary>
                    /// Merges another good into this one by summing counts and durations; a null
                    /// argument leaves this good unchanged.
                    /// </summary>
                    public void AddGood(Good other)
                    {
                        if (other == null) { return; }
                        this.duration.AddDuration(other.duration);
                        this.count += other.count;
                    }
                }

                /// <summary>
                /// Settings for Randomize: a budget range, the candidate goods with their weights
                /// and price factors, and a minimum item count that is topped up with gold.
                /// </summary>
                public class Randomizer
                {
                    public class RandomizerGoods
                    {
                        public string good;
                        public float weight = 1f; // Weight in [0, infinity). Chance to happen is weight/sum of all weights of all goods
                        public float priceFactor = 1f;
                    }

                    /// <summary>
                    /// Inclusive bounds of the random budget. When both are zero, Randomize does
                    /// nothing and the product keeps its configured goods.
                    /// </summary>
                    public int minValue;
                    public int maxValue;
                    public List<RandomizerGoods> goods;

                    /// <summary>
                    /// Lower bound on the items from one Randomize call, counting picks, gold units
                    /// and souvenirs together. Any shortfall is paid out as extra gold.
                    /// </summary>
                    public int minGiftCount;

                    public Randomizer()
                    {
                        goods = new List<RandomizerGoods>();
                    }
                }

                public Good powerUpBomb = new Good();
                public Good powerUpTime = new Good();
                public Good powerUpHint = new Good();
                public Good powerUpShuffle = new Good();
                public Good boostHighlight = new Good();
                public Good boostBombs = new Good();
                public Good boostScore = new Good();
                public Good gift = new Good();
                public Good heart = new Good();
                public Good maxHeart = new Good();
                public Good gold = new Good();
                public Good spinToken = new Good();
                public Good skipDay = new Good();
                public List<int> pictureIds = new List<int>();
                public List<int> frameIds = new List<int>();
                public List<int> tileSetIds = new List<int>();

                public Randomizer randomizer = new Randomizer();
                
                /// <summary>
                /// The keys are the Good instances themselves, so they compare by reference;
                /// skipDay is not included. AddGoods relies on this initializer listing the goods
                /// in the same order for every instance.
                /// </summary>
                public Dictionary<Good, PopupSlotMachine.WS> GetAllGoodsWithWS()
                {
                    var allGoods = new Dictionary<Good, PopupSlotMachine.WS>
                    {
                        {powerUpBomb, PopupSlotMachine.WS.PowerUpBomb},
                        {powerUpTime, PopupSlotMachine.WS.PowerUpTime},
                        {powerUpHint, PopupSlotMachine.WS.Any},
                        {powerUpShuffle, PopupSlotMachine.WS.PowerUpShuffle},
                        {boostHighlight, PopupSlotMachine.WS.Any},
                        {boostBombs, PopupSlotMachine.WS.Any},
                        {boostScore, PopupSlotMachine.WS.Any},
                        {gift, PopupSlotMachine.WS.Any},
                        {heart, PopupSlotMachine.WS.Any},
                        {maxHeart, PopupSlotMachine.WS.Any},
                        {gold, PopupSlotMachine.WS.Gold},
                        {spinToken, PopupSlotMachine.WS.Any},
                    };
                    return allGoods;
                }

                /// <summary>
                /// Returns the twelve goods in the order the dictionary enumerates them. AddGoods
                /// pairs two such arrays by position.
                /// </summary>
                public Good[] GetAllGoods()
                {
                    return GetAllGoodsWithWS().Keys.ToArray();
                }
                
                /// <summary>
                /// Counts nine goods by a positive count and heart by a positive duration. gift,
                /// maxHeart and skipDay are never counted, so the result ranges from 0 to 10.
                /// </summary>
                public int NumberOfDifferentGoods()
                {
                    var count = 0;
                    if (powerUpBomb.count > 0) count++;
                    if (powerUpTime.count > 0) count++;
                    if (powerUpHint.count > 0) count++;
                    if (powerUpShuffle.count > 0) count++;
                    if (boostHighlight.count > 0) count++;
                    if (boostBombs.count > 0) count++;
                    if (boostScore.count > 0) count++;
                    if (gold.count > 0) count++;
                    if (spinToken.count > 0) count++;
                    // Hearts are counted only by duration, so a heart good that has a count but no
                    // duration adds nothing.
                    if (heart.duration.GetTimeSpan().TotalSeconds > 0.0) count++;

                    return count;
                }

                /// <summary>
                /// Replaces the twelve goods listed by GetAllGoodsWithWS with a random mix worth a
                /// rolled budget. Each pass lists every configured good whose value still fits the
                /// remaining budget, picks one by weight, adds one unit and subtracts its value.
                /// When nothing fits, the remainder is floored into gold and the loop ends. Goods
                /// named in randomizer.goods but absent from the name map below, such as heart or
                /// gift, are never picked.
                /// </summary>
                public void Randomize(GameConfigurationWrapper gameConfig, int souvenirCount = 0)
                {
                    // When both bounds are zero, the existing goods are left untouched.
                    if (randomizer.minValue == 0 && randomizer.maxValue == 0)
                    {
                        return;
                    }
                    
                    // value that we can spend on goods, reduced by souvenirs
                    var souvenirValue = souvenirCount * gameConfig.pricePerSouvenir;
                    // Integer Random.Range excludes its upper bound, hence the +1: min 20 and max
                    // 30 roll 20 to 30 inclusive. With 2 souvenirs at price 10, a roll of 25
                    // leaves 5. A budget at or below zero skips the loop entirely.
                    float restValue =  Random.Range(randomizer.minValue, randomizer.maxValue + 1) - souvenirValue;

                    // reset all goods
                    powerUpBomb = new Good();
                    // Fresh instances drop previous counts and durations. skipDay, pictureIds,
                    // frameIds and tileSetIds keep their values.
                    powerUpTime = new Good();
                    powerUpHint = new Good();
                    powerUpShuffle = new Good();
                    boostHighlight = new Good();
                    boostBombs = new Good();
                    boostScore = new Good();
                    gift = new Good();
                    heart = new Good();
                    maxHeart = new Good();
                    gold = new Good();
                    spinToken = new Good();
                    
                    // Maps each randomizable good name to the product whose gold price sets its
                    // value. Gold has no product because one gold unit is worth exactly 1. The
                    // order of entries here is the order of the running weight sums below.
                    var productIds = new Dictionary<string, string>
                    {
                        { "gold", string.Empty },
                        { "powerUpBomb", gameConfig.goods.powerUpBomb.basePriceProductId },
                        { "powerUpTime", gameConfig.goods.powerUpTime.basePriceProductId },
                        { "powerUpHint", gameConfig.goods.powerUpHint.basePriceProductId },
                        { "powerUpShuffle", gameConfig.goods.powerUpShuffle.basePriceProductId },
                        { "boostHighlight", gameConfig.goods.boostHighlight.basePriceProductId },
                        { "boostBombs", gameConfig.goods.boostBombs.basePriceProductId },
                        { "boostScore", gameConfig.goods.boostScore.basePriceProductId },
                        { "spinToken", gameConfig.goods.spinToken.basePriceProductId },
                    }; // skipDay missing

                    // Counts the units handed out, one per picked good plus every gold unit from
                    // the remainder, for the minGiftCount top-up.
                    var countRandomize = 0;
                    // Each pass either adds one unit or ends the loop by converting what is left
                    // into gold.
                    while (restValue > 0.0f)
                    {
                        var availableGoods = new List<Goods.Good>();
                        var availableGoodWeights = new List<float>();
                        var availableGoodValues = new List<float>();
                        var availableGoodStrings = new List<string>();
                        float currWeightSum = 0;
                        foreach (var kvp in productIds)
                        {
                            string goodString = kvp.Key;
                            // A name without a randomizer entry is skipped, so leaving a good out
                            // of randomizer.goods disables it.
                            var randomizerProperties = randomizer.goods.FirstOrDefault(s => s.good.Equals(goodString));
                            if (randomizerProperties == null) continue;

                            var goodValue = 0.0f;
                            if (goodString == "gold")
                            {
                                goodValue = 1.0f;
                            }
                            else
                            {
                                var productId = kvp.Value;
                                // Every randomizer entry other than gold needs a base price
                                // product with a positive gold price, listed in both the wrapper's
                                // goods section and its products list. The assertions check this
                                // in builds with assertions enabled.
                                Assert.IsTrue(!productId.IsNullOrEmpty(), "!productId.IsNullOrEmpty()");
                                var product = gameConfig.GetProductById(productId);
                                Assert.IsTrue(product != null, "product != null");
                                Assert.IsTrue(product.price.gold > 0, "product.price.gold > 0");
                                // The value is the base product's gold price scaled by
                                // priceFactor: a bomb product costing 10 gold with factor 1.5 uses
                                // up 15 of the budget.
                                goodValue = product.price.gold * randomizerProperties.priceFactor;
                            }
                        
                            // Add if fits in randomizer threshold
                            if (goodValue <= restValue)
                            {
                                // Only goods worth no more than the remaining budget enter the
                                // draw, so a pick can never take restValue below zero.
                                availableGoods.Add(GetGoodByName(randomizerProperties.good));
                                availableGoodValues.Add(goodValue);
                                currWeightSum += randomizerProperties.weight;
                                // Stores running sums rather than raw weights. Gold with weight 3
                                // followed by bomb with weight 1 stores 3 and 4, giving gold three
                                // quarters of the draws.
                                availableGoodWeights.Add(currWeightSum);
                                availableGoodStrings.Add(goodString);
                            }
                        }

                        // Nothing fits when the budget is below every candidate's value, for
                        // example 0.5 left when gold is worth 1; flooring then adds nothing and
                        // the rest of the budget is dropped. If gold has no randomizer entry, a
                        // remainder of 7 becomes 7 gold here.
                        if (!availableGoods.Any())
                        {
                            var goldAmount = (int)Mathf.Floor(restValue);
                            gold.count += goldAmount;
                            countRandomize += goldAmount;
                            restValue = 0.0f;
                        }
                        else
                        {
                            // Unity's float Random.Range includes both ends, so randVal never
                            // exceeds the last running sum and FindIndex always finds an entry.
                            var randVal = Random.Range(0.0f, currWeightSum);
                            // The first running sum at or above randVal wins: with sums 3 and 4, a
                            // draw of 2.6 picks gold and 3.5 picks the bomb.
                            var currIndex = availableGoodWeights.FindIndex(w => randVal <= w);
                            availableGoods[currIndex].count += 1;
                            countRandomize += 1; 
                            restValue -= availableGoodValues[currIndex];
                        }
                    }
                    
                    // Tops gold up so that picked units, gold units and souvenirs together reach
                    // minGiftCount. A minimum of 20 with 12 units and 3 souvenirs adds 5 gold, and
                    // Math.Max keeps the top-up from going negative.
                    var giftCount = Math.Max(0 , randomizer.minGiftCount - countRandomize - souvenirCount);
                    gold.count += giftCount;
                }
                
                /// <summary>
                /// Adds another Goods' counts and durations into these, good by good. pictureIds,
                /// frameIds, tileSetIds, skipDay and the randomizer are not merged.
                /// </summary>
                public void AddGoods(Goods other)
                {
                    if (other == null) { return; }
                    
                    var myGoods = GetAllGoods();
                    var otherGoods = other.GetAllGoods();
                    for (var i = 0; i < otherGoods.Length; i++)
                    {
                        var good = otherGoods[i];
                        if (good == null) { continue;}
                        // Index i refers to the same good in both arrays because GetAllGoods
                        // builds each of them from one fixed list.
                        myGoods[i].AddGood(good);
                    }
                }
                
                /// <summary>
                /// Maps randomizer names to fields and returns null for unknown names. Randomize
                /// only passes the keys of its own name map, and each of those resolves.
                /// </summary>
                private Good GetGoodByName(string goodName)
                {
                    if (goodName == "powerUpBomb") return powerUpBomb;
                    if (goodName == "powerUpTime") return powerUpTime;
                    if (goodName == "powerUpHint") return powerUpHint;
                    if (goodName == "powerUpShuffle") return powerUpShuffle;
                    if (goodName == "boostHighlight") return boostHighlight;
                    if (goodName == "boostBombs") return boostBombs;
                    if (goodName == "boostScore") return boostScore;
                    if (goodName == "gift") return gift;
                    if (goodName == "heart") return heart;
                    if (goodName == "maxHeart") return maxHeart;
                    if (goodName == "gold") return gold;
                    if (goodName == "spinToken") return spinToken;
                    return null;
                }
            }

            public string id = string.Empty;
            public Price price = new Price();
            public Goods goods = new Goods();

            /// <summary>
            /// Forwards collectibleCount as the souvenir count. Each collectible therefore lowers
            /// the budget by pricePerSouvenir and counts toward minGiftCount.
            /// </summary>
            public void RandomizeGoods(GameConfigurationWrapper gameConfig, int collectibleCount = 0)
            {
                goods.Randomize(gameConfig, collectibleCount);
            }
            
            public void AddGoods(Goods goods)
            {
                this.goods.AddGoods(goods);
            }
        }

        /// <summary>
        /// Global definitions per good type, separate from Product.Goods, which holds quantities.
        /// Randomize reads basePriceProductId from here to price each good.
        /// </summary>
        public class Goods
        {
            public class Heart : Good
            {
                public int maxHeartCountToScheduleFullHeartNotification;
                public int maxCount;
                public Duration respawnDuration = new Duration();
            }

            public class PowerUpTime : Good
            {
                public double powerUpSeconds = 60;
                public double specialSeconds = 20;
            }

            public class BoostScore : Good
            {
                public double timeMultiplier = 1.25;
            }

            public class BoostBombs : Good
            {
                public int bombCount = 2;
            }

            public class SpinToken : Good
            {
            }

            public class Good
            {
                /// <summary>
                /// Id of the product whose price.gold sets the value of one unit for Randomize.
                /// </summary>
                public string basePriceProductId;
            }

            public class PowerUpBomb : Good
            {
            }

            public class PowerUpShuffle : Good
            {
            }

            public class PowerUpHint : Good
            {
            }

            public class BoostHighlight : Good
            {
            }

            public class Gift : Good
            {
            }

            public class SkipDay : Good
            {
            }


            public PowerUpBomb powerUpBomb = new PowerUpBomb();
            public PowerUpHint powerUpHint = new PowerUpHint();
            public PowerUpTime powerUpTime = new PowerUpTime();
            public PowerUpShuffle powerUpShuffle = new PowerUpShuffle();
            public BoostHighlight boostHighlight = new BoostHighlight();
            public BoostBombs boostBombs = new BoostBombs();
            public BoostScore boostScore = new BoostScore();
            public Gift gift = new Gift();
            public Heart heart = new Heart();
            public SpinToken spinToken = new SpinToken();
            public SkipDay skipDay = new SkipDay();
        }

        /// <summary>
        /// Stores a length as a string so it round-trips through JSON. The parsed TimeSpan is
        /// cached in a private field, which the mapper leaves out.
        /// </summary>
        public class Duration
        {
            public string time = string.Empty;
            
            /// <summary>
            /// Zero doubles as the marker for "not parsed yet", so a zero duration is parsed again
            /// on each read.
            /// </summary>
            private TimeSpan timeSpan;

            
            public TimeSpan GetTimeSpan()
            {
                EnsureNotNull();
                return timeSpan;
            }

            /// <summary>
            /// Sums both lengths and writes the total back to time, so the serialized string
            /// matches the cached value; a null argument is ignored.
            /// </summary>
            public void AddDuration(Duration other)
            {
                if (other == null) { return; }
                EnsureNotNull();
                timeSpan += other.GetTimeSpan();
                // TimeSpan.ToString yields the constant format, for example "01:30:00" for 90
                // minutes, which TimeSpan.Parse reads back.
                time = timeSpan.ToString();
            }

            /// <summary>
            /// Parses time on first need, and an empty string stays zero. TimeSpan.Parse throws
            /// FormatException on a string it cannot read. Once a non-zero value is cached, later
            /// changes to time are only picked up through AddDuration.
            /// </summary>
            private void EnsureNotNull()
            {
                if (timeSpan == new TimeSpan())
                {
                    timeSpan = time.IsNullOrEmpty() ? new TimeSpan() : TimeSpan.Parse(time);
                }
            }
        }

        /// <summary>
        /// index is the zero-based absolute level index from which this entry applies, as used by
        /// GetLevelRetryInformation.
        /// </summary>
        public class LevelRetryInformation
        {
            public int index;
            public int minRetryCountHard;
        }

        #endregion

        /// <summary>
        /// Name passed to Encryption.GetCheckedJsonData for the bundled configuration.
        /// </summary>
        private const string ConfigurationFileName = "gameConfiguration";

        public GameConfiguration()
        {
        }

        /// <summary>
        /// Returns the live wrapper instance, so changes made through it are written by the next
        /// SaveToPrefs.
        /// </summary>
        public GameConfigurationWrapper Configuration
        {
            get { return configuration; }
        }

        /// <summary>
        /// After the base class restores the stored JSON, a version mismatch discards it: the key
        /// is deleted and the bundled configuration is loaded instead, so settings saved by another
        /// build do not carry over.
        /// </summary>
        public override void LoadFromPrefs()
        {
            base.LoadFromPrefs();

            // A stored copy lacking clientVersion keeps the empty default and so also fails this
            // check, unless Application.version is empty too.
            if (configuration.clientVersion != Application.version)
            {
                PlayerPrefs.DeleteKey(ConfigurationPrefsKey);
                LoadBaseConfig();
            }
        }

        /// <summary>
        /// Stamps the current app version before serializing, so LoadFromPrefs accepts this copy on
        /// the next load. A null configuration removes the stored copy instead.
        /// </summary>
        public override void SaveToPrefs()
        {
            if (configuration != null)
            {
                configuration.clientVersion = Application.version;
                PlayerPrefs.SetString(ConfigurationPrefsKey, JsonMapper.ToJson(configuration));
            }
            else
            {
                PlayerPrefs.DeleteKey(ConfigurationPrefsKey);
            }
        }

        public void LoadBaseConfig()
        {
            // Reads the bundled data through Encryption.GetCheckedJsonData, turns it back into
            // JSON text and hands it to the base class's UpdateContent.
            UpdateContent(Encryption.GetCheckedJsonData(ConfigurationFileName).ToJson());
        }

        /// <summary>
        /// Loading must end with a configuration. A null one throws UnityException here rather than
        /// failing later at the first access.
        /// </summary>
        protected override void OnLoaded()
        {
            base.OnLoaded();

            if (configuration == null)
            {
                throw new UnityException("configuration must be not null.");
            }
        }
    }
}
