/*
 * Drives one landmark on the city map. It works out whether the landmark can be claimed from the
 * current world's star count, hides the unclaimed overlay once it is claimed, and builds the
 * reveal animation as a command sequence. The landmark finds its own progress entry by matching
 * its StarsNeeded value against the current world's landmark list. Enabling it subscribes to
 * progress changes and refreshes at once; disabling or destroying it unsubscribes. The selfie
 * button gathers the Android permissions it needs, requests any that are missing and, once all are
 * granted, opens the selfie popup through a transition queue run by the popup manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandLibrary;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class Landmark : MonoBehaviour
    {
        [SerializeField]
        private LandmarkData data;

        [SerializeField]
        private SpriteRenderer unclaimedSpriteRenderer;
        [SerializeField]
        private GameObject unclaimedGO;

        [SerializeField]
        private Button selfieButton;

        [SerializeField]
        private _2dxFX_NewTeleportation2 teleportShader;
        [SerializeField]
        private _2dxFX_Shiny_Reflect reflectShader;

        private bool isClaimable;

        private static PopupManager popupManager
        {
            get
            {
                return PopupManager.Instance;
            }
        }
        private static UIContextManager UIContext
        {
            get { return DataFramework.Instance.UiContextManager; }
        }
        private static UserDataBehaviour UserData
        {
            get { return DataFramework.Instance.UserData; }
        }
        private static MainThreadDispatcher MainThreadDispatcher
        {
            get
            {
                return DataFramework.Instance.MainThreadDispatcher;
            }
        }
        private static GameConfigBehaviour GameConfig
        {
            get { return DataFramework.Instance.GameConfig; }
        }

        /// <summary>
        /// True while the reveal sequence runs. OnSettingsChanged then leaves unclaimedGO alone, so
        /// the animation stays in control of it.
        /// </summary>
        public bool InTransition { get; set; }

        public CitySign CitySign { get; set; }

        public Button SelfieButton
        {
            get { return selfieButton; }
        }

        /// <summary>
        /// Finds this landmark in the current world by its StarsNeeded value. The first match wins,
        /// -1 means no match, and the list is rebuilt on every read.
        /// </summary>
        private int CurrentLandmarkIndex
        {
            get
            {
                return UIContext.CurrentWorldData.Landmarks.ToList().FindIndex(l => l.StarsNeeded == data.StarsNeeded);
            }
        }

        private WorldSetting CurrentWorldProgress
        {
            get { return UserData.Progress.Worlds[UIContext.CurrentWorldIndex]; }
        }

        public LandmarkData Data
        {
            get { return data; }
        }

        public bool IsClaimable
        {
            get { return isClaimable; }
            set { isClaimable = value; }
        }

        /// <summary>
        /// Only the first landmark of the first world offers a selfie.
        /// </summary>
        public bool CanBeSelfie
        {
            get { return UIContext.CurrentWorldIndex == 0 && CurrentLandmarkIndex == 0; }
        }

        /// <summary>
        /// Returns the reveal animation without running it; the caller must run the delegate. Both
        /// shader values are reset at the start, so the sequence can be replayed.
        /// </summary>
        public CommandDelegate GetShowLandmardEffectCommands()
        {
            // These wrap the shader fields as getter and setter pairs so ChangeTo can tween them.
            Ref<float> fadeRef = new Ref<float>(() => teleportShader._Fade, val => teleportShader._Fade = val);
            Ref<float> lightRef = new Ref<float>(() => reflectShader.Light, val => reflectShader.Light = val);

            // The order is: show the overlays with the fade at 0, wait two frames, hide the
            // unclaimed sprite, and fade the teleport effect to 1 over 2.5. Then swap to the
            // reflect effect and sweep its light from 1.5 to -1.5 over 2. Finally hide everything
            // and clear InTransition.
            return Commands.Sequence(
                       Commands.Do(
                           () =>
                           {
                               teleportShader._Fade = 0f;
                               reflectShader.Light = 1.5f;
                               InTransition = true;
                               unclaimedGO.SetActive(true);
                               unclaimedSpriteRenderer.gameObject.SetActive(true);
                               teleportShader.gameObject.SetActive(true);
                               reflectShader.gameObject.SetActive(false);
                           }),
                       Commands.WaitForFrames(2), // To work around _Fade value bug in Unity
                       Commands.Do(
                           () =>
                               unclaimedSpriteRenderer.gameObject.SetActive(false)),
                       Commands.ChangeTo(
                           fadeRef,
                           1f, 2.5,
                           Ease.OutSin()),
                       Commands.Do(
                           () =>
                           {
                               teleportShader.gameObject.SetActive(false);
                               reflectShader.gameObject.SetActive(true);
                           }),
                       Commands.ChangeTo(
                           lightRef,
                           -1.5f,
                           2, Ease.Linear()),
                       Commands.Do(
                           () =>
                           {
                               reflectShader.gameObject.SetActive(false);
                               unclaimedGO.gameObject.SetActive(false);
                               InTransition = false;
                           })
                   );
        }

        public void OnSelfieButtonClicked()
        {
            // Camera access is always requested. Storage write access is added only when the Java
            // sharing class reports that it is needed, and the using block releases that Java
            // class reference.
            List<string> requestedPermissions = new List<string> { AndroidPermissionsManager.CAMERA_PERMISSION };

            using (AndroidJavaClass activity = new AndroidJavaClass("com.two31play.mahjongcity.Sharing"))
            {
                if (activity.CallStatic<bool>("requiresWritePermission"))
                {
                    requestedPermissions.Add(AndroidPermissionsManager.WRITE_EXTERNAL_STORAGE_PERMISSION);
                }
            }

            OnAndroidSelfeButton(requestedPermissions.ToArray());
        }

        private void OnAndroidSelfeButton(string[] requestedPermissions)
        {
            // First test if permissions are already granted
            if (requestedPermissions.All(AndroidPermissionsManager.IsPermissionGranted))
            {
                // All permissions granted
                TransiteToSelfiePopup();
            }
            else
            {
                // Both counters are captured by the callbacks below and only changed inside
                // dispatched actions, so they are updated on the main thread. With two permissions
                // requested, the popup opens on the second grant.
                int grantedPermissions = 0;
                int dismissedPermissions = 0;
                // Request permissions
                AndroidPermissionsManager.RequestPermission(
                        requestedPermissions,
                        new AndroidPermissionCallback(
                            grantedPermission =>
                            {
                                MainThreadDispatcher.Enqueue(() =>
                                {
                                    if (++grantedPermissions == requestedPermissions.Length)
                                    {
                                        TransiteToSelfiePopup();
                                    }
                                });
                            },
                            deniedPermission =>
                            {
                                MainThreadDispatcher.Enqueue(() =>
                                {
                                    // Only the first denial shows an error popup; later denials
                                    // are counted and ignored. A camera denial maps to
                                    // CameraPermissionMissing, a storage denial to
                                    // WriteExternalStoragePermissionMissing, and anything else to
                                    // Unknown.
                                    if (dismissedPermissions++ == 0)
                                    {
                                        ErrorType errorType = ErrorType.Unknown;
                                        if (deniedPermission.Equals(AndroidPermissionsManager.CAMERA_PERMISSION))
                                        {
                                            errorType = ErrorType.CameraPermissionMissing;
                                        }
                                        else if (deniedPermission.Equals(AndroidPermissionsManager.WRITE_EXTERNAL_STORAGE_PERMISSION))
                                        {
                                            errorType = ErrorType.WriteExternalStoragePermissionMissing;
                                        }

                                        // The popup is queued as a separate dispatcher action
                                        // rather than shown inside this one.
                                        MainThreadDispatcher.Enqueue(() =>
                                        {
                                            popupManager.ShowPU(
                                            PopupType.Message,
                                            OpenFlags.None,
                                            new MessageData()
                                            {
                                                messageType = PopupMessageType.Error,
                                                errorType = errorType
                                            });
                                        });
                                    }
                                });
                            }));
            }
        }

        /// <summary>
        /// Runs the bushes transition in, opens the selfie popup, waits one frame, raises the plane
        /// layer for the transition out and then lowers it. The queue runs as a coroutine on the
        /// popup manager, so StopAllCoroutines in this landmark's OnDisable does not stop it.
        /// </summary>
        private void TransiteToSelfiePopup()
        {
            CommandQueue queue = new CommandQueue();

            queue.Enqueue((Commands.Coroutine(() => PopupManager.Instance.WaitForTransitionIn(TransitionType.Bushes))));
            queue.Enqueue(Commands.Do(() => popupManager.ShowPU(PopupType.Selfie, OpenFlags.None, null)));
            queue.Enqueue(Commands.WaitForFrames(1));
            queue.Enqueue(Commands.Do(() => PopupManager.Instance.SetPlaneLayerToPu(true)));
            queue.Enqueue(Commands.Coroutine(PopupManager.Instance.WaitForTransitionOut));
            queue.Enqueue(Commands.Do(() => PopupManager.Instance.SetPlaneLayerToPu(false)));

            popupManager.StartCoroutine(queue.WaitTillFinished(true));
        }

        private void Awake()
        {
            Assert.IsTrue(data != null, "data != null");
            Assert.IsTrue(unclaimedGO != null, "unclaimedGO != null");
            Assert.IsTrue(selfieButton != null, "selfieButton != null");

            // The selfie button always starts out clickable.
            selfieButton.interactable = true;
        }

        private void OnEnable()
        {
            // Removing the handler before adding it keeps a single subscription across repeated
            // enables. The direct call then syncs state without waiting for a progress event.
            UserData.ProgressChanged -= OnSettingsChanged;
            UserData.ProgressChanged += OnSettingsChanged;
            OnSettingsChanged(null);
        }

        private void OnDisable()
        {
            if (!DataFramework.IsNull)
            {
                UserData.ProgressChanged -= OnSettingsChanged;
            }
            // This stops only coroutines started on this component, such as a running reveal.
            StopAllCoroutines();
        }

        private void OnDestroy()
        {
            if (!DataFramework.IsNull)
            {
                UserData.ProgressChanged -= OnSettingsChanged;
            }
        }

        /// <summary>
        /// The dictionary argument is ignored; state is recomputed from the current world's
        /// progress. With StarsNeeded 10 and 12 stars earned, an unclaimed landmark is claimable
        /// and a claimed one is not.
        /// </summary>
        private void OnSettingsChanged(Dictionary<string, string> dict)
        {
            Assert.IsTrue(CurrentLandmarkIndex >= 0, "CurrentLandmarkIndex >= 0");

            int currentWorldStarCount = CurrentWorldProgress.WorldStarCount();
            bool claimed = CurrentWorldProgress.Landmarks[CurrentLandmarkIndex].Claimed;
            IsClaimable = (currentWorldStarCount >= data.StarsNeeded) && !CurrentWorldProgress.Landmarks[CurrentLandmarkIndex].Claimed;

            if (!InTransition)
            {
                unclaimedGO.SetActive(!claimed);
            }
            // The selfie button appears only after the landmark is claimed, and only where
            // CanBeSelfie holds.
            selfieButton.gameObject.SetActive(claimed && CanBeSelfie);

        }

    }
}
