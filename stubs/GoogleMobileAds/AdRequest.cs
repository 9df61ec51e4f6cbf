// Stand-in for GoogleMobileAds.Api.AdRequest / AdRequest.Builder / Gender: keeps what the game puts in a request.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public enum Gender { Unknown, Male, Female }

    /// <summary>An ad request as the game built it; the ad stand-ins keep the last one given.</summary>
    public class AdRequest
    {
        public List<string> TestDevices { get; private set; }
        public Dictionary<string, string> Extras { get; private set; }
        public Gender? Gender { get; private set; }
        public DateTime? Birthday { get; private set; }

        public class Builder
        {
            readonly List<string> testDevices = new List<string>();
            readonly Dictionary<string, string> extras = new Dictionary<string, string>();
            Gender? gender;
            DateTime? birthday;

            public Builder AddTestDevice(string deviceId) { testDevices.Add(deviceId); return this; }
            public Builder AddExtra(string key, string value) { extras[key] = value; return this; }
            public Builder SetGender(Gender value) { gender = value; return this; }
            public Builder SetBirthday(DateTime value) { birthday = value; return this; }

            public AdRequest Build()
            {
                return new AdRequest
                {
                    TestDevices = new List<string>(testDevices),
                    Extras = new Dictionary<string, string>(extras),
                    Gender = gender,
                    Birthday = birthday
                };
            }
        }
    }
}
