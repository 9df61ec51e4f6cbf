/*
 * Shows the front camera feed over a landmark background. When the player takes a selfie, the
 * whole screen is captured and saved as a PNG in the temporary cache, and that file is handed to a
 * native Android sharing class. UpdatePopup resets the error flag and starts the camera. Update
 * keeps the preview turned to the camera's reported rotation. Closing, whether from the back
 * button or after a share attempt, stops the camera, runs the close transition and shows an error
 * message if sharing failed. The background sprite is loaded from Resources on enable and released
 * on disable.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using CommandLibrary;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using I2.Loc;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Popup that is used to share a Selfie.
    /// </summary>
    public class PopupSelfie : PopupBase
    {
        #region Properties

        private static UIContextManager UIContext
        {
            get { return DataFramework.Instance.UiContextManager; }
        }

        private static FBHandler FbHandler
        {
            get { return DataFramework.Instance.FBHandler; }
        }

        #endregion

        #region Constants

        /// <summary>
        /// Localization keys. The title text is a format string that receives the localized city
        /// name.
        /// </summary>
        private static string I2LocTagShareTitle = "selfie_sharing_header";

        private static string I2LocTagShareDescription = "selfie_sharing_message";

        #endregion

        #region Serialized Members

        [SerializeField]
        private Image backgroundImage = default(Image);

        [SerializeField]
        private Image landmarkImage = default(Image);

        [SerializeField]
        private RawImage selfieRawImage = default(RawImage);

        [SerializeField]
        private GameObject blendOutGO = default(GameObject);

        #endregion

        #region Members

        private WebCamTexture texture;

        /// <summary>
        /// The preview's rotation as set in the scene, taken in Awake. Each frame's camera rotation
        /// is applied on top of it, so rotations never build up.
        /// </summary>
        private Quaternion baseRotation;

        /// <summary>
        /// Set by SharePicture when sharing fails and read when closing to decide whether an error
        /// message is queued. UpdatePopup clears it each time the popup opens.
        /// </summary>
        private bool errorOccured;

        #endregion

        #region Events

        public void OnBackButtonClicked()
        {
            //stop texture
            if (texture != null)
            {
                texture.Stop();
            }


            PopupManager.Instance.SetPlaneLayerToPu(true);

            // The steps run in order: wait for the transition in, close this popup, wait for the
            // transition out, and only then the optional error message.
            CommandQueue commandQueue = new CommandQueue();

            //wait for the transition to fully finish (the close animation of the potentially closed popups)
            commandQueue.Enqueue(
                                 Commands.Coroutine(() => PopupManager.Instance.WaitForTransitionIn(TransitionType.Bushes)));

            commandQueue.Enqueue(
                                 Commands.Do(() => PopupManager.Instance.ClosePU(false)));

            commandQueue.Enqueue(
                                 Commands.Coroutine(PopupManager.Instance.WaitForTransitionOut));

            if (errorOccured)
            {
                commandQueue.Enqueue(
                                     Commands.Do(
                                                 () =>
                                                 PopupBase.PopupManager.ShowPU(PopupType.Message, OpenFlags.None,
                                                                               new MessageData
                                                                               {
                                                                                   messageType = PopupMessageType.Error,
                                                                                   errorType = ErrorType.Unknown,
                                                                               })));
            }

            // The queue runs as a coroutine on the popup manager, not on this popup, so it keeps
            // going after this popup is closed and disabled.
            PopupBase.PopupManager.StartCoroutine(commandQueue.WaitTillFinished());
        }

        public void OnTakeSelfieButtonClicked()
        {
            //stop texture
            if (texture != null)
            {
                texture.Stop();
            }

            // The overlay is hidden before the capture, which runs at the end of the frame, so it
            // is left out of the screenshot.
            blendOutGO.SetActive(false);

            StartCoroutine(SharePicture());
        }

        private IEnumerator SharePicture()
        {
            // ReadPixels needs the frame to be completely rendered, so the capture waits until the
            // end of the frame.
            yield return new WaitForEndOfFrame();

            int width = Screen.width;
            int height = Screen.height;
            Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();

            // The file name has one-second precision, so two captures within the same second write
            // to the same file.
            string path = Path.Combine(Application.temporaryCachePath,
                                       DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");

            byte[] bytes = tex.EncodeToPNG();

            try
            {
                File.WriteAllBytes(path, bytes);

                string cityName = ScriptLocalization.Get(string.Format("worldName_{0}", UIContext.CurrentWorldData.WorldName));

                using (var sharingClass = new AndroidJavaClass("com.melvolor.mahjongcity.Sharing"))
                {
                    // The native call returns an empty string on success. Any other text is thrown
                    // so that it reaches the shared catch block.
                    string res = sharingClass.CallStatic<string>("share", path, ScriptLocalization.Get(I2LocTagShareDescription), string.Format(ScriptLocalization.Get(I2LocTagShareTitle), cityName), "Share with", "com.melvolor.mahjongcity.fileprovider");
                    
                    if (!string.IsNullOrEmpty(res))
                    {
                        throw new UnityException(res);
                    } 
                }

                // Analytics and the achievement are only reached when writing and sharing did not
                // throw.
                Analytics.FireSelfieShared(new AnalyticsDataDispatching.AnalyticsShareData()
                                           {
                                               ShareType = "LandmarkSelfie",
                                           },
                                           AnalyticsDataDispatching.AnalyticsFireMode.Instant);

                if (GooglePlayGames.PlayGamesPlatform.Instance.localUser.authenticated)
                {
                    GooglePlayGames.PlayGamesPlatform.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID", null);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);

                errorOccured = true;
            }

            // The popup closes whether or not sharing succeeded. errorOccured decides whether the
            // error message follows.
            OnBackButtonClicked();
        }

        #endregion

        #region PopupBase overrides

        protected override void UpdatePopup(PopupDataBase newData)
        {
            landmarkImage.enabled = false;
            blendOutGO.SetActive(true);

            errorOccured = false;

            // FirstOrDefault on this struct gives its default value when there is no front camera,
            // which is why it is compared with default. In that case texture stays null and the
            // preview stays empty.
            WebCamDevice device = WebCamTexture.devices.FirstOrDefault(d => d.isFrontFacing);

            if (!device.Equals(default(WebCamDevice)))
            {
                texture = new WebCamTexture(device.name);
                texture.Play();

                selfieRawImage.texture = texture;
            }
        }

        #endregion


        #region UnityEvents

        private void Update()
        {
            if (texture != null && texture.isPlaying)
            {
                // A videoRotationAngle of 90 turns the preview 90 degrees about the back axis,
                // relative to baseRotation.
                selfieRawImage.transform.rotation = baseRotation * Quaternion.AngleAxis(texture.videoRotationAngle, Vector3.back);
            }
        }

        private void Awake()
        {
            Assert.IsTrue(backgroundImage != null, "backgroundImage != null");
            Assert.IsTrue(landmarkImage != null, "landmarkImage != null");
            Assert.IsTrue(selfieRawImage != null, "selfieRawImage != null");
            Assert.IsTrue(blendOutGO != null, "blendOutGO != null");

            baseRotation = selfieRawImage.transform.rotation;
        }

        private void OnEnable()
        {
            backgroundImage.sprite = Resources.Load<Sprite>("SelfieScreen");
        }

        private void Start()
        {
            float screenHeight = ResolutionHelper.GetScreenHeight();

            // The background is only ever enlarged, scaled evenly until it is as tall as the
            // screen. A height of 1600 on a 2000-high screen gives a factor of 1.25, which also
            // widens it.
            if ((backgroundImage.transform as RectTransform).sizeDelta.y < screenHeight)
            {
                float factor = screenHeight / (backgroundImage.transform as RectTransform).sizeDelta.y;

                (backgroundImage.transform as RectTransform).sizeDelta = (backgroundImage.transform as RectTransform).sizeDelta * factor;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            backgroundImage.sprite = null;

            // Once the sprite reference is cleared, unloading unused assets lets the texture
            // loaded in OnEnable be freed.
            Resources.UnloadUnusedAssets();
        }
        #endregion
    }
}
