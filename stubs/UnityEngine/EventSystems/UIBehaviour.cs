// Stand-in for UnityEngine.EventSystems.UIBehaviour / EventSystem: the base of the UI components, with the lifecycle methods they override.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        /// <summary>True while the component is enabled on an active game object.</summary>
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    /// <summary>Hands the device's pointer events to the UI: here the player or a test does that.</summary>
    public class EventSystem : UIBehaviour
    {
    }
}
