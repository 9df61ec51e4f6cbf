/*
 * Starts Unity crash reporting in player builds only. Reports are tagged with the project id from
 * the credentials asset and with the app version joined to the deployment stage by a colon.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.CrashLog;
using Belrino.Mahjong;


namespace Belrino
{
    public class UnityCrashLog : MonoBehaviour
    {
        [SerializeField] private CredentialsObject credentialsObject = null;

        void Start()
        {
            Assert.IsTrue(credentialsObject != null, "credentialsObject != null");
            if (!Application.isEditor)
            {
                CrashReporting.Init(credentialsObject.Data.UnityProjectId, Application.version + ":" + credentialsObject.Data.DeploymentStage, string.Empty);
            }
        }
    }
}
