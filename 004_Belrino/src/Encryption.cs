/*
 * Loads JSON text assets from Unity's Resources folder and passes them to
 * JsonExtension.GetDecryptedJson to produce LitJson data, and also exposes configuration folder
 * paths and the credential file names.
 */
using UnityEngine;

namespace Belrino
{
    public static class Encryption
    {
        /// <summary>
        /// Replace swaps every "Assets" in the data path, so "/Game/Assets" becomes
        /// "/Game/Configuration/".
        /// </summary>
        public static string RawCredentialFilePath => Application.dataPath.Replace("Assets", "Configuration/");

        public static readonly string[] CredentialFileNames = {"credentialAsset.json", "lambdaAsset.json", "gameConfiguration.json"};

        public static LitJson.JsonData GetCheckedJsonData(string jsonAssetPath)
        {
            TextAsset textAsset = Resources.Load<TextAsset>(jsonAssetPath);

            // A missing asset returns null here, before the decrypt call is reached.
            if (textAsset == null)
            {
                return null;
            }
            else
            {
                return GetJsonData(jsonAssetPath);
            }
        }

        public static LitJson.JsonData GetJsonData(string jsonAssetPath)
        {
            var jsonAsset = Resources.Load<TextAsset>(jsonAssetPath);
            return Belrino.Extension.JsonExtension.GetDecryptedJson(jsonAsset);
        }

        public static string CredentialFilePath => Application.dataPath + "/231/Data/Resources/";
    }
}
