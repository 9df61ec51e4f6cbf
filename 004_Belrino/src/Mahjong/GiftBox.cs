/*
 * Runs an animated gift box that, once opened, turns a reward package into flying icons that land
 * on matching items in a reward collection. Open builds two parallel lists, RewardsItems and
 * collectionItems, where index i of one is the icon and index i of the other is the collection
 * item it lands on. ShowRewards must come after Open, because it reads both lists; it animates
 * every icon, adds each icon's value to its target, and finally runs the callback. A single
 * CommandQueue, advanced in Update, first drives the idle jump loop and is then replaced by the
 * reward animation. Souvenirs are created before goods, so they come first in the lists and fly
 * first.
 */
namespace Belrino.Mahjong {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Extension;
    using UnityEngine;
    using UnityEngine.Assertions;
    using UnityEngine.UI;
    using CommandLibrary;
    using TMPro;

    public class GiftBox : MonoBehaviour {
        [SerializeField]
        private Button button = null;
        [SerializeField]
        private Button goldButton = null;
        [SerializeField]
        private TMP_Text goldPriceText = null;

        [SerializeField]
        private InterfaceReward iconPrefab = null;

        [SerializeField]
        private Animator animator = null;

        [SerializeField]
        private IconProvider iconProvider = null;
        
        [SerializeField]
        private Text boxRaycastTarget = null;

        [SerializeField]
        private GameObject innerGlow = null;

        [SerializeField]
        private GameObject top_LevelWon1 = null;
        [SerializeField]
        private GameObject top_LevelWon2 = null;
        [SerializeField]
        private GameObject top_LevelWon3 = null;
        [SerializeField]
        private GameObject top_LandmarkFixed = null;
        [SerializeField]
        private GameObject top_Facebook = null;
        [SerializeField]
        private GameObject top_Support = null;
        [SerializeField]
        private GameObject top_IAP = null;
        [SerializeField]
        private GameObject top_DailySpin = null;
        [SerializeField]
        private GameObject top_SlotMachine = null;

        [SerializeField]
        private GameObject top_Tournament1 = null;
        [SerializeField]
        private GameObject top_Tournament2 = null;
        [SerializeField]
        private GameObject top_Tournament3 = null;
        [SerializeField]
        private GameObject top_Tournament4 = null;
        [SerializeField]
        private GameObject top_Challange1 = null;
        [SerializeField]
        private GameObject top_Challange2 = null;
        [SerializeField]
        private GameObject top_Challange3 = null;

        [SerializeField]
        private GameObject bottom_LevelWon1 = null;
        [SerializeField]
        private GameObject bottom_LevelWon2 = null;
        [SerializeField]
        private GameObject bottom_LevelWon3 = null;
        [SerializeField]
        private GameObject bottom_LandmarkFixed = null;
        [SerializeField]
        private GameObject bottom_Facebook = null;
        [SerializeField]
        private GameObject bottom_Support = null;
        [SerializeField]
        private GameObject bottom_IAP = null;
        [SerializeField]
        private GameObject bottom_DailySpin = null;
        [SerializeField]
        private GameObject bottom_SlotMachine = null;
        [SerializeField]
        private GameObject bottom_Tournament1 = null;
        [SerializeField]
        private GameObject bottom_Tournament2 = null;
        [SerializeField]
        private GameObject bottom_Tournament3 = null;
        [SerializeField]
        private GameObject bottom_Tournament4 = null;
        [SerializeField]
        private GameObject bottom_Challange1 = null;
        [SerializeField]
        private GameObject bottom_Challange2 = null;
        [SerializeField]
        private GameObject bottom_Challange3 = null;

        [SerializeField]
        private ParticleSystemRenderer[] particleRenderers = null;
        [SerializeField]
        private GameObject[] objectsToDisableForLevelGifts = null;
        [SerializeField]
        private RewardCollection ownRewardCollection = null;
        [SerializeField]
        private RewardCollection ownRewardCollectionLevelGift = null;
        /// <summary>
        /// Set in Open to either the level-gift collection or the normal one; every icon and
        /// collection item is parented or looked up there.
        /// </summary>
        private RewardCollection rewardCollection;

