// Stand-in for the BusinessObjects Enterprise platform: the schedule of an object, read and written in its
// SI_SCHEDULEINFO bag (SI_SCHEDULE_TYPE, SI_SCHEDULE_INTERVAL_*, SI_ENDTIME, SI_DESTINATIONS, ...), and the numbered
// lists that the platform keeps in bags (SI_TOTAL and items "1".."n").
using System;
using System.Collections;

namespace CrystalDecisions.Enterprise
{
	/// <summary>How a schedule recurs (SI_SCHEDULE_TYPE).</summary>
	public enum CeScheduleType { once = 0, minutes = 1, daily = 2, weekly = 3, monthly = 4, nthDayOfMonth = 5, firstWeekdayOfMonth = 6, lastDayOfMonth = 7, nthDayOfWeek = 8, calendar = 9 }

	/// <summary>The state of a scheduled object or instance (SI_SCHEDULE_STATUS): whole numbers, as queries compare them.</summary>
	public static class CeScheduleStatus
	{
		public const int running = 0, success = 1, failure = 3, paused = 8, pending = 9;
		public const int Pending = pending, ceStatusSuccess = success;
	}

	public enum CeDayOfWeek { dayOfWeekSunday = 1, dayOfWeekMonday = 2, dayOfWeekTuesday = 3, dayOfWeekWednesday = 4, dayOfWeekThursday = 5, dayOfWeekFriday = 6, dayOfWeekSaturday = 7 }

	/// <summary>Which server group runs a schedule (SI_MACHINECHOICE).</summary>
	public enum CeGroupChoice { FirstAvailable = 0, PreferredGroup = 1, RequiredGroup = 2 }

	/// <summary>A numbered list kept in a property bag as the platform keeps its lists: SI_TOTAL and the items "1".."n".</summary>
	public abstract class NumberedBag : IEnumerable
	{
		internal readonly Properties bag;
		internal NumberedBag(Properties bag) { this.bag = bag; }

		/// <summary>The bag of that name inside a bag, made when it is missing.</summary>
		internal static Properties Sub(Properties parent, string name)
		{
			Property p = parent[name];
			if (p == null || !p.IsBag) p = parent.Add(name, new Properties(), CePropFlags.cePropFlagBag);
			return p.Properties;
		}

		public int Count
		{
			get
			{
				object v = bag.GetValue("SI_TOTAL");
				if (v != null) return Convert.ToInt32(v);
				int n = 0;
				while (bag[(n + 1).ToString()] != null) n++;
				return n;
			}
		}

		internal object ValueAt(int index)
		{
			if (index < 1 || index > Count) throw new ArgumentOutOfRangeException("index", index, "No item " + index + " in a list of " + Count);
			return bag.GetValue(index.ToString());
		}

		internal Properties BagAt(int index) { ValueAt(index); return bag[index.ToString()].Properties; }

		internal int Append(object value)
		{
			int n = Count + 1;
			bag.Add(n.ToString(), value);
			bag.Add("SI_TOTAL", n);
			return n;
		}

		internal Properties AppendBag() { return bag[Append(new Properties()).ToString()].Properties; }

		/// <summary>Removes an item; the items after it move up one place.</summary>
		internal void RemoveAt(int index)
		{
			int n = Count;
			ValueAt(index);
			for (int i = index; i < n; i++) bag.Add(i.ToString(), bag.GetValue((i + 1).ToString()));
			bag.Delete(n.ToString());
			bag.Add("SI_TOTAL", n - 1);
		}

		/// <summary>Removes the first item equal to the value (or the item of that bag).</summary>
		internal void Remove(object value)
		{
			for (int i = 1; i <= Count; i++)
			{
				object v = bag.GetValue(i.ToString());
				if (ReferenceEquals(v, value) || v != null && !(v is Properties) && Convert.ToString(v) == Convert.ToString(value))
				{
					RemoveAt(i);
					return;
				}
			}
		}

		public void Clear()
		{
			for (int i = Count; i > 0; i--) bag.Delete(i.ToString());
			bag.Add("SI_TOTAL", 0);
		}

		/// <summary>The item at a place as the collection hands it out.</summary>
		internal virtual object ItemAt(int index) { return ValueAt(index); }

