/*
 * Splits a timeline into consecutive grains between sorted boundary dates: each pair of
 * neighbouring dates forms an Item grain, and the open-ended spans before the first and after the
 * last date form Before and After grains. The data for a grain comes from a creator delegate. In
 * static mode, items are computed at construction and cached; with asDynamic, the creator runs
 * again on each access. includeBefore and includeAfter decide whether the indexer and Count expose
 * the open-ended grains. GetForDate remembers its last position so that nearby lookups are quick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalviRen;

namespace Bet.AppBase
{
	public enum TimeGrainType
	{
		Before = 0,
		Item = 1,
		After = 2
	}
	
	public class TimeGrain <T>
	{
		protected DateTime _dateFrom;
		protected DateTime _dateTo;
		public DateTime dateFrom { get { return _dateFrom; } }
		public int dateFromInt { get { return CasovaGranuleUtils.GetDateInt( _dateFrom);} }
		public DateTime dateTo { get { return _dateTo; } }
		/// <summary>
		/// Before and After grains are open-ended, so their length is reported as zero.
		/// </summary>
		public TimeSpan delka { get { if (typ != TimeGrainType.Item) return TimeSpan.Zero; return _dateTo-_dateFrom; } }
		public Obdobi obdobi { get { return new Obdobi(dateFrom, dateTo); } }
		public TimeGrainType typ { get; protected set; }
		public T dataItem { get; protected set; }

		protected TimeGrain(DateTime dateFrom, DateTime dateTo, TimeGrainType typ, T dataItem)
		{
			_dateFrom = dateFrom;
			_dateTo = dateTo;
			this.typ = typ;
			this.dataItem = dataItem;
		}

		/// <summary>
		/// Tento vnitrni handle slouzi k tomu, ze se v c#4 mohou delat vnitrni soukrome metody... 
		/// </summary>
		public class InnerCol
		{
			/// <summary>
			/// InnerCol lets derived collections reach the protected TimeGrain constructor through
			/// CreateItem.
			/// </summary>
			protected InnerCol() { }

			//this pak vyuziju ve vnejsi tride...
			protected TimeGrain<T> CreateItem(DateTime dateFrom, DateTime dateTo, TimeGrainType typ, T dataItem)
			{
				return new TimeGrain<T>(dateFrom, dateTo, typ, dataItem);
			}
		}
	}

	public delegate T TimeGrainCreator<T>(DateTime dateFrom, DateTime dateTo);

	public class TimeGrainCol<T> : TimeGrain<T>.InnerCol, ICol<TimeGrain<T>>
	{
		/// <summary>
		/// Kept sorted. Interval i runs from _dates[i] to _dates[i+1], so n dates give n-1
		/// intervals.
		/// </summary>
		protected List<DateTime> _dates;
		protected List<T> _dataItems;
		/// <summary>
		/// Search position kept between GetForDate calls: 0 is before the first date, _dates.Count
		/// is after the last, and k lies between _dates[k-1] and _dates[k].
		/// </summary>
		protected int _searchIdx;
		protected T _beforeItem;
		protected T _afterItem;
		protected T _sumItem;
		protected TimeGrainCreator< T> _creator;
		/// <summary>
		/// Set instead of _creator when asDynamic is given; it is called on every access, and its
		/// result is never stored.
		/// </summary>
		protected TimeGrainCreator<T> _dCreator;

		protected int _lastIndex { get { return _dates.Count - 1; } }

		protected TimeGrain<T> BeforeItem
		{
			get
			{
				T item = _beforeItem;
				// With no dates, the Before grain covers the whole timeline.
				DateTime testDateTo = _dates.Count==0 ? DateTime.MaxValue : _dates[0] ;
				if (_dCreator != null)
				{
					item = _dCreator(DateTime.MinValue, testDateTo);
				}
				else
				{
					// The object cast allows a null test on an unconstrained T. The static creator
					// is asked once, and its result is reused afterwards.
					if ((object)_beforeItem == null && _creator != null)
					{
						_beforeItem = _creator(DateTime.MinValue, testDateTo);
						item = _beforeItem;
					}
				}
				return CreateItem(DateTime.MinValue, testDateTo, TimeGrainType.Before, item);
			}
		}

		protected TimeGrain<T> AfterItem
		{
			get
			{
				T item = _afterItem;
				DateTime testDateFrom = _dates.Count == 0 ? DateTime.MinValue : _dates[_dates.Count-1];
				if (_dCreator != null)
				{
					item = _dCreator(testDateFrom, DateTime.MaxValue);
				}
				else
				{
					if ((object)_afterItem == null && _creator != null)
					{
						_afterItem = _creator(testDateFrom, DateTime.MaxValue);
						item = _afterItem;
					}
				}
				return CreateItem(testDateFrom, DateTime.MaxValue, TimeGrainType.After, item);
			}
		}

		/// <summary>
		/// idx is an interval index in 0.._dates.Count-2, not a boundary index.
		/// </summary>
		protected TimeGrain<T> NormalItem(int idx)
		{
			T item = _dataItems[idx];
			if (_dCreator != null)
			{
				item = _dCreator(_dates[idx], _dates[idx + 1]);
			}
			return CreateItem(_dates[idx], _dates[idx + 1], TimeGrainType.Item, item);
		}

		public T dataItem
		{
			get
			{
				// Data for the whole timeline, from DateTime.MinValue to MaxValue.
				if ((object)_sumItem == null && _creator !=null) _sumItem = _creator(DateTime.MinValue, DateTime.MaxValue);
				if (_dCreator != null) return _dCreator(DateTime.MinValue, DateTime.MaxValue);
				return _sumItem;
			}
		}
		/// <summary>
		/// These throw on a collection with no dates.
		/// </summary>
		public DateTime dateFrom	{ get { return _dates[0];} }
		public int dateFromInt { get { return CasovaGranuleUtils.GetDateInt(_dates[0]); } }
		public DateTime dateTo		{ get { return _dates[_lastIndex]; } }
		public Obdobi obdobi { get { return new Obdobi(dateFrom, dateTo); } }
		public bool includeBefore { get; set; }
		public bool includeAfter { get; set; }
		
		[HasTestAttribute("T1 + T2")]
		public TimeGrain<T> GetForDate(DateTime datum)
		{
			// With no dates, the single grain is Before unless only includeAfter is set.
			if (_dates.Count ==0)
			{
				if (includeBefore || !includeAfter)return BeforeItem;
				return AfterItem;
			}
			//v nasledujicim foru je hlavni body posouvat index _searchIdx, tim posunu 
			//hledaci vecicku mnohem blize k realnemu umisteni v _dates...
			for (int x = 0; x <= _dates.Count; x++)
			{
				// Each pass checks one position and then advances the remembered index, wrapping
				// from _dates.Count back to 0, so every position is tried once. With dates 1, 2, 3
				// Jan, _searchIdx 0 and 2 Jan noon: positions 0 and 1 fail, and position 2 returns
				// NormalItem(1), leaving _searchIdx at 2 for the next call.
				if (_searchIdx == 0) 
				{
					if (datum < _dates[0]) return BeforeItem;
				}
				else if (_searchIdx == _dates.Count)
				{
					if (_dates[_lastIndex] <= datum) return AfterItem;
				}
				else
				{
					if (_dates[_searchIdx - 1] <= datum && datum < _dates[_searchIdx]) return NormalItem(_searchIdx - 1);
				}
				_searchIdx = (_searchIdx + 1) % (_dates.Count + 1);
			}
			
            throw new NotImplementedException("Tohle vypada na chybnou implemetaci teto metody");
		}

		public TimeGrain<T>[] GetForRange(DateTime dateFrom, DateTime dateTo)
		{
			List<TimeGrain<T>> l = new List<TimeGrain<T>> ();
			foreach (TimeGrain<T> tg in this)
			{
				// Grains are half-open, so a grain ending on 2 Jan does not overlap a range
				// starting on 2 Jan.
				if (tg.dateFrom < dateTo && dateFrom < tg.dateTo)l.Add(tg);
			}
			return l.ToArray();
		}

		public TimeGrain<T> this[int idx]
		{
			get
			{
				//vsechny projdu a radu si je podle pravdivosti includeBefore a includeAfter
				//pro vnitrek mam vzdy promenou pozici: _lastIndex == -1 ? idx+onDepth : idx
				int onDepth = 0;
				// With 4 dates and both flags, index 0 is Before, 1 to 3 map to NormalItem(0) to
				// NormalItem(2), and 4 gives 4-1 = _lastIndex, the After grain.
				if (includeBefore)
				{
					onDepth = -1;
					if (idx == 0) return BeforeItem;
				}
				if (includeAfter)
				{
					if (idx + onDepth == _lastIndex || (idx == 0 && _lastIndex == -1)) return AfterItem;
				}
				return NormalItem(idx + onDepth);
			}
		}

		public int Count
		{
			get
			{
                // An empty collection still has one grain when either open-ended side is included.
                if (_dates.Count == 0)
                {
                    if (!includeBefore && !includeAfter) return 0;
                    return 1;
                }
				// n dates give n-1 intervals, plus one for each included side.
				int onDepth = -1;
				if (includeBefore) onDepth++;
				if (includeAfter) onDepth++;
				return _dates.Count + onDepth;
			}
		}

		object ICol.this[int idx] { get { return this[idx]; } }

		System.Collections.IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public IEnumerator<TimeGrain<T>> GetEnumerator()
		{
			return new ColTEnumerator<TimeGrain<T>>(this);
		}

		protected TimeGrainCol(DateTime dateFrom, DateTime dateTo, Obdobi.Jednotka jednotka, TimeGrainCreator<T> creator, bool asDynamic, DateTime[] additionalDates)
		{
			// Boundaries from the unit come first. additionalDates are merged and sorted with
			// them, and duplicates are kept, which gives zero-length grains.
			if (dateFrom >= dateTo) throw new ArgumentException("Parameter dateFrom must be less then parameter dateTo.");
			_dates = new List<DateTime>();
			IniRozdel(dateFrom, dateTo, jednotka);
			if (additionalDates != null)
			{
				_dates.AddRange(additionalDates);
				_dates.Sort();
			}
			_dataItems = new List<T>();
			if (asDynamic)
			{
				_dCreator = creator;
			}
			else
			{
				_creator = creator;
			}
			// The creator is called here once per interval, in both modes.
			IniData(creator);
		}

		protected TimeGrainCol(DateTime[] dates, TimeGrainCreator<T> creator, bool asDynamic)
		{
			_dates = new List<DateTime>();
			_dates.AddRange(dates);
			_dates.Sort();

			_dataItems = new List<T>();
			if (asDynamic)
			{
				_dCreator = creator;
			}
			else
			{
				_creator = creator;
			}
			IniData(creator);
		} 

		[HasTestAttribute("T3")]
		private void IniRozdel(DateTime dateFrom, DateTime dateTo, Obdobi.Jednotka jednotka)
		{
			// Each branch starts at an aligned date, steps while below dateTo, and then adds the
			// first step at or past it, so the last boundary reaches dateTo. Day steps from 1 Jan
			// 00:00 to 3 Jan 12:00 give 1, 2, 3 and 4 Jan, which is three intervals. Only days
			// keep the time of day of dateFrom, and an unlisted unit leaves _dates empty.
			if (jednotka == Obdobi.Jednotka.Den)
			{
				DateTime from = dateFrom;

				for (; from < dateTo; from = from.AddDays(1))
				{
					_dates.Add(from);
				}
				_dates.Add(from);
			}
			else if (jednotka == Obdobi.Jednotka.Tyden)
			{
				DateTime from = DateUtils.MoveToStartOfWeek(dateFrom);

				for (; from < dateTo; from = from.AddDays(7))
				{
					_dates.Add(from);
				}
				_dates.Add(from);
			}
			else if (jednotka == Obdobi.Jednotka.CtrnactDni)
			{
				DateTime from = DateUtils.MoveToStartOfWeek(dateFrom);

				for (; from < dateTo; from = from.AddDays(14))
				{
					_dates.Add(from);
				}
				_dates.Add(from);
			}
			else if (jednotka == Obdobi.Jednotka.Mesic)
			{
				DateTime from = DateUtils.MoveToStartOfMonth(dateFrom);

				for (; from < dateTo; from = from.AddMonths(1))
				{
					_dates.Add(from);
				}
				_dates.Add(from);
			}
			else if (jednotka == Obdobi.Jednotka.Ctvrtleti)
			{
				DateTime from = DateUtils.MoveToStartOfQuarter(dateFrom);

				for (; from < dateTo; from = from.AddMonths(3))
				{
					_dates.Add(from);
				}
				_dates.Add(from);
			}
			else if (jednotka == Obdobi.Jednotka.Rok)
			{
				DateTime from = DateUtils.MoveToStartOfYear(dateFrom);

				for (; from < dateTo; from = from.AddYears(1))
				{
					_dates.Add(from);
				}
				_dates.Add(from);
			}
		}

		private void IniData(TimeGrainCreator<T> creator)
		{
			// A null creator leaves default(T) for every interval.
			for (int x = 0;x<_dates.Count-1;x++)
			{
				T item = default(T);
				if (creator != null) item = creator(_dates[x], _dates[x+1]);
				_dataItems.Add(item);
			}
		}

		public static TimeGrainCol<T> Create(DateTime dateFrom, DateTime dateTo, Obdobi.Jednotka jednotka)
		{
			return new TimeGrainCol<T>(dateFrom, dateTo, jednotka, null, false, null);
		}

		public static TimeGrainCol<T> Create(DateTime dateFrom, DateTime dateTo, Obdobi.Jednotka jednotka, TimeGrainCreator<T> creator)
		{
			return new TimeGrainCol<T>(dateFrom, dateTo, jednotka, creator, false, null);
		}

		public static TimeGrainCol<T> Create(DateTime dateFrom, DateTime dateTo, Obdobi.Jednotka jednotka,TimeGrainCreator<T> creator, bool asDynamic, DateTime[] additionalDates)
		{
			return new TimeGrainCol<T>(dateFrom, dateTo, jednotka, creator, asDynamic, additionalDates);
		}

		/// <summary>
		/// Dates are used as given after sorting, with no dateFrom/dateTo check.
		/// </summary>
		public static TimeGrainCol<T> CreateExact(DateTime[] dates)
		{
			return new TimeGrainCol<T>(dates, null, false);
		}

		public static TimeGrainCol<T> CreateExact(DateTime[] dates, TimeGrainCreator<T> creator, bool asDynamic)
		{
			return new TimeGrainCol<T>(dates, creator, asDynamic);
		}
	}

	internal static class CasovaGranuleUtils
	{
		public static int GetDateInt(DateTime d)
		{
			// Whole days from 1900-01-01, ignoring time of day; for example, 1900-01-03 15:00
			// gives 2.
			return (int)(d.Date - new DateTime(1900, 1, 1)).TotalDays;
		}

	}
}
