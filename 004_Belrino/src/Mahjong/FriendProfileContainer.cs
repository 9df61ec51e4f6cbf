/*
 * Shows one FBUser's picture, first name, blue and golden star counts and localized world name.
 * UpdateWithData moves the change subscriptions to the new user, then pushes the current values
 * into the display. Each handler skips any display field left unassigned. A click opens the user
 * profile popup for the stored user, so UpdateWithData must have run first.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class FriendProfileContainer : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer profilePicture;
        [SerializeField]
        private TextMeshPro profileName;
        
        [SerializeField]
        private TextMeshPro profileTournametScore;
        [SerializeField]
        private TextMeshPro profileWorld;
        [SerializeField]
        private TextMeshPro profileScore;
        
        private FBUser fbUser;

        /// <summary>
        /// The picture scale is 50 divided by the texture size, times this base. A 50x50 sprite
        /// gets exactly 1.45 by 1.43, and a 100x100 sprite gets half of that.
        /// </summary>
        private readonly static Vector3 BaseSize = new Vector3(1.45f, 1.43f, 1);

        public void OnEntryClicked()
        {
            // fbUser is null until UpdateWithData has run, and clicking before then throws
            // NullReferenceException.
            PopupManager.Instance.ShowPU(PopupType.UserProfile, OpenFlags.None, new UserProfilePuData { userProfile = fbUser.ToFacebookUserProfile() });
        }

        public void UpdateWithData(FBUser fbUser)
        {
            Assert.IsTrue(fbUser != null, "fbUser != null");

            // Unsubscribing from the previously shown user first avoids double handlers when the
            // same user is passed again, and stale updates when a different user is passed.
            if (this.fbUser != null)
            {
                this.fbUser.PictureChanged -= OnPictureChanged;
                this.fbUser.FirstNameChanged -= OnFirstNameChanged;
                this.fbUser.BlueStarsChanged -= OnBlueStarsChanged;
                this.fbUser.GoldenStarsChanged -= OnGoldenStarsChanged;
                this.fbUser.ProgressIndicesChanged -= OnProgressIndicesChanged;
            }

            fbUser.PictureChanged += OnPictureChanged;
            fbUser.FirstNameChanged += OnFirstNameChanged;
            fbUser.BlueStarsChanged += OnBlueStarsChanged;
            fbUser.GoldenStarsChanged += OnGoldenStarsChanged;
            fbUser.ProgressIndicesChanged += OnProgressIndicesChanged;

            // Current values are applied at once rather than waiting for the next change event.
            OnPictureChanged(fbUser.Picture);
            OnFirstNameChanged(fbUser.FirstName);
            OnBlueStarsChanged(fbUser.BlueStars);
            OnGoldenStarsChanged(fbUser.GoldenStars);
            OnProgressIndicesChanged(new FBFriendEventArgs { user = fbUser });

            // Stored last so that the next call unsubscribes from this user.
            this.fbUser = fbUser;
        }

        private void OnPictureChanged(Sprite value)
        {
            // A null sprite leaves the previous picture and scale in place.
            if (profilePicture != null && value != null)
            {
                // Scale profile picture to fit exactly into profile picture box
                profilePicture.transform.localScale = new Vector3(50f / value.textureRect.width * BaseSize.x, 50f / value.textureRect.height * BaseSize.y, 1);
                profilePicture.sprite = value;
            }
        }

        private void OnFirstNameChanged(string value)
        {
            // Unity cannot start a coroutine on an inactive GameObject, so an inactive object sets
            // the name immediately.
            if (gameObject.activeInHierarchy)
                StartCoroutine(ChangeNameDelayed(value));
            else
                SetName(value);
        }
        
        private IEnumerator ChangeNameDelayed(string value)
        {
            // Waits one frame before applying the name.
            yield return null;
            SetName(value);
        }
        
        private void SetName(string value)
        {
            if (profileName != null)
                profileName.text = value;
        }
        
        private void OnBlueStarsChanged(int value)
        {
            if (profileTournametScore != null)
                profileTournametScore.text = value.ToString();
        }
        
        private void OnGoldenStarsChanged(int value)
        {
            if (profileScore != null)
                profileScore.text = value.ToString();
        }

        private void OnDestroy()
        {
            // Detaching here stops the user's events from reaching this destroyed component.
            if (fbUser != null)
            {
                fbUser.PictureChanged -= OnPictureChanged;
                fbUser.FirstNameChanged -= OnFirstNameChanged;
                fbUser.BlueStarsChanged -= OnBlueStarsChanged;
                fbUser.GoldenStarsChanged -= OnGoldenStarsChanged;
                fbUser.ProgressIndicesChanged -= OnProgressIndicesChanged;
            }
        }

        private void OnProgressIndicesChanged(FBFriendEventArgs value)
        {
            if (profileWorld != null)
            {
                // Clamping keeps the index inside Worlds. With five worlds, an index of 7 shows
                // world 4 and an index of -1 shows world 0.
                int worldIndex = Mathf.Clamp(value.user.ProgressIndices.worldIndex, 0, DataFramework.Instance.GameConfig.Worlds.Length - 1);
                // The localization key is "worldName_" followed by the world's worldName.
                profileWorld.text = I2.Loc.ScriptLocalization.Get($"worldName_{DataFramework.Instance.GameConfig.Worlds[worldIndex].worldName}");
            }
        }
    }
}
