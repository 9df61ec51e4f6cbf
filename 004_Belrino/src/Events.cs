/*
 * Declares shared enums for friend filtering and calendars, plus a one-method logging interface.
 */
namespace Belrino
{
	public enum FBFriendsRequired
	{
        NonPlaying,
		Playing,
		Irrelevant
	}

	/* Basic logging interface */
	public interface ILogger
	{
		void Log(LogInfo logInfo);
	}
}

namespace Belrino.LNS
{

	public enum CalendarIdentifier
	{
		GregorianCalendar,
		BuddhistCalendar,
		ChineseCalendar,
		HebrewCalendar,
		IslamicCalendar,
		IslamicCivilCalendar,
		JapaneseCalendar,
		RepublicOfChinaCalendar,
		PersianCalendar,
		IndianCalendar,
		ISO8601Calendar
	}

	/// <summary>
	/// Members are distinct powers of two starting at 2, so they combine by bitwise OR even without
	/// a Flags attribute.
	/// </summary>
	public enum CalendarUnit
	{
		Era = 2,
		Year = 4,
		Month = 8,
		Day = 16,
		Hour = 32,
		Minute = 64,
		Second = 128,
		Week = 256,
		Weekday = 512,
		WeekdayOrdinal = 1024,
		Quarter = 2048,
	}
}
