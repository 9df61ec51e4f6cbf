/*
 * Adds a settable integer position to the base setting type.
 */
namespace Belrino
{
    public class IndexedSetting : Setting
    {
        public int Index { get; set; }
    }
}
