/*
 * Lists the localization languages as buttons in a scroll view and switches language on click.
 * OnEnable builds one item per language and OnDisable destroys them, so the list is rebuilt on
 * every opening. Choosing a language applies it, closes this popup and shows a notice message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Belrino.Extension;
using I2.Loc;
using TMPro;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class PopupLanguages : PopupBase
    {
        readonly List<GameObject> itemList = new List<GameObject>();

        [SerializeField]
        RectTransform scrollView;

        [SerializeField]
        GameObject itemPrefab;

        /// <summary>
        /// Names removed from the list returned by the localization manager before items are built.
        /// </summary>
        static readonly string[] FilteredLanguageNames = { "Comment", "Notes", "Video reference" };
        static readonly string LocaPrefix = "pu_languages_";
        static readonly string LanguageChangedLocaId = "pu_languages_info";
        static readonly float DistanceBetweenItems = 115f;
        static readonly float ItemSizeBuffer = 14f;

        protected override void OnDisable()
        {
            ClearItems();
            base.OnDisable();
        }

        void OnEnable()
        {
            CreateItems();
        }

        void Awake()
        {
            Assert.IsTrue(scrollView != null, "scrollView != null");
            Assert.IsTrue(itemPrefab != null, "itemPrefab != null");
        }

        void CreateItems()
        {
            var languages = LocalizationManager.GetAllLanguages();

            Array.ForEach(FilteredLanguageNames, l => languages.Remove(l));

            // Content height is buffer plus spacing times count; five languages give 14 + 115 × 5
            // = 589.
            scrollView.sizeDelta = new Vector2(scrollView.sizeDelta.x, ItemSizeBuffer + DistanceBetweenItems * languages.Count);

            for (var i = 0; i < languages.Count; i++)
            {
                var item = Instantiate(itemPrefab);
                itemList.Add(item);

                item.transform.SetParent(scrollView, false);
                // Item i is moved down by 115 × i from the prefab's local position, so item 2 sits
                // 230 units lower.
                item.transform.localPosition += new Vector3 { y = DistanceBetweenItems * -i };

                // A fresh copy per iteration, so each listener captures its own index rather than
                // the shared loop variable.
                int index = i;

                var buttn = item.GetComponent<Button>();
                buttn.onClick.AddListener(() => { OnLanguageSelected(languages[index]); });

                var text = item.GetComponentInChildren<TMP_Text>();
                // The label key is the prefix plus the lower-cased language name, so "English"
                // reads "pu_languages_english".
                text.text = ScriptLocalization.Get(LocaPrefix + languages[i].ToLowerInvariant());
            }
        }

        void ClearItems()
        {
            itemList.ForEach(item => Destroy(item));
            itemList.Clear();
        }

        void OnLanguageSelected(string language)
        {
            DataFramework.Instance.I2LocalizationInitializer.SetLanguage(language);
            ClosePU(false);
            // The notice text is looked up after SetLanguage has been called.
            PopupManager.ShowPU(PopupType.Message, OpenFlags.None, new MessageData
            {
                messageType = PopupMessageType.Notice,
                uniqueMessage = ScriptLocalization.Get(LanguageChangedLocaId)
            });
        }
    }
}