		/// <summary>Enumerates a snapshot, so that callers may delete while they walk the list.</summary>
		public IEnumerator GetEnumerator()
		{
			ArrayList items = new ArrayList();
			for (int i = 1; i <= Count; i++) items.Add(ItemAt(i));
			return items.GetEnumerator();
		}
	}

	/// <summary>A plain numbered list of values.</summary>
	internal sealed class ValueList : NumberedBag
	{
		internal ValueList(Properties bag) : base(bag) { }
	}

	/// <summary>The schedule of an object (SI_SCHEDULEINFO).</summary>
	public partial class SchedulingInfo
	{
		/// <summary>The properties of the object whose schedule this is, when it is known.</summary>
		internal Properties owner;

		private int Int(string name) { object v = props.GetValue(name); return v == null ? 0 : Convert.ToInt32(v); }

		public CeScheduleType Type { get { return (CeScheduleType)Int("SI_SCHEDULE_TYPE"); } }
		public int IntervalMinutes { get { return Int("SI_SCHEDULE_INTERVAL_MINUTES"); } }
		public int IntervalHours { get { return Int("SI_SCHEDULE_INTERVAL_HOURS"); } }
		public int IntervalDays { get { return Int("SI_SCHEDULE_INTERVAL_DAYS"); } }
		public int IntervalMonths { get { return Int("SI_SCHEDULE_INTERVAL_MONTHS"); } }
		public int IntervalNthDay { get { return Int("SI_SCHEDULE_INTERVAL_NTHDAY"); } }

		/// <summary>The id of the calendar that a calendar schedule runs on.</summary>
		public int CalendarTemplate { get { return Int("SI_CALENDAR_TEMPLATE_ID"); } }

		/// <summary>When the schedule stops recurring.</summary>
		public DateTime EndDate { get { return Convert.ToDateTime(props.GetValue("SI_ENDTIME")); } }

		public CeGroupChoice ServerGroupChoice { get { return (CeGroupChoice)Int("SI_MACHINECHOICE"); } }
		public string ErrorMessage { get { return Convert.ToString(props.GetValue("SI_ERROR_MESSAGE")); } }

		/// <summary>The object's SI_SCHEDULE_STATUS (a CeScheduleStatus value).</summary>
		public int Status { get { object v = (owner ?? props).GetValue("SI_SCHEDULE_STATUS"); return v == null ? 0 : Convert.ToInt32(v); } }

		/// <summary>The days of an nth-day-of-week schedule (SI_CALENDAR_RUN_DAYS).</summary>
		public CalendarDays CalendarRunDays { get { return new CalendarDays(NumberedBag.Sub(props, "SI_CALENDAR_RUN_DAYS")); } }

		/// <summary>The ids of the events the schedule waits for (SI_DEPENDENCIES).</summary>
		public Events Dependencies { get { return new Events(NumberedBag.Sub(props, "SI_DEPENDENCIES")); } }

		public Destinations Destinations { get { return new Destinations(NumberedBag.Sub(props, "SI_DESTINATIONS")); } }

		/// <summary>The first destination; one without a name (the default location) when there is none.</summary>
		public Destination Destination { get { Destinations d = Destinations; return d.Count > 0 ? d[1] : new Destination(new Properties()); } }
	}

	/// <summary>A day of a calendar schedule: SI_DAY_OF_WEEK and SI_WEEK_NUMBER (0 when every week).</summary>
	public class CalendarDay
	{
		private readonly Properties bag;
		internal CalendarDay(Properties bag) { this.bag = bag; }
		public CeDayOfWeek DayOfWeek { get { return (CeDayOfWeek)Convert.ToInt32(bag.GetValue("SI_DAY_OF_WEEK") ?? 0); } }
		public int WeekNumber { get { return Convert.ToInt32(bag.GetValue("SI_WEEK_NUMBER") ?? 0); } }
	}

	public class CalendarDays : NumberedBag
	{
		internal CalendarDays(Properties bag) : base(bag) { }
		public CalendarDay this[int index] { get { return new CalendarDay(BagAt(index)); } }
		internal override object ItemAt(int index) { return this[index]; }
	}

	/// <summary>Event ids.</summary>
	public class Events : NumberedBag
	{
		internal Events(Properties bag) : base(bag) { }
	}
}
