/*
 * Base for ScriptableObject data kept as a file in Unity's persistent data path. InitInternal
 * loads any existing local copy through ChangeContent and keeps the S3 helper, and DownloadChanges
 * later fetches a newer file from S3 to the same path and hands it to ChangeContent.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    [Serializable]
    public abstract class StorableData : ScriptableObject
    {
        protected AWSCognitoS3 s3;

        protected abstract string FileName { get; }

        protected abstract void ChangeContent(string path);

        protected string Path { get; set; }

        public void DeleteCachedFile()
        {
            File.Delete(Application.persistentDataPath + "/" + FileName);
        }

        public virtual void DownloadChanges(S3LinkObject link)
        {
            Assert.IsTrue(link.IsValid, "link.IsValid");
            s3.DownloadFile(link.BucketName, link.FileName, Path, ChangeContent, OnDownloadException);
        }

        /// <summary>
        /// Must run before DownloadChanges, which needs both Path and s3. A missing local file just
        /// skips loading.
        /// </summary>
        protected virtual void InitInternal(AWSCognitoS3 s3)
        {
            Path = Application.persistentDataPath + "/" + FileName;
            if (File.Exists(Path))
                ChangeContent(Path);
            this.s3 = s3;
        }

        protected void OnDownloadException(Exception e)
        {
            Debug.LogException(e);
        }
    }
}
