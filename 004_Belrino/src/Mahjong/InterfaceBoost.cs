/*
 * A boost button that shows either a count badge or a buy-with-gold bar and switches between
 * locked and unlocked looks by toggling its child objects and the button sprite. Selection is
 * handed to the attached InterfaceSelectButton. Inside this class only SetEnabled changes the lock
 * object, so IsLocked follows the last SetEnabled call or the scene's starting state. The help
 * button opens a notice popup with the text localized from helpLocTag.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class InterfaceBoost : MonoBehaviour, ISelectable
    {
        [SerializeField]
        private GameObject circleGO = null;

        [SerializeField]
        protected GameObject buyGoldBarGO = null;

        [SerializeField]
        private TMP_Text buyGoldBarText = null;

        [SerializeField]
        protected GameObject amountGO = null;

        [SerializeField]
        protected TMP_Text amountText = null;

        [SerializeField]
        private InterfaceSelectButton selection = null;

        [SerializeField]
        private string helpLocTag = null;

        [SerializeField]
        private GameObject helpGO = null;

        [SerializeField]
        private GameObject iconGO = null;

        [SerializeField]
        private GameObject lockGO = null;

        [SerializeField]
        private Image buttonImage = null;
        [SerializeField]
        private Sprite unlockedButtonSprite = null;
        [SerializeField]
        private Sprite lockedButtonSprite = null;

        public bool IsSelected { get { return selection.IsSelected; } }

        /// <summary>
        /// Locked state is not stored separately; it is read from whether the lock object is
        /// active.
        /// </summary>
        public bool IsLocked { get { return lockGO.activeSelf; } }

        /// <summary>
        /// Only the listed references and the help tag are asserted; buyGoldBarGO, buyGoldBarText
        /// and helpGO may be left empty, which is why their users check for null first.
        /// </summary>
        protected virtual void Awake()
        {
            Assert.IsTrue(circleGO != null, "circleGO != null");
            Assert.IsTrue(amountGO != null, "amountGO != null");
            Assert.IsTrue(amountText != null, "amountText != null");
            Assert.IsTrue(lockGO != null, "lockGO != null");
            Assert.IsTrue(selection != null, "selection != null");
            Assert.IsFalse(string.IsNullOrEmpty(helpLocTag), "string.IsNullOrEmpty(helpLocTag)");
        }

        public void OnHelpButtonTriggered()
        {
            PopupManager.Instance.ShowPU(PopupType.Message, OpenFlags.None, new MessageData()
            {
                messageType = PopupMessageType.Notice,
                uniqueMessage = I2.Loc.ScriptLocalization.Get(helpLocTag)
            });
        }

        public void HideGoldObject()
        {
            if (buyGoldBarGO != null) buyGoldBarGO.SetActive(false);
        }

        public void HideCountObject()
        {
            if (circleGO != null) circleGO.SetActive(false);
        }

        public void ShowCountObject()
        {
            if (circleGO != null) circleGO.SetActive(true);
        }

        public void HideHelpObject()
        {
            if (helpGO != null) helpGO.SetActive(false);
        }

        /// <summary>
        /// Disabling also deselects the boost, so a locked boost cannot stay selected; enabling
        /// does not select it again.
        /// </summary>
        public virtual void SetEnabled(bool enable)
        {
            circleGO.SetActive(enable);
            if (buyGoldBarGO != null) buyGoldBarGO.SetActive(enable);
            lockGO.SetActive(!enable);
            iconGO.SetActive(enable);
            buttonImage.sprite = enable ? unlockedButtonSprite : lockedButtonSprite;
            if (!enable) SetSelected(false);
        }

        public void SetAmount(int amount, BoostTypes type)
        {
            Assert.IsTrue(amount >= 0, "amount >= 0");
            // With amount 0 the gold bar shows and the amount and circle hide; with amount 3 the
            // gold bar hides and the amount and circle show.
            if (buyGoldBarGO != null) buyGoldBarGO.SetActive(amount <= 0);
            if (amountGO != null) amountGO.SetActive(amount > 0);
            circleGO.SetActive(amount > 0);
            // A cap above zero gives text such as "3/5" for amount 3 and cap 5; a cap of zero or
            // less shows only "3".
            int amountCap = DataFramework.Instance.GameConfig.GetAmountCapForBoost(type);
            amountText.text = amountCap > 0 ? amount + "/" + amountCap : amount.ToString();
        }

        public void SetPrice(int price)
        {
            if (buyGoldBarText != null) buyGoldBarText.text = price.ToString();
        }

        /// <summary>
        /// Unlike SetSelected, this stores the flag in StartSelected instead of calling Select or
        /// Deselect.
        /// </summary>
        public void SetAutoSelected(bool selected)
        {
            selection.StartSelected = selected;
        }

        public virtual void SetSelected(bool selected)
        {
            if (selected) selection.Select();
            else selection.Deselect();
        }
    }
}
