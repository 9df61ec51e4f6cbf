/*
 * Holds a Facebook user's name, picture, star counts and level progress for display. Each setter
 * stores the value, raises that field's own event if anyone listens, and then raises
 * UserDataChanged with the whole user. A listener can therefore follow a single field or every
 * change. ToFacebookUserProfile copies the stars and identity into a profile object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belrino.Mahjong
{
	/// <summary>
	/// A Facebook user (the player or a friend) with the progress the game shows for them; every
	/// change is announced through its event.
	/// </summary>
	public class FBUser
	{
		string firstName;
		Sprite picture;
		int goldenStars;
		int blueStars;
		WorldLevelIndex progressIndices;

		public event Action<FBUser> UserDataChanged;
		public event Action<string> FirstNameChanged;
		public event Action<Sprite> PictureChanged;
		public event Action<int> GoldenStarsChanged;
		public event Action<int> BlueStarsChanged;
		/// <summary>
		/// Gets FBFriendEventArgs carrying this user, not the new progress value.
		/// </summary>
		public event FbFriendsEventHandler ProgressIndicesChanged;

		/// <summary>
		/// FacebookID, Gender and LevelScores raise no events when changed.
		/// </summary>
		public string FacebookID { get; set; }

		public string Gender { get; set; }

		/// <summary>
		/// Scores per level, keyed by the level's WorldLevelIndex.ToString().
		/// </summary>
		public Dictionary<string, int> LevelScores { get; set; } = new Dictionary<string, int>();

		public string FirstName
		{
			get { return firstName; }
			// Setting the same value again still raises both events; nothing compares old and new.
			set { firstName = value; if (FirstNameChanged != null) FirstNameChanged(value); FireUserDataChanged(); }
		}

		public Sprite Picture
		{
			get { return picture; }
			set { picture = value; if (PictureChanged != null) PictureChanged(value); FireUserDataChanged(); }
		}

		public int GoldenStars
		{
			get { return goldenStars; }
			set { goldenStars = value; if (GoldenStarsChanged != null) GoldenStarsChanged(value); FireUserDataChanged(); }
		}

		public int BlueStars
		{
			get { return blueStars; }
			set { blueStars = value; if (BlueStarsChanged != null) BlueStarsChanged(value); FireUserDataChanged(); }
		}

		public WorldLevelIndex ProgressIndices
		{
			get { return progressIndices; }
			set
			{
				progressIndices = value;
				// Unlike the other setters, this passes the user itself, so the handler reads the
				// new value from ProgressIndices.
				if (ProgressIndicesChanged != null) ProgressIndicesChanged(new FBFriendEventArgs { user = this });
				FireUserDataChanged();
			}
		}

		/// <summary>
		/// Runs after the field's own event, so both events see the stored value.
		/// </summary>
		void FireUserDataChanged()
		{
			if (UserDataChanged != null)
			{
				UserDataChanged(this);
			}
		}

		/// <summary>
		/// Only the stars, id, first name and gender are copied; picture, progress and level scores
		/// are left out.
		/// </summary>
		public FacebookUserProfile ToFacebookUserProfile()
		{
			return new FacebookUserProfile
			{
				goldenStarCount = GoldenStars,
				blueStarCount = BlueStars,
				facebook = new FacebookUserProfile.FacebookUserInformation { id = FacebookID, name = FirstName, gender = Gender }
			};
		}
	}
}
