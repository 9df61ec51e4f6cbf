/*
 * Shows the souvenir collectables needed for the current gate of the current world, fills one slot
 * per collectable with its progress, and prices the missing souvenirs in gold. OnEnable loads the
 * collectable indices into `collectables`, and every later step reads that array, so OnEnable must
 * run before a purchase. A purchase goes through VGHandler.BuyProduct, and ProcessResult acts on
 * the outcome. On success it raises each collectable to its required count, uploads the changed
 * indices and closes the collection on the level map. When the player is short of gold it opens
 * the shop instead.
 */
namespace Belrino.Mahjong
{
    using Extension;
    using System;
    using TMPro;
    using UnityEngine;
    using UnityEngine.Assertions;
    using UnityEngine.UI;

    public class CollectionContainer : MonoBehaviour
    {
        protected static UIContextManager UIContext => DataFramework.Instance.UiContextManager;

        protected static VirtualGoodsHandler VGHandler => DataFramework.Instance.VirtualGoodsHandler;

        protected static UserDataBehaviour UserData => DataFramework.Instance.UserData;

        protected static GameConfigBehaviour GameConfig => DataFramework.Instance.GameConfig;

        /// <summary>
        /// This indexes the user's world progress by the UI context's current world index, so both
        /// must refer to the same world.
        /// </summary>
        protected static WorldSetting CurrentWorldProgress => UserData.Progress.Worlds[UIContext.CurrentWorldIndex];

        protected static WorldData CurrentWorldData => UIContext.CurrentWorldData;

        /// <summary>
        /// The second gate's flag is checked first, so it yields 2 whatever GateClaimed holds; only
        /// GateClaimed gives 1, and neither gives 0.
        /// </summary>
        private uint CurrentGateIndex
        {
            get
            {
                var collection = CurrentWorldProgress.Collection;
                if (collection.SecondGateClaimed)
                {
                    return 2;
                }
                else if (collection.GateClaimed)
                {
                    return 1;
                }

                return 0;
            }
        }

        private const string NoSouvenirsLocTag = "pu_message_noLevelForSouvenir";

        [SerializeField] private TMP_Text priceText;

        [SerializeField] protected InterfaceTicketUi ticketUI;

        [SerializeField] protected SouvenirSlot[] souvenirSlots;

        [SerializeField] private LevelMapBehaviour levelMap;

        [SerializeField] private Button closeButton;

        /// <summary>
        /// Indices into the current world's collectable list for the current gate. This is null
        /// until OnEnable first runs.
        /// </summary>
        protected int[] collectables;

        protected virtual void OnEnable()
        {
            // This is read again on every enable, so a gate claimed while the view was hidden
            // changes which collectables are shown.
            collectables = UIContext.CurrentWorldData.CollectablesForGateIndex(CurrentGateIndex);

            UpdateSlots();

            ticketUI.OnProcessChanged(null);

            // The TextMeshPro sprite tag draws the coin icon in front of the price number.
            priceText.text = "<sprite=\"ShopCoin\" index=0>" + GetPriceForMissingSouvenirs();

            StartCoroutine(DelayedFTUESteps());
        }

        private System.Collections.IEnumerator DelayedFTUESteps()
        {
            // Waiting one frame lets the view finish enabling before the running tutorial is
            // advanced.
            yield return null;

            if (FTUEManager.Instance.IsRunningFTUE<ClosedBarrierReachedFTUE>())
            {
                FTUEManager.Instance.StepCurrentFTUE<ClosedBarrierReachedFTUE>(new FTUEBaseData());
            }
        }

        public void OnBuyButtonPressed()
        {
            GameConfiguration.Product product = new GameConfiguration.Product()
            {
                // Id format will be "GetAll x N" where N is the number of missing souvenirs.
                id = "GetAll x " + GetMissingSouvenirsCount(),

                price = new GameConfiguration.Product.Price()
                {
                    gold = GetPriceForMissingSouvenirs(),
                }
            };

            // The product is built on the spot from the current missing count and price, then
            // bought with silent tracking.
            VirtualGoodsHandler.ConsumeVirtualGoodResponseType response = VGHandler.BuyProduct(product, GoodAquiredTracking.Silent, false);

            ProcessResult(response);
        }

