/*
 * Level map page: returns -1 as its minimum level and empty block text, forwards each width change
 * to the level map, and overrides Awake with an empty body, so the base Awake is not called.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class PageMaps : UIPageBase
    {
	    protected override int MinAbsLevel
	    {
		    get { return -1; }
	    }

        protected override string BlockText { get { return string.Empty; } }

        // Notification that View was changed, possibly to update visualization
        protected override void OnWidthChanged()
        {
            levelMap.Width = Width;
        }

        // Initialization
        protected override void Awake()
        {

        }

        [SerializeField]
        private LevelMapBehaviour levelMap;
    }
}
