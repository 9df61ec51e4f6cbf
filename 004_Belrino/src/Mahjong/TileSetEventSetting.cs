/*
 * Holds two persisted butterfly event values, a count starting at 0 and an event id starting at
 * -1, grouped under "tileSetEvent". They are exposed directly and through IMergable.
 */
namespace Belrino.Mahjong
{
	public class TileSetEventSetting : Setting, IMergable<int, int>{
		private readonly Setting<int> butterflyCount = new Setting<int> ("butterflyCount", 0);
		private readonly Setting<int> butterflyEventId = new Setting<int> ("butterflyEventId", -1);
		public TileSetEventSetting(){
			this.Name = "tileSetEvent";
			AddSetting (butterflyCount);
			AddSetting (butterflyEventId);
		}

		public int ButterflyCount {
			get { return butterflyCount.Value; }
			set { butterflyCount.Value = value; }
		}

		public int ButterflyEventId {
			get { return butterflyEventId.Value; }
			set { butterflyEventId.Value = value; }
		}
		
		#region IMergable implementation

		/// <summary>
		/// The explicit interface members map the merge id to the event id and the merge count to
		/// the butterfly count.
		/// </summary>
		int IMergable<int, int>.Id 
		{
			get { return ButterflyEventId;}
			set { ButterflyEventId = value;}
		}

		int IMergable<int, int>.Count 
		{
			get{ return ButterflyCount;}
			set{ ButterflyCount = value;}
		}

		#endregion
	}
}
