// Stand-in for the AWS SDK's Amazon.UnityInitializer. The stand-in clients answer their callbacks at once on the
// calling (main) thread, so there is no dispatcher to attach.
using UnityEngine;

namespace Amazon
{
    public static class UnityInitializer
    {
        public static void AttachToGameObject(GameObject gameObject) { }
    }
}