        /// <summary>
        /// For each unclaimed collectable, this adds the required count and subtracts the amount
        /// already collected; claimed ones add nothing. For example, required 3 with 1 collected
        /// and required 2 with 2 collected gives 2 + 0 = 2. The clamp to zero applies only to the
        /// final sum.
        /// </summary>
        public int GetMissingSouvenirsCount()
        {
            int missingSouvenirs = 0;
            foreach (var collectableIndex in collectables)
            {
                if (!CurrentWorldProgress.Collection.Collectables[collectableIndex].Claimed)
                {
                    missingSouvenirs += UIContext.CurrentWorldData.GetCollectibleData(collectableIndex).count;
                    missingSouvenirs -= CurrentWorldProgress.Collection.Collectables[collectableIndex].Amount;
                }
            }

            return Math.Max(0, missingSouvenirs);
        }

        private int GetPriceForMissingSouvenirs()
        {
            // Each missing souvenir costs the configured price, so 2 missing at 50 gold each costs
            // 100.
            return GetMissingSouvenirsCount() * GameConfig.GameConfiguration.pricePerSouvenir;
        }        

        protected virtual void UpdateSlots()
        {
            // The loop runs over `collectables`, so `souvenirSlots` needs at least that many
            // entries; any extra slots stay as they are.
            for (int i = 0; i < collectables.Length; i++)
            {
                UpdateSlot(souvenirSlots[i], collectables[i]);
            }
        }

        protected virtual void UpdateSlot(SouvenirSlot slot, int collectableIndex)
        {
            var collectable = CurrentWorldProgress.Collection.Collectables[collectableIndex];
            var required = UIContext.CurrentWorldData.GetCollectibleData(collectableIndex).count;
            // A claimed collectable shows as full, whatever amount is stored.
            var current = collectable.Claimed ? required : collectable.Amount;

            slot.UpdateWithData(
                new SouvenirSlotData(current, required, UIContext.CurrentWorldAssets.GetSouvenier((uint)collectableIndex)),
                false);
        }

        private void Awake()
        {
            Assert.IsFalse(souvenirSlots.IsNullOrEmpty(), $"{nameof(souvenirSlots)}.IsNullOrEmpty()");
        }        

        private void ProcessResult(VirtualGoodsHandler.ConsumeVirtualGoodResponseType result)
        {
            switch (result)
            {
                case VirtualGoodsHandler.ConsumeVirtualGoodResponseType.Successful:

                    // HasLevelProgress is read from this new struct to decide whether max progress
                    // is uploaded.
                    var maxProgressBackup = new UserProgress.ProgressStruct();
                    var upload = new System.Collections.Generic.List<int>();
                    foreach (var collectableIndex in collectables)
                    {
                        // The amount is raised one step at a time until it reaches the required
                        // count, and each index is recorded for upload only once.
                        while (CurrentWorldProgress.Collection.Collectables[collectableIndex].Amount < UIContext.CurrentWorldData.GetCollectibleData(collectableIndex).count)
                        {
                            if (!upload.Contains(collectableIndex))
                            {
                                upload.Add(collectableIndex);
                            }

                            CurrentWorldProgress.Collection.IncreaseCollectableAmount(collectableIndex, UIContext.CurrentWorldData);
                        }
                    }
                    // Only collectables whose amount changed are sent, keyed by the current world
                    // index.
                    UserData.UploadCollectablesSpecific(UIContext.CurrentWorldIndex, upload.ToArray());

                    if (maxProgressBackup.HasLevelProgress)
                    {
                        UserData.UploadProgressSpecific(UserData.Progress.MaxWorld, UserData.Progress.MaxLevel);
                    }
                    levelMap.CloseCollection();

                    break;
                // Any other result does nothing, and the collection stays open.
                case VirtualGoodsHandler.ConsumeVirtualGoodResponseType.InsufficentQuantity:
                    PopupManager.Instance.ShowPU(PopupType.Shop, OpenFlags.None, new ShopPopupData());
                    break;
            }
        }
    }
}
