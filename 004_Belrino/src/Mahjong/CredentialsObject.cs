/*
 * Lazily loads credential data from the named asset and caches it on this component. The first
 * read of Data parses the checked JSON into a JsonCredentials object, and later reads return the
 * cached instance.
 */
namespace Belrino.Mahjong
{
    using LitJson;

    using UnityEngine;

    public class CredentialsObject : MonoBehaviour
    {
        public const string CredentialsFileName = "credentialAsset";

        private JsonCredentials credentials;

        public JsonCredentials Data
        {
            get
            {
                // A null load result is not cached, so every later access tries to load again.
                if (credentials == null)
                {
                    credentials = LoadCredentials(CredentialsFileName);
                }

                return credentials;
            }
        }

        private static JsonCredentials LoadCredentials(string file)
        {
            JsonData json = Encryption.GetCheckedJsonData(file);
            return JsonCredentials.CreateFromJson(json);
        }
    }
}
