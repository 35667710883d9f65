// Stand-in for the BusinessObjects Enterprise platform: time zones and the conversion of local times to the UTC
// form that CMS queries compare dates with ('yyyy.MM.dd.HH.mm.ss').
using System;
using System.Globalization;

namespace CrystalDecisions.Enterprise.Utils
{
	/// <summary>A time zone.</summary>
	public class CeTimeZone
	{
		internal readonly TimeZoneInfo Zone;

		private CeTimeZone(TimeZoneInfo zone) { Zone = zone; }

		/// <summary>The time zone of the machine that runs the application.</summary>
		public static CeTimeZone LocalMachineTimeZone { get { return new CeTimeZone(TimeZoneInfo.Local); } }
	}

	public class UTCConverter
	{
		/// <summary>A time of the time zone as the CMS query form of its UTC time.</summary>
		public string ConvertToUTC(DateTime time, CeTimeZone zone)
		{
			DateTime utc = time.Kind == DateTimeKind.Utc ? time : TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(time, DateTimeKind.Unspecified), zone.Zone);
			return utc.ToString("yyyy.MM.dd.HH.mm.ss", CultureInfo.InvariantCulture);
		}
	}
}
