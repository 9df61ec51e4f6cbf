// Stand-in for the AWS SDK's Amazon.SimpleNotificationService client. The game only constructs it (push registration
// goes through its own Lambda), so it holds nothing.
using Amazon.Runtime;

namespace Amazon.SimpleNotificationService
{
    public class AmazonSimpleNotificationServiceClient
    {
        public AmazonSimpleNotificationServiceClient(AWSCredentials credentials, RegionEndpoint region)
        {
        }
    }
}