        /// <summary>
        /// Parallel to RewardsItems: each CreateGood or CreateCollectible call adds one entry to
        /// both, so ShowRewards can pair them by index.
        /// </summary>
        private List<InterfaceReward> collectionItems;
        private WinPUCollectionContainer souvenirs;
        private float animationSpeedFactor;

        public List<InterfaceReward> RewardsItems { get; private set; }
        public bool IsOpen { get; private set; }

        private Action callback;
        private GiftType giftType;
        private bool isLevelGift;

        /// <summary>
        /// Number of distinct reward kinds, computed in Open before any item is created and passed
        /// to every GetOrCreateItem call.
        /// </summary>
        private int differentItemCount;

        /// <summary>
        /// Write-only. Shows only the top and bottom decoration pair that matches the value. IAP,
        /// SimpleBox and Tournament5 share the IAP art, and a value with no pair here leaves every
        /// decoration hidden.
        /// </summary>
        public GiftType GiftType {
            set {
                giftType = value;
                top_LevelWon1.SetActive(giftType == GiftType.LevelWon1);
                top_LevelWon2.SetActive(giftType == GiftType.LevelWon2);
                top_LevelWon3.SetActive(giftType == GiftType.LevelWon3);
                bottom_LevelWon1.SetActive(giftType == GiftType.LevelWon1);
                bottom_LevelWon2.SetActive(giftType == GiftType.LevelWon2);
                bottom_LevelWon3.SetActive(giftType == GiftType.LevelWon3);

                top_LandmarkFixed.SetActive(giftType == GiftType.LandmarkFixed);
                bottom_LandmarkFixed.SetActive(giftType == GiftType.LandmarkFixed);

                top_Facebook.SetActive(giftType == GiftType.Facebook);
                bottom_Facebook.SetActive(giftType == GiftType.Facebook);

                top_Support.SetActive(giftType == GiftType.Support);
                bottom_Support.SetActive(giftType == GiftType.Support);

                top_IAP.SetActive(giftType == GiftType.IAP || giftType == GiftType.SimpleBox || giftType == GiftType.Tournament5);
                bottom_IAP.SetActive(giftType == GiftType.IAP || giftType == GiftType.SimpleBox || giftType == GiftType.Tournament5);

                top_DailySpin.SetActive(giftType == GiftType.DailySpin);
                bottom_DailySpin.SetActive(giftType == GiftType.DailySpin);

                top_SlotMachine.SetActive(giftType == GiftType.SlotMachine);
                bottom_SlotMachine.SetActive(giftType == GiftType.SlotMachine);

                top_Tournament1.SetActive(giftType == GiftType.Tournament1);
                bottom_Tournament1.SetActive(giftType == GiftType.Tournament1);

                top_Tournament2.SetActive(giftType == GiftType.Tournament2);
                bottom_Tournament2.SetActive(giftType == GiftType.Tournament2);

                top_Tournament3.SetActive(giftType == GiftType.Tournament3);
                bottom_Tournament3.SetActive(giftType == GiftType.Tournament3);

                top_Tournament4.SetActive(giftType == GiftType.Tournament4);
                bottom_Tournament4.SetActive(giftType == GiftType.Tournament4);

                top_Challange1.SetActive(giftType == GiftType.Challange1);
                bottom_Challange1.SetActive(giftType == GiftType.Challange1);

                top_Challange2.SetActive(giftType == GiftType.Challange2);
                bottom_Challange2.SetActive(giftType == GiftType.Challange2);

                top_Challange3.SetActive(giftType == GiftType.Challange3);
                bottom_Challange3.SetActive(giftType == GiftType.Challange3);
            }
        }

        public Button Button {
            get { return button; }
        }

        public Button GoldButton {
            get {
                return goldButton;
            }
        }

        public TMP_Text GoldPriceText {
            get {
                return goldPriceText;
            }
        }

        /// <summary>
        /// Advanced each frame by Update. It holds the idle loop until ShowRewards swaps in a new
        /// queue, which drops any idle commands still pending.
        /// </summary>
        private CommandQueue queue = new CommandQueue();

        /// <summary>
        /// Turns off raycasts on the box's text so that it no longer takes clicks.
        /// </summary>
        public void RemoveClickTarget() {
            boxRaycastTarget.raycastTarget = false;
        }

        public void IncreaseToGift2() {
            animator.SetTrigger("increase1");
        }

