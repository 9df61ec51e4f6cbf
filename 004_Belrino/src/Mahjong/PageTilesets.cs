using CommandLibrary;
using I2.Loc;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    /// <summary>
    /// The tile sets page, from which butterfly levels start; they run as the city map's levels do.
    /// </summary>
    public class PageTilesets : UIPageBase
    {
        [SerializeField] private LevelMapBehaviour levelMap;

        protected override int MinAbsLevel
        {
            get { return GameConfig.GameConfiguration.ui.minLevelTileSets; }
        }

        protected override string BlockText
        {
            get { return string.Format(ScriptLocalization.Get("pa_tilesets_unlock"), MinAbsLevel); }
        }

        public void ShowPlayPU(LevelData level, LevelContext context)
        {
            levelMap.ShowPlayPU(level, context);
        }

        /// <summary>
        /// On opening, the event's item gets the event's tile set, the level starter and its goal, and the butterflies
        /// won since are counted up (the goal reached ends the event); a running tile sets tutorial goes on to the play
        /// button.
        /// </summary>
        public override void OnScreenScrolledIn()
        {
            var starter = GetComponentInChildren<ButterflyLevelStarter>(true);
            var eventData = GameConfig.TileSetEventConfiguration.EventWrapper;
            starter.Item.TileSetId = eventData.tileSetID;
            starter.Item.LevelStarter = levelMap;
            starter.Item.SetProgress(starter.Item.Collected, eventData.butterflyAmount);
            var queue = new CommandQueue();
            queue.Enqueue(starter.UpdateProcess());
            StartCoroutine(queue.WaitTillFinished());

            if (FTUEManager.IsRunningFTUE<TilesetsFTUE>())
            {
                FTUEManager.StepCurrentFTUE<TilesetsFTUE>(new TilesetsFTUEData { playButton = starter.GetComponentInChildren<Button>(true) });
            }
        }

        protected override void Awake()
        {
            base.Awake();
            Assert.IsTrue(levelMap != null, "levelMap != null");
        }
    }
}
