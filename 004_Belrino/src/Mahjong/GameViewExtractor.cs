/*
 * Sets the scene up on Awake. It asserts that the output directory exists and both references are
 * set, then disables the game controller component and shows or hides the UI object according to
 * uiEnabled.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class GameViewExtractor : MonoBehaviour
	{
		[SerializeField]
		private string outputPath;

		[SerializeField]
		private GameController gameController;

		[SerializeField]
		private GameObject uiObject;

		[SerializeField]
		private bool uiEnabled;

		void Awake()
		{
			Assert.IsTrue(Directory.Exists(outputPath), "Directory.Exists(outputPath)");
			Assert.IsTrue(gameController != null, "gameController != null");
			Assert.IsTrue(uiObject != null, "uiObject != null");

			gameController.enabled = false;
			uiObject.SetActive(uiEnabled);
		}
	}
}
