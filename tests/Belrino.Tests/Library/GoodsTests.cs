/*
 * Tests product goods. Config builds a configuration in which the bomb power-up is priced from a
 * product "bomb" costing 50 gold. Gift builds a product whose randomizer rolls a fixed value and
 * hands out bombs or gold. RandomizeGoods receives the configuration and a souvenir count, and
 * AddGoods merges one goods set into another.
 */
using Belrino.Mahjong;
using Xunit;
using Goods = Belrino.Mahjong.GameConfiguration.Product.Goods;

namespace Belrino.Tests.Library
{
    /// <summary>
    /// A product's goods: rolling random goods within the product's value, and adding goods.
    /// </summary>
    public class GoodsTests
    {
        private static GameConfiguration.GameConfigurationWrapper Config()
        {
            var config = new GameConfiguration.GameConfigurationWrapper();
            var bomb = new GameConfiguration.Product { id = "bomb" };
            bomb.price.gold = 50;
            config.products.Add(bomb);
            // The bomb's worth comes from the product named by basePriceProductId, here 50 gold,
            // which the totals below rely on.
            config.goods.powerUpBomb.basePriceProductId = "bomb";
            return config;
        }

        private static GameConfiguration.Product Gift(int value, int minGiftCount)
        {
            var gift = new GameConfiguration.Product { id = "gift" };
            // The minimum and maximum are equal, so the roll is fixed and the resulting goods can
            // be checked exactly.
            gift.goods.randomizer.minValue = value;
            gift.goods.randomizer.maxValue = value;
            gift.goods.randomizer.minGiftCount = minGiftCount;
            gift.goods.randomizer.goods.Add(new Goods.Randomizer.RandomizerGoods { good = "powerUpBomb" });
            gift.goods.randomizer.goods.Add(new Goods.Randomizer.RandomizerGoods { good = "gold" });
            return gift;
        }

        [Fact]
        public void RandomGoodsSpendTheRolledValueLessTheSouvenirs()
        {
            var gift = Gift(130, 0);
            gift.RandomizeGoods(Config(), 2);

            // 130 less 2 souvenirs at 10 each: bombs at 50 gold plus single gold make up 110.
            Assert.Equal(110, gift.goods.powerUpBomb.count * 50 + gift.goods.gold.count);

            // Souvenirs worth more than the roll leave only the top-up to the minimum gift count.
            var poor = Gift(30, 5);
            // The 4 souvenirs are worth 40, more than the 30 rolled; a minimum of 5 gifts less 4
            // souvenirs leaves one good, which comes out as a single gold and no bomb.
            poor.RandomizeGoods(Config(), 4);
            Assert.Equal(0, poor.goods.powerUpBomb.count);
            Assert.Equal(1, poor.goods.gold.count);

            // Fixed goods stay as they are.
            var fixedProduct = new GameConfiguration.Product();
            fixedProduct.goods.heart.count = 2;
            fixedProduct.RandomizeGoods(Config());
            Assert.Equal(2, fixedProduct.goods.heart.count);
        }

        [Fact]
        public void AddedGoodsSumPerGoodExceptSkipDay()
        {
            var product = new GameConfiguration.Product();
            product.goods.gold.count = 100;
            product.goods.skipDay.count = 1;
            var more = new Goods();
            more.gold.count = 50;
            more.powerUpTime.count = 2;
            more.skipDay.count = 1;

            // Gold adds up to 100 + 50 = 150 and powerUpTime to 0 + 2 = 2, while skipDay stays at
            // 1 rather than becoming 2.
            product.AddGoods(more);

            Assert.Equal(150, product.goods.gold.count);
            Assert.Equal(2, product.goods.powerUpTime.count);
            Assert.Equal(1, product.goods.skipDay.count);
        }
    }
}
