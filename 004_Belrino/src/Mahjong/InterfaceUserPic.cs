/*
 * Shows the player's avatar and optional frame from the profile settings. When the Facebook avatar
 * is chosen and the user is logged in, it uses a Facebook photo shared by all instances through
 * the static FBPic. Setting FBPic raises a static event, and each enabled instance listens to it
 * and to settings changes and redraws through UpdatePic. With jumpAnimation set, a command queue
 * advanced in Update bounces the root object every two seconds.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using CommandLibrary;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class InterfaceUserPic : MonoBehaviour
	{
		/// <summary>
		/// Static, so every subscribed instance stays reachable until OnDisable removes its
		/// handler.
		/// </summary>
		private static event EventHandler FBPicChanged;
		private static Sprite FbPicInternal;

		public static Sprite FBPic
		{
			get
			{
				return FbPicInternal;
			}
			// A null value is replaced by the default Avatars/0 sprite, and listeners are told in
			// either case.
			set
			{
				FbPicInternal = value;

				if(value == null)
				{
					FbPicInternal = Resources.Load<Sprite>("Avatars/0");
				}

				if(FBPicChanged != null)
				{
					FBPicChanged(null, EventArgs.Empty);
				}
			}
		}

		[SerializeField]
		private GameObject root;

		[SerializeField]
		private SpriteRenderer pic;

		[SerializeField]
		private SpriteRenderer frame;

		[SerializeField]
		private bool jumpAnimation;

		private CommandQueue queue;

		private void Awake()
		{
			// Assigning through the setter also raises FBPicChanged for instances that are already
			// enabled.
			if(FBPic == null)
			{
				FBPic = Resources.Load<Sprite>("Avatars/0");
			}

			Assert.IsTrue(pic != null, "pic != null");
		}

		private void OnFbPicChanged(object sender, System.EventArgs e)
		{
			var spriteId = DataFramework.Instance.UserData.Settings.ProfilePictureSpriteId;
			// Redraws only when the Facebook avatar is the current choice, since other avatars do
			// not depend on FBPic.
			if(spriteId == UserProfile.FacebookProfilePictureId && FB.IsLoggedIn)
			{
				UpdatePic();
			}
		}

		private void Update()
		{
			if(queue != null)
			{
				queue.Update(Time.deltaTime);
			}
		}

		private static readonly Vector3 FacebookPicScale = new Vector3(3.76f, 3.76f, 1f);

		private void OnEnable()
		{
			// Removing first keeps a single copy of each handler if OnEnable runs again.
			FBPicChanged -= OnFbPicChanged;
			FBPicChanged += OnFbPicChanged;
			DataFramework.Instance.UserData.SettingsChanged -= OnSettingsChanged;
			DataFramework.Instance.UserData.SettingsChanged += OnSettingsChanged;
			UpdatePic();

			if(jumpAnimation)
			{
				// A fresh queue on each enable restarts the bounce from the beginning; OnDisable
				// drops it so Update stops advancing it.
				this.queue = new CommandQueue();
				this.queue.Enqueue(Commands.RepeatForever(
					Commands.WaitForSeconds(2),
					Commands.MoveTo(this.root, new Vector2(0, 0.13f), 0.2f, Ease.OutSin(), true),
					Commands.MoveTo(this.root, Vector2.zero, 0.4f, Ease.OutBounce(), true)
				));
			}
		}

		private void OnDisable()
		{
			this.queue = null;
			if(!DataFramework.IsNull)
			{
				// Handlers are removed on every disable and added again in OnEnable.
				FBPicChanged -= OnFbPicChanged;
				DataFramework.Instance.UserData.SettingsChanged -= OnSettingsChanged;
			}
		}

		private void OnDestroy()
		{
			if(!DataFramework.IsNull)
			{
				DataFramework.Instance.UserData.SettingsChanged -= OnSettingsChanged;
			}
		}

		public void UpdatePic()
		{
			var spriteId = DataFramework.Instance.UserData.Settings.ProfilePictureSpriteId;
			var sprite = Resources.Load<Sprite>("Avatars/" + spriteId);
			// A Facebook choice while logged out keeps the sprite loaded for that id.
			if(spriteId == UserProfile.FacebookProfilePictureId && FB.IsLoggedIn)
			{
				sprite = FBPic;
			}
			pic.sprite = sprite;

			// The larger Facebook scale applies only when the shown sprite is a real Facebook
			// photo and not the default Avatars/0 sprite; every other sprite gets 1.45.
			pic.transform.localScale = FBPic != null && FBPic != Resources.Load<Sprite>("Avatars/0") && sprite == FBPic ? FacebookPicScale : Vector3.one * 1.45f;

			if(frame != null)
			{
				// Resources.Load returns null for a missing path, so an unknown border id falls
				// back to Frames/0.
				var framespr = Resources.Load<Sprite>("Frames/" + DataFramework.Instance.UserData.Settings.ProfileBorderSpriteId) ?? Resources.Load<Sprite>("Frames/0");
				frame.sprite = framespr;
			}
		}

		private void OnSettingsChanged(Dictionary<string, string> dict)
		{
			UpdatePic();
		}
	}
}