        public void IncreaseToGift3() {
            animator.SetTrigger("increase2");
        }

        /// <summary>
        /// Only these three references are checked; the other serialized fields are used without
        /// checks.
        /// </summary>
        private void Awake() {
            Assert.IsTrue(button != null, "button != null");

            Assert.IsTrue(goldButton != null, "goldButton != null");
            Assert.IsTrue(goldPriceText != null, "goldPriceText != null");
        }

        void Start() {
            IdleTimer();
        }

        private void Update() {
            if (queue != null) {
                queue.Update(Time.deltaTime);
            }
        }

        /// <summary>
        /// Self-rescheduling loop: wait a random 1.5 to 5 seconds, trigger the jump, then enqueue
        /// itself again. It stops at the first re-entry after Open sets IsOpen, or when ShowRewards
        /// replaces the queue.
        /// </summary>
        private void IdleTimer() {
            if (IsOpen)
                return;

            queue.Enqueue(Commands.WaitForSeconds(UnityEngine.Random.Range(1.5f, 5f)));
            queue.Enqueue(Commands.Do(() => { this.animator.SetTrigger("IdleJump1"); }));
            queue.Enqueue(Commands.Do(() => { this.IdleTimer(); }));
        }

        /// <summary>
        /// Hides the particles by disabling their renderers.
        /// </summary>
        public void Clean() {
            Array.ForEach(particleRenderers, p => p.enabled = false);
        }

        /// <summary>
        /// Sets up the box for ShowRewards. goods and collectibles become hidden icons and their
        /// collection targets, the callback is stored for the end of the animation, and the speed
        /// factor scales every later delay and tween.
        /// </summary>
        public void Open(WinPUCollectionContainer souvenirs, List<int> collectibles, GameConfiguration.Product.Goods goods, Action afterEffectAction, float animationSpeedFactor, bool isLevelGift, Canvas particleReferenceCanvas) {
            // Places the particles one sorting order above the given canvas, on its layer, so they
            // render over it.
            particleRenderers.Foreach(p => {
                p.sortingOrder = particleReferenceCanvas.sortingOrder + 1;
                p.sortingLayerName = particleReferenceCanvas.sortingLayerName;
            });

            this.animationSpeedFactor = animationSpeedFactor;
            this.isLevelGift = isLevelGift;

            this.souvenirs = souvenirs;
            IsOpen = true;
            animator.SetTrigger("Open");

            callback = afterEffectAction;

            RewardsItems = new List<InterfaceReward>();
            collectionItems = new List<InterfaceReward>();

            // Level gifts use their own collection and hide extra objects.
            if (isLevelGift) {
                this.rewardCollection = ownRewardCollectionLevelGift;
                foreach (var g in objectsToDisableForLevelGifts) {
                    g.SetActive(false);
                }
            }
            else {
                this.rewardCollection = ownRewardCollection;
            }

            // Souvenirs add one kind per distinct index, for example collectibles [3, 3, 7] add 2.
            // This must be done before the create calls below, because each call passes the count
            // on.
            differentItemCount = goods.NumberOfDifferentGoods();
			if (collectibles != null) {
				differentItemCount += collectibles.ToList().GroupBy(c => c).Count();
			}

            // Collectibles are created before goods, so they take the first indexes and get the
            // shortest delays in ShowRewards.
            if (collectibles != null) {
                collectibles.ForEach(CreateCollectible);
            }

            if (goods != null) {
                CreateGoods(goods);
            }

            // Moves the box to the end of its parent's children, so it draws over its siblings.
            transform.SetAsLastSibling();
        }

        /// <summary>
        /// Creates one icon for one souvenir entry. A repeated index in collectibles gives one icon
        /// per occurrence, each passing the same index to GetOrCreateItem.
        /// </summary>
        private void CreateCollectible(int souvenirIndex) {
            var reward = Instantiate(iconPrefab);

            // IconType must be set before SouvenirSprite: the IconType setter hides the souvenir
            // image and the SouvenirSprite setter shows it again.
            reward.IconType = IconType.Souvenier;
			reward.SouvenirSprite = DataFramework.Instance.UiContextManager.CurrentWorldAssets.GetSouvenier((uint)souvenirIndex).collectedAsset;
            reward.SouvenirIndex = souvenirIndex;
            reward.Amount = 1;
            reward.Duration = new TimeSpan();

            // Every icon starts hidden, at zero scale, at the collection's origin; ShowRewards
            // gives it its start scale and offset and makes it visible.
            reward.transform.SetParent(rewardCollection.transform, false);
            reward.gameObject.SetActive(false);
            reward.gameObject.transform.localScale = Vector3.zero;
            reward.transform.localPosition = Vector3.zero;

            reward.ShowOnlyIcon();
            RewardsItems.Add(reward);
            collectionItems.Add(rewardCollection.GetOrCreateItem(souvenirIndex, reward.SouvenirSprite, differentItemCount));
        }

