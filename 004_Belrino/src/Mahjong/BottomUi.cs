/*
 * Switches between menu pages laid out side by side in a horizontal strip. Start sizes each page
 * to the screen width, places page i at i times that width and offsets the strip so the map page
 * is in view. Each button, wired in Awake, calls ShowPage with its index, which notifies the pages
 * and enqueues a scroll that Update advances every frame. The store shortcuts find the store page
 * by type and then set its focus.
 */
using System;
using System.Linq;
using CommandLibrary;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    /// <summary>
    /// The bottom bar: one button per menu page. The pages lie side by side, one screen wide each,
    /// and a button scrolls its page into view. The map page shows first.
    /// </summary>
    public class BottomUi : MonoBehaviour
    {
        private const float ScrollDuration = 0.3f;

        [SerializeField] private RectTransform pageContent;
        [SerializeField] private UIPageBase[] pages;
        [SerializeField] private Button[] pageButtons;

        /// <summary>
        /// Index into pages of the page in view; it changes as soon as a scroll begins, not when
        /// the scroll ends.
        /// </summary>
        private int currentPage;
        private float pageWidth;
        /// <summary>
        /// The running scroll, or null when none runs; showing a new page replaces it, so a scroll
        /// still moving is dropped and the next one starts from wherever the strip stands.
        /// </summary>
        private CommandQueue scrollQueue;

        public static BottomUi Instance { get; private set; }

        public Button MapButton
        {
            get { return GetButton<PageMaps>(); }
        }

        public Button TournamentButton
        {
            get { return GetButton<PageLeaderBoard>(); }
        }

        public Button SocialButton
        {
            get { return GetButton<PageSocial>(); }
        }

        public void ShowStoreWithGoldFocus()
        {
            ShowPage<PageStore>().FocusGold();
        }

        public void ShowStoreWithHeartsFocus()
        {
            ShowPage<PageStore>().FocusHearts();
        }

        private Button GetButton<T>() where T : UIPageBase
        {
            return pageButtons[Array.FindIndex(pages, p => p is T)];
        }

        private T ShowPage<T>() where T : UIPageBase
        {
            ShowPage(Array.FindIndex(pages, p => p is T));
            return (T)pages[currentPage];
        }

        /// <summary>
        /// Scrolls to the page; the page left hears it scrolled out, the new one scrolled in.
        /// </summary>
        private void ShowPage(int index)
        {
            if (index == currentPage)
            {
                return;
            }

            // The leaving page is told before currentPage moves, and the arriving one right away,
            // while the strip has yet to move.
            pages[currentPage].OnScreenScrolledOut();
            currentPage = index;

            var position = new Ref<Vector2>(() => pageContent.anchoredPosition, value => pageContent.anchoredPosition = value);
            scrollQueue = new CommandQueue();
            // The strip moves left by whole page widths: with a width of 1080 and index 2 it eases
            // to x = -2160, where page 2 sits at 2160.
            scrollQueue.Enqueue(Commands.ChangeTo(position, new Vector2(-index * pageWidth, pageContent.anchoredPosition.y), ScrollDuration, Ease.OutSin()));

            pages[currentPage].OnScreenScrolledIn();
        }

        private void Awake()
        {
            Assert.IsTrue(pageContent != null, "pageContent != null");
            Assert.IsTrue(pages.Length == pageButtons.Length, "pages.Length == pageButtons.Length");
            Assert.IsTrue(pages.OfType<PageMaps>().Any(), "pages has PageMaps");

            Instance = this;

            for (int i = 0; i < pageButtons.Length; i++)
            {
                // Copied on each pass, since the loop variable is shared by every closure and
                // would read pageButtons.Length once the loop ends.
                int index = i;
                pageButtons[i].onClick.AddListener(() => ShowPage(index));
            }
        }

        private void Start()
        {
            pageWidth = ResolutionHelper.GetScreenWidth();
            for (int i = 0; i < pages.Length; i++)
            {
                pages[i].Width = pageWidth;
                pages[i].Rect.anchoredPosition = new Vector2(i * pageWidth, pages[i].Rect.anchoredPosition.y);
            }

            currentPage = Array.FindIndex(pages, p => p is PageMaps);
            pageContent.anchoredPosition = new Vector2(-currentPage * pageWidth, pageContent.anchoredPosition.y);
        }

        private void Update()
        {
            // The queue is released once Update returns true, so later frames skip it.
            if (scrollQueue != null && scrollQueue.Update(Time.deltaTime))
            {
                scrollQueue = null;
            }
        }

        private void OnDestroy()
        {
            // Clears the static reference only if it still points to this bar.
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
