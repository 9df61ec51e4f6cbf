/*
 * Holds a static reference to the MahjongScene's manager and its GameController, and gives
 * CommandLibrary coroutines to load that scene additively or unload it. The instance is set in
 * Awake and cleared when an unload starts, so Instance throws whenever the scene is not loaded.
 */
namespace Belrino.Mahjong
{
    using CommandLibrary;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Assertions;
    using UnityEngine.SceneManagement;

    public class MahjongSceneManager : MonoBehaviour
    {
        /// <summary>
        /// This throws instead of returning null, so callers never work on a stale or missing
        /// manager.
        /// </summary>
        public static MahjongSceneManager Instance
        {
            get
            {
                if (instance == null)
                {
                    throw new System.NullReferenceException("MahjongSceneManager is null. Load the MahjongScene before trying to access the MahjongSceneManager.");
                }

                return instance;
            }
        }

        public GameController GameController => gameController;

        private static MahjongSceneManager instance;

        [SerializeField] private GameController gameController;

        private void Awake()
        {
            instance = this;

            Assert.IsTrue(gameController != null, $"{nameof(gameController)} != null");

            // If no world name has been set yet, a default world view is loaded so the scene has
            // content.
            if (string.IsNullOrEmpty(DataFramework.Instance.AssetBundleManager.CurrentWorldName))
            {
                DataFramework.Instance.AssetBundleManager.LoadGameView("Paris", null, null);
            }
        }

        public static IEnumerator<CommandDelegate> WaitForUnloaded()
        {
            var scene = SceneManager.GetSceneByName("MahjongScene");
            if (!scene.IsValid() || !scene.isLoaded)
            {
                yield break;
            }
            // The reference is cleared before the async unload begins, so Instance throws during
            // the unload too.
            instance = null;
            var unloadOperation = SceneManager.UnloadSceneAsync(scene);

            while (!unloadOperation.isDone)
            {
                yield return Commands.WaitForFrames(1);
            }

            // This frees assets that only the unloaded scene used.
            Resources.UnloadUnusedAssets();
        }

        public static IEnumerator<CommandDelegate> WaitForLoaded()
        {
            var scene = SceneManager.GetSceneByName("MahjongScene");
            // If the scene is already loaded, the loader still waits one frame, so callers always
            // see at least one frame pass.
            if (scene.IsValid() && scene.isLoaded)
            {
                yield return Commands.WaitForFrames(1);
                yield break;
            }

            AsyncOperation loadOperation = SceneManager.LoadSceneAsync("MahjongScene", LoadSceneMode.Additive);

            while (!loadOperation.isDone)
            {
                yield return Commands.WaitForFrames(1);
            }

            // One more frame passes after isDone before the caller continues.
            yield return Commands.WaitForFrames(1);
        }
    }
}