        /// <summary>
        /// Makes one icon per unit of each count, so a count of 3 gives three icons. Hearts become
        /// a single icon carrying the whole duration, and only when that duration is above zero.
        /// Gold comes last and is split into denominations.
        /// </summary>
        private void CreateGoods(GameConfiguration.Product.Goods goods) {
            for (int i = 0; i < goods.powerUpBomb.count; i++) {
                CreateGood(IconType.PowerUpBomb, new TimeSpan());
            }

            for (int i = 0; i < goods.powerUpTime.count; i++) {
                CreateGood(IconType.PowerUpTime, new TimeSpan());
            }

            for (int i = 0; i < goods.powerUpHint.count; i++) {
                CreateGood(IconType.PowerUpHint, new TimeSpan());
            }

            for (int i = 0; i < goods.boostBombs.count; i++) {
                CreateGood(IconType.BoostBombs, new TimeSpan());
            }

            for (int i = 0; i < goods.boostScore.count; i++) {
                CreateGood(IconType.BoostScore, new TimeSpan());
            }

            for (int i = 0; i < goods.boostHighlight.count; i++) {
                CreateGood(IconType.BoostHighlight, new TimeSpan());
            }

            for (int i = 0; i < goods.powerUpShuffle.count; i++) {
                CreateGood(IconType.PowerUpShuffle, new TimeSpan());
            }

            for (int i = 0; i < goods.spinToken.count; i++) {
                CreateGood(IconType.SpinToken, new TimeSpan());
            }
            
            if (goods.heart.duration.GetTimeSpan().TotalSeconds > 0) {
				CreateGood(IconType.UnlimitedHearts, goods.heart.duration.GetTimeSpan());
			}

            CreateGoldGoods(goods.gold.count);
        }

        /// <summary>
        /// Creates one flying icon of amount 1 and records its collection target.
        /// </summary>
        private void CreateGood(IconType icon, TimeSpan duration) {
            var reward = Instantiate(iconPrefab);

            reward.IconType = icon;
            reward.Amount = 1;
            reward.Duration = duration;

            reward.transform.SetParent(rewardCollection.transform, false);
            reward.transform.localScale = Vector3.zero;
            reward.transform.localPosition = Vector3.zero;
            reward.gameObject.SetActive(false);

            reward.ShowOnlyIcon();

            RewardsItems.Add(reward);

            // All gold denominations share one Gold collection item, while the flying icon keeps
            // its denomination so ShowRewards can add the right value.
            if (icon == IconType.Gold10 || icon == IconType.Gold100 || icon == IconType.Gold1000) {
                icon = IconType.Gold;
            }

            collectionItems.Add(rewardCollection.GetOrCreateItem(icon, differentItemCount, duration));
        }

        /// <summary>
        /// Greedy split with strict comparisons. For 1234 the loop makes one Gold1000 (234 left),
        /// two Gold100 (34), three Gold10 (4) and four Gold, ten icons in all. Exactly 1000 is not
        /// above 1000, so it gives nine Gold100, nine Gold10 and ten Gold. Zero or negative amounts
        /// give no icons.
        /// </summary>
        private void CreateGoldGoods(int amount) {
            int amountLeft = amount;
            while (amountLeft > 0) {
                if (amountLeft > 1000) {
                    amountLeft -= 1000;
                    CreateGood(IconType.Gold1000, new TimeSpan());
                }
                else if (amountLeft > 100) {
                    amountLeft -= 100;
                    CreateGood(IconType.Gold100, new TimeSpan());
                }
                else if (amountLeft > 10) {
                    amountLeft -= 10;
                    CreateGood(IconType.Gold10, new TimeSpan());
                }
                else {
                    amountLeft -= 1;
                    CreateGood(IconType.Gold, new TimeSpan());
                }
            }
        }

