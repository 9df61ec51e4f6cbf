/*
 * Splits a validated S3 path-style link into its bucket name and object key.
 */
using System;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class S3LinkObject : LinkObject
    {
        //http://docs.aws.amazon.com/AmazonS3/latest/dev/VirtualHosting.html#VirtualHostingSpecifyBucket
        //e.g. https://s3.amazonaws.com/pairsparameters/parameters.json
        protected override string FormatPattern
        {
            get { return "^https://s3.amazonaws.com/.*/.*$"; }
        }

        public string BucketName { get; private set; }
        public string FileName { get; private set; }

        public S3LinkObject(string link)
            : base(link)
        {
            if (IsValid)
            {
                string[] splitted = Link.Split('/');
                Assert.IsTrue(splitted.Length > 4, "splitted.Length > 4");
                BucketName = splitted[3];
                var fileName = new string[splitted.Length - 4];
                Array.Copy(splitted, 4, fileName, 0, fileName.Length);
                FileName = string.Join("/", fileName);
            }
        }
    }
}
