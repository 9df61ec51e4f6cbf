// Stand-in for UnityStandardAssets.ImageEffects (PostEffectsBase, BlurOptimized): camera effects with their settings; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>The base of a camera effect: checks its shader and makes its material.</summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    public class PostEffectsBase : MonoBehaviour
    {
        protected bool isSupported = true;

        public virtual bool CheckResources() { return isSupported; }

        protected bool CheckSupport(bool needDepth)
        {
            isSupported = true;
            return isSupported;
        }

        /// <summary>Keeps a material that already uses the shader, else makes one; without a shader the effect turns off.</summary>
        protected Material CheckShaderAndCreateMaterial(Shader shader, Material materialToCreate)
        {
            if (shader == null)
            {
                Debug.Log("Missing shader in " + ToString());
                enabled = false;
                return null;
            }
            if (materialToCreate != null && materialToCreate.shader == shader) return materialToCreate;
            return new Material(shader) { hideFlags = HideFlags.DontSave };
        }

        protected void ReportAutoDisable()
        {
            Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform.");
        }

        /// <summary>The camera's frame passes through here; the stand-in renders nothing.</summary>
        public virtual void OnRenderImage(RenderTexture source, RenderTexture destination) { }
    }

    public class BlurOptimized : PostEffectsBase
    {
        public float blurSize = 3.0f;
    }
}
