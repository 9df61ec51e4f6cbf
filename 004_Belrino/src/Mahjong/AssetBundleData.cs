using System;
using System.IO;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Core class for handling asset bundle data from the server. The support for just one asset bundle and one contained object per bundle,
    /// although this could be changed to an array. Therfore as of now, the consumer of this data can only instance "LoadExistingObject()" once.
    /// </summary>
    [Serializable]
    public abstract class AssetBundleData<T> : ValidatableData where T : UnityEngine.Object
    {
        protected AssetBundleData() : base()
        {
        }

        #region Propterties

        /// <summary>
        /// On first get, loads the asset bundle located at TempPath. Subsequently, we return the first asset of that bundle.
        /// Note: Hack: We always need to load the bundle, even if we don't want to continue using the asset - this is because
        /// Unity's Material and Sprite asset loading fails otherwise.
        /// </summary>
        public T TempObj
        {
            // The bundle is loaded once and cached; later reads return the first asset of that
            // same bundle.
            get
            {
                if (TempBundle == null)
                {
                    // If loading or decryption failed this stays null, and the next line then
                    // throws a NullReferenceException.
                    TempBundle = LoadEncryptedAssetBundle(TempPath);
                }

                return TempBundle.LoadFirstAsset<T>();
            }
        }

        private AssetBundle TempBundle { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Unload the temporary AssetBundle we've previously loaded.
        /// </summary>
        public void UnloadTempBundle()
        {
            if (TempBundle != null)
            {
                // Unload(true) also destroys objects already taken from the bundle. TempBundle is
                // not cleared afterwards, so TempObj will not load the bundle again.
                TempBundle.Unload(true);
            }
        }
        /// <summary>
        /// Internal helper function to load and decrypt the contents of a file, and deserialize those contents to an AssetBundle.
        /// </summary>
        /// <returns>The encrypted asset bundle.</returns>
        /// <param name="path">Path.</param>
        protected AssetBundle LoadEncryptedAssetBundle(string path)
        {
            try
            {
                //Read and decrypt contents.
                byte[] encryptedBytes = File.ReadAllBytes(path);
                // The whole file is held in memory twice, once encrypted and once decrypted,
                // before Unity parses it.
                byte[] decryptedBytes = AESUtility.Decrypt(encryptedBytes);

                return AssetBundle.LoadFromMemory(decryptedBytes);
            }
            catch (Exception e)
            {
                Logger.Log(
                    Logger.LogCode.AssetBundleDecryptionError,
                    "File could not be decrypted. Error: " + e,
                    string.Empty);

                // Read, decryption and bundle load failures are all logged under one code and
                // return null.
                return null;
            }
        }

        #endregion
    }

}
