/*
 * Plain data for one avatar or frame choice: what it shows, how it unlocks and its gold price.
 */
namespace Belrino.Mahjong
{
    public class ProfileSelectionData
    {
        public ProfileSelectionContentType ContentType { get; set; }
        public int ContentValue { get; set; }
        public ProfileSelectionUnlockType UnlockType { get; set; }
        public int UnlockValue { get; set; }
        public int GoldPrice { get; set; }
        /// <summary>
        /// Combines the enum name and value, for example "Frame_3".
        /// </summary>
        public string Id { get { return string.Format("{0}_{1}", ContentType, ContentValue); } }
    }
}
