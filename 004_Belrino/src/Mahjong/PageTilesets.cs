using I2.Loc;
using UnityEngine;
using UnityEngine.Assertions;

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

        protected override void Awake()
        {
            base.Awake();
            Assert.IsTrue(levelMap != null, "levelMap != null");
        }
    }
}
