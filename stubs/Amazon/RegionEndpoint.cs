// Stand-in for the AWS SDK's Amazon.RegionEndpoint: the AWS region a client talks to.
namespace Amazon
{
    public class RegionEndpoint
    {
        public static readonly RegionEndpoint USEast1 = new RegionEndpoint("us-east-1");

        RegionEndpoint(string systemName) { SystemName = systemName; }

        /// <summary>The region's code, e.g. "us-east-1".</summary>
        public string SystemName { get; private set; }

        public override string ToString() { return SystemName; }
    }
}