        public void EndGlow() {
            innerGlow.SetActive(false);
        }

        /// <summary>
        /// Replacing the queue here ends the idle loop and drops anything still pending on it.
        /// </summary>
        public void ShowRewards() {
            queue = new CommandQueue();

            AudioController.Instance.PlayAudio(SoundEffectType.GiftOpening);

            List<CommandDelegate> cq = new List<CommandDelegate>();
            // Icon i waits 0.001 + 0.2 * i * animationSpeedFactor seconds, so with a factor of 1
            // the third icon starts at about 0.4 s. The sound pitch also rises by 0.1 per index.
            for (int i = 0; i < RewardsItems.Count(); i++) {
                var delay = i;
                var reward = RewardsItems[i];
                var collectionItem = collectionItems[i];
                float finalScale = 1.0f;
                var targetPos = collectionItem.TargetPos;

                // Runs when the icon lands. It adds the icon's value (1000, 100, 10, or 1 for
                // everything else) to the shared collection item and bounces it. For souvenirs it
                // also raises the stored collectable count.
                Action endAction = () => {
                    int amount = 1;
                    if (reward.IconType == IconType.Gold10) {
                        amount = 10;
                    }
                    else if (reward.IconType == IconType.Gold100) {
                        amount = 100;
                    }

                    if (reward.IconType == IconType.Gold1000) {
                        amount = 1000;
                    }

                    collectionItem.Amount += amount;

                    rewardCollection.BounceContainer(collectionItem.transform);

                    if (reward.IsSouvenir) {
                        souvenirs.IncreaseCollectableAmount(reward.SouvenirIndex);
                    }
                };

                // Starts small and slightly above the box, with a random sideways offset of up to
                // 30 units, so icons do not overlap.
                reward.transform.localScale = Vector3.one * 0.2f;

                reward.transform.AddLocalX(UnityEngine.Random.Range(-30f, 30f));
                reward.transform.AddLocalY(37);

                
                // Arc height above the box; level gifts use a lower arc.
                var yMultiplyer = isLevelGift ? 210f : 330f;

                // The peak lies 40% of the way along x from the box to the target (box x 0 and
                // target x 500 give 200), raised by yMultiplyer plus a small random jitter.
                var midPos = new Vector2(transform.position.x + (targetPos.x - transform.position.x) / 2.5f, UnityEngine.Random.Range(-0.3f, 0.3f) + transform.position.y + yMultiplyer);

                // Each icon grows to full size while rising to midPos over 0.4 × factor seconds,
                // then flies to its target over 0.65 × factor seconds, then applies endAction and
                // hides.
                cq.Add(Commands.Sequence(
                    Commands.WaitForSeconds(0.001f + .2f * delay * animationSpeedFactor),
                    Commands.Do(() => {
                        reward.gameObject.SetActive(true);
                    }),
                    Commands.Do(() => {
                        AudioController.Instance.PlayAudio(SoundEffectType.ButtonPop, 1.0f + 0.1f * delay);
                    }),

                    Commands.Parallel(
                        Commands.ScaleTo( reward.gameObject, Vector3.one, animationSpeedFactor * .4f, Ease.InOutSin()),
                        Commands.MoveToSeparateEase(reward.transform as RectTransform, midPos,  animationSpeedFactor *.4f, Ease.InSin(), Ease.OutSin())),

                    Commands.Parallel(
                        Commands.ScaleTo(reward.gameObject, Vector3.one * finalScale, animationSpeedFactor * .65f, Ease.InOutSin()),
                        Commands.MoveToSeparateEase(reward.transform as RectTransform, targetPos, animationSpeedFactor * .65f, Ease.OutSin(), Ease.InSin())),

                    Commands.Do(() => { endAction(); reward.gameObject.SetActive(false); })
                    )
                );
            }

          // All icon sequences run together; their own start delays make them stagger.
          queue.Enqueue(Commands.Parallel(cq.ToArray()));

            // Enqueued after the parallel block, so the callback runs only once every icon has
            // landed and been counted.
            if (callback != null) {
                queue.Enqueue(Commands.Do(() => callback()));
            }
        }
    }
}
