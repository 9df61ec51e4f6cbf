/*
 * Runs the loading screen. After the title animation delay and the bar's fade-in, it loads
 * MenuScene additively while filling the bar. It then gives the measured load time, the bar and
 * the transfer object to the InterfaceTitle tagged TitleParent. Finally it removes the temporary
 * camera and itself.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;

namespace Belrino.Mahjong
{
	/// <summary>
	/// Loads game scene.
	/// </summary>
	public class GameLoadingBehaviour : MonoBehaviour
	{
		#region Members

		[SerializeField] private Camera tempCam;

		[SerializeField] private LoadingBar loadingBar;

		[SerializeField] private GameObject transferObj;

		[SerializeField] private Animator titleAnimator;

		#endregion
		#region IEnumerator

		private IEnumerator Start()
		{
			DataFramework.Instance.AnalyticsDataDispatcher.Init();
			DataFramework.Instance.ScreenObserver.Current = Screens.Loading;
			yield return new WaitForSeconds(1.9f); // wait for animation to reach the loading bar

			titleAnimator.enabled = false;

			yield return loadingBar.FadeIn();

			AsyncOperation async = SceneManager.LoadSceneAsync("MenuScene", LoadSceneMode.Additive);

			float lastWidth = 0f;

			DateTime startTime = DateTime.UtcNow;

			while (!async.isDone)
			{
				// Scales progress to at most 75% and never lets the bar shrink. For example,
				// progress 0.9 gives 0.675.
				float width = Mathf.Max(async.progress * 0.75f, lastWidth);
				lastWidth = width;

				loadingBar.FillAmount = width;
				yield return null;
			}
			DateTime endTime = DateTime.UtcNow;
			TimeSpan timeSpan = (endTime - startTime);
			// This is looked up only after loading finishes, so an object tagged TitleParent with
			// an InterfaceTitle must exist by then.
			GameObject animParent = GameObject.FindGameObjectWithTag("TitleParent");
			InterfaceTitle interfaceTitle = animParent.GetComponent<InterfaceTitle>();
			interfaceTitle.TransferGameSceneLoadingTime(timeSpan.TotalSeconds);

			interfaceTitle.PassObjects(loadingBar, transferObj);

			yield return null;
			titleAnimator.enabled = true;
			tempCam.enabled = false;
			DestroyImmediate(tempCam.gameObject);
			Destroy(gameObject);
		}
		#endregion

		#region MONOBEHAVIOUR
		private void Awake()
		{
			Assert.IsTrue(tempCam != null, "tempCam != null");
			Assert.IsTrue(loadingBar != null, "loadingBar != null");
		}
		#endregion
	}
}
