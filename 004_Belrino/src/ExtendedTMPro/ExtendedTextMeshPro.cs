/*
 * A TextMeshPro variant that can turn off the project logger's warnings while the base class sizes
 * its arrays for the text, switching them back on afterwards.
 */
namespace ExtendedTMPro
{
    using UnityEngine;
    using TMPro;
    using Belrino;

    public class ExtendedTextMeshPro : TextMeshPro
    {
        [SerializeField]
        private bool ignoreGlyphWarning;

        protected override int SetArraySizes(int[] chars)
        {
            int result = 0;

            if (ignoreGlyphWarning)
            {
                Belrino.Logger.IgnoreWarnings = true;
            }

            result = base.SetArraySizes(chars);

            if (ignoreGlyphWarning)
            {
                Belrino.Logger.IgnoreWarnings = false;
            }
            
            return result;
        }
    }
}
