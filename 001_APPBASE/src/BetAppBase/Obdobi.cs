/*
 * Models a date period as a half-open range from _from up to but not including _to, together with
 * how it is bounded and the calendar unit it steps by. The bounding mode decides which ends count:
 * dateFrom and dateTo fall back to DateTime.MinValue or MaxValue on an open side, and Obsahuje,
 * delka and IsSame ignore an unbounded end. CopyAndMove copies a period and shifts both ends by
 * whole units, while the static properties and Get* factories build common periods around today or
 * a given date. The class writes itself as a single XML row of four fields and reads them back
 * through IXmlSerializable.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using GalviRen;
using Bet.Xml;

namespace Bet.AppBase
{
    [Serializable]
    public class Obdobi : IXmlSerializable
    {
        /// <summary>
        /// The numeric values are rough lengths in days, with a month as 30 and a quarter as 90;
        /// MoveInternal does not use them and steps by calendar days, months or years instead, and
        /// Neurcena leaves a period unmoved.
        /// </summary>
        [Serializable]
        public enum Jednotka
        {
            Neurcena = 0,
            Den = 1,
            Tyden = 7,
            CtrnactDni = 7 * 2,
            Mesic = 30,
            Ctvrtleti = 30 * 3,
            Rok = 365
        }

        /// <summary>
        /// Only the first four members are distinct; AnoNe, DoDne, OdDne and OdDneDoDne are
        /// aliases, so DoDne means bounded above only and OdDne bounded below only.
        /// </summary>
        [Serializable]
        public enum ZpusobOmezeni
        {
            Omezene = 0,
            JenShora,
            JenZdola,
            Neomezene,
            AnoNe = Neomezene,
            DoDne = JenShora,
            OdDne = JenZdola,
            OdDneDoDne = Omezene
        }

        /// <summary>
        /// The end dates of a half-open range; an unbounded side may still hold a leftover value,
        /// and WriteXml writes both raw fields regardless.
        /// </summary>
        protected DateTime _from;
        protected DateTime _to;

        /// <summary>
        /// Gives DateTime.MinValue when there is no lower bound, so callers can compare against it
        /// without checking omezeni.
        /// </summary>
        public DateTime dateFrom
        {
            get { return omezeni == ZpusobOmezeni.Omezene || omezeni == ZpusobOmezeni.JenZdola ? _from : DateTime.MinValue; }
        }

        public DateTime dateTo
        {
            get { return omezeni == ZpusobOmezeni.Omezene || omezeni == ZpusobOmezeni.JenShora ? _to : DateTime.MaxValue; }
        }

        public ZpusobOmezeni omezeni { get; protected set; }

        public Jednotka jednotka { get; protected set; }

        public bool isOmezeneZdola
        {
            get { return omezeni == ZpusobOmezeni.Omezene || omezeni == ZpusobOmezeni.JenZdola; }
        }

        public bool isOmezeneShora
        {
            get { return omezeni == ZpusobOmezeni.Omezene || omezeni == ZpusobOmezeni.JenShora; }
        }

        public bool isOmezujici
        {
            get { return isOmezeneZdola || isOmezeneShora; }
        }

        /// <summary>
        /// Whole days between the ends, or int.MaxValue if either side is open; 1 Jan to 1 Feb
        /// gives 31.
        /// </summary>
        public int delka
        {
            get { return !isOmezeneZdola || !isOmezeneShora ? int.MaxValue : (int)(dateTo - dateFrom).TotalDays; }
        }

        /// <summary>
        /// Checks only the bounded sides, so for Neomezene every date is contained; for a Dnes
        /// period, midnight of tomorrow is outside because the upper bound is exclusive.
        /// </summary>
        public bool Obsahuje(DateTime d)
        {
            bool ret = true;

            if (isOmezeneZdola)
                ret = ret && dateFrom <= d;

            if (isOmezeneShora)
                ret = ret && d < dateTo;

            return ret;
        }

        /// <summary>
        /// Compares unit and bounding mode, then only the bounded ends, so periods that differ only
        /// in an ignored end count as the same; lzeNeomezit is not compared.
        /// </summary>
        protected bool IsSame(Obdobi o2)
        {
            if (jednotka != o2.jednotka)
                return false;
            if (omezeni != o2.omezeni)
                return false;

            if (isOmezeneZdola && _from != o2._from)
                return false;

            if (isOmezeneShora && _to != o2._to)
                return false;

            return true;
        }

        /// <summary>
        /// These shape tests read the raw fields regardless of omezeni or jednotka; IsTyden, for
        /// example, needs a Monday start and an end exactly seven days later.
        /// </summary>
        public bool IsDen => _from.AddDays(1) == _to;

        public bool IsTyden => _from.DayOfWeek == DayOfWeek.Monday && _from.AddDays(7) == _to;

        public bool IsMesic => _from.Day == 1 && _from.AddMonths(1) == _to;

        public bool IsRok => _from.Day == 1 && _from.Month == 1 && _from.AddYears(1) == _to;


        /// <summary>
        /// Marked XmlIgnore and not handled by WriteXml or ReadXml, so it is not part of the
        /// serialized form.
        /// </summary>
        [XmlIgnore]
        public bool lzeNeomezit { get; set; }

        //// Konstruktory

        protected Obdobi()
        {
            // Defaults to today as a bounded one-day period; the static properties start from this
            // and then overwrite the fields.
            jednotka = Jednotka.Den;
            _from = DateTime.Now.Date;
            _to = _from.AddDays(1);
            omezeni = ZpusobOmezeni.Omezene;
            lzeNeomezit = false;
        }

        /// <summary>
        /// Leaves jednotka at its default Neurcena, so CopyAndMove on such a period returns an
        /// unshifted copy.
        /// </summary>
        public Obdobi(DateTime from, DateTime to)
        {
            _from = from;
            _to = to;
            omezeni = ZpusobOmezeni.Omezene;
            lzeNeomezit = false;
        }

        public Obdobi(DateTime from, DateTime to, ZpusobOmezeni omezeni, Jednotka jednotka)
        {
            _from = from;
            _to = to;
            this.omezeni = omezeni;
            this.jednotka = jednotka;
            lzeNeomezit = false;
        }

        /// <summary>
        /// Copies every field including lzeNeomezit, which lets CopyAndMove leave the source period
        /// untouched.
        /// </summary>
        public Obdobi(Obdobi obdobi)
        {
            _from = obdobi._from;
            _to = obdobi._to;
            jednotka = obdobi.jednotka;
            omezeni = obdobi.omezeni;
            lzeNeomezit = obdobi.lzeNeomezit;
        }


        //// Add, Move

        [Obsolete("Nahradte pomoci metody CopyAndMove", true)]
        public Obdobi Add(int count)
        {
            throw new Exception();
        }

        [Obsolete("Nahrazeno metodou CopyAndMove - pozor, jiny navratovy typ", true)]
        public void Move(int count)
        {
            throw new Exception();
        }

        /// <summary>
        /// A negative count moves back: a Mesic period from 1 Mar to 1 Apr moved by -1 becomes 1
        /// Feb to 1 Mar.
        /// </summary>
        public Obdobi CopyAndMove(int count)
        {
            Obdobi ret = new Obdobi(this);
            ret.MoveInternal(count);

            return ret;
        }

        protected void MoveInternal(int count)
        {
            if (jednotka == Jednotka.Den)
            {
                _from = _from.AddDays(count);
                _to = _to.AddDays(count);
            }
            else if (jednotka == Jednotka.Tyden)
            {
                _from = _from.AddDays(7 * count);
                _to = _to.AddDays(7 * count);
            }
            else if (jednotka == Jednotka.CtrnactDni)
            {
                _from = _from.AddDays(14 * count);
                _to = _to.AddDays(14 * count);
            }
            else if (jednotka == Jednotka.Mesic)
            {
                // AddMonths clamps to the last valid day of the month, so ends not on day 1 can
                // drift: 31 Jan to 31 Mar moved by one becomes 28 or 29 Feb to 30 Apr.
                _from = _from.AddMonths(count);
                _to = _to.AddMonths(count);
            }
            else if (jednotka == Jednotka.Ctvrtleti)
            {
                _from = _from.AddMonths(3 * count);
                _to = _to.AddMonths(3 * count);
            }
            else if (jednotka == Jednotka.Rok)
            {
                _from = _from.AddYears(count);
                _to = _to.AddYears(count);
            }
        }

        #region IXmlSerializable

        System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // Reads only the first child element of the subtree; any field missing there keeps its
            // current value, which comes from the constructor defaults.
            foreach (XmlDataElement xel in XmlDataElement.FromXmlSubtree(reader).ChildElements)
            {
                _from = Conv.ToDate(xel, "datumOd", _from);
                _to = Conv.ToDate(xel, "datumDo", _to);

                omezeni = Conv.ToEnum<ZpusobOmezeni>(xel, "omezeni", omezeni);
                jednotka = Conv.ToEnum<Jednotka>(xel, "jednotka", jednotka);
                break;
            }
        }

        void IXmlSerializable.WriteXml(XmlWriter w)
        {
            // Writes the four fields as one raw row named Obdobi, with the enums written as names
            // through ToString.
            XDataRow row = new XDataRow("Obdobi");

            row["datumOd"] = _from;
            row["datumDo"] = _to;
            row["omezeni"] = omezeni.ToString();
            row["jednotka"] = jednotka.ToString();

            w.WriteRaw(row.ToString());
        }
        #endregion


        #region Staticke konstruktory

        public static Obdobi Dnes
        {
            get
            {
                Obdobi obd = new Obdobi();
                obd.jednotka = Jednotka.Den;
                obd._from = DateTime.Now.Date;
                obd._to = obd._from.AddDays(1);
                obd.omezeni = ZpusobOmezeni.Omezene;
                return obd;
            }
        }

        public static Obdobi Zitra
        {
            get
            {
                Obdobi obd = new Obdobi();
                obd.jednotka = Jednotka.Den;
                obd._from = DateTime.Now.Date.AddDays(1);
                obd._to = obd._from.AddDays(1);
                obd.omezeni = ZpusobOmezeni.Omezene;
                return obd;
            }
        }


        public static Obdobi Vcera
        {
            get
            {
                Obdobi obd = new Obdobi();
                obd.jednotka = Jednotka.Den;
                obd._from = DateTime.Now.Date.AddDays(-1);
                obd._to = obd._from.AddDays(1);
                obd.omezeni = ZpusobOmezeni.Omezene;
                return obd;
            }
        }

        public static Obdobi Dalsich7
        {
            // dopocitava k dnesnimu datumu sedm nasledujicich vcetne dneska
            get
            {
                Obdobi obd = new Obdobi();
                obd.jednotka = Jednotka.Den;
                obd._from = DateTime.Now.Date;
                obd._to = obd._from.AddDays(7);
                obd.omezeni = ZpusobOmezeni.Omezene;
                return obd;
            }
        }

        public static Obdobi Dalsich14
        {
            get
            {
                Obdobi obd = new Obdobi();
                obd.jednotka = Jednotka.Den;
                obd._from = DateTime.Now.Date;
                obd._to = obd._from.AddDays(14);
                obd.omezeni = ZpusobOmezeni.Omezene;
                return obd;
            }
        }

        public static Obdobi Dalsich28
        {
            get
            {
                Obdobi obd = new Obdobi();
                obd.jednotka = Jednotka.Den;
                obd._from = DateTime.Now.Date;
                obd._to = obd._from.AddDays(28);
                obd.omezeni = ZpusobOmezeni.Omezene;
                return obd;
            }
        }

        /// <summary>
        /// The end is today plus one calendar year rather than a fixed day count, so the range
        /// spans 366 days when a 29 February falls inside it.
        /// </summary>
        public static Obdobi Dalsich365
        {
            get
            {
                Obdobi obd = new Obdobi();
                obd.jednotka = Jednotka.Den;
                obd._from = DateTime.Today;
                obd._to = obd._from.AddYears(1);
                obd.omezeni = ZpusobOmezeni.Omezene;
                return obd;
            }
        }

        public static Obdobi TentoTyden
        {
            get { return GetTyden(DateTime.Today); }
        }

        public static Obdobi MinulyTyden
        {
            get { return GetTyden(DateTime.Today.AddDays(-7)); }
        }

        public static Obdobi DalsiTyden
        {
            get { return GetTyden(DateTime.Today.AddDays(7)); }
        }

        public static Obdobi TytoDvaTydny
        {
            get { return Get14Dni(DateTime.Today); }
        }

        /// <summary>
        /// Starts from the week after today, so it overlaps the second week of TytoDvaTydny.
        /// </summary>
        public static Obdobi DalsiDvaTydny
        {
            get { return Get14Dni(DateTime.Today.AddDays(7)); }
        }
        public static Obdobi TentoMesic
        {
            get { return GetMesic(DateTime.Today); }
        }

        public static Obdobi MinulyMesic
        {
            get { return GetMesic(DateTime.Today.AddMonths(-1)); }
        }

        public static Obdobi DalsiMesic
        {
            get { return GetMesic(DateTime.Today.AddMonths(1)); }
        }

        public static Obdobi TytoCtyriTydny
        {
            get { return Get28Dni(DateTime.Today); }
        }


        public static Obdobi TotoCtvrtleti
        {
            get { return GetCtvrtleti(DateUtils.MoveToStartOfQuarter(DateTime.Today)); }
        }

        public static Obdobi MinuleCtvrtleti
        {
            get { return GetCtvrtleti((DateUtils.MoveToStartOfQuarter(DateTime.Today)).AddMonths(-3)); }
        }

        public static Obdobi DalsiCtvrtleti
        {
            get { return GetCtvrtleti((DateUtils.MoveToStartOfQuarter(DateTime.Today)).AddMonths(3)); }
        }

        public static Obdobi TentoRok
        {
            get { return GetRok(DateTime.Today); }
        }

        public static Obdobi MinulyRok
        {
            get { return GetRok(DateTime.Today.AddYears(-1)); }
        }

        public static Obdobi DalsiRok
        {
            get { return GetRok(DateTime.Today.AddYears(1)); }
        }

        /// <summary>
        /// Unbounded on both sides: the raw ends keep today's defaults, but dateFrom and dateTo
        /// report MinValue and MaxValue and Obsahuje accepts any date.
        /// </summary>
        public static Obdobi Libovolne
        {
            get
            {
                Obdobi obd = new Obdobi();
                obd.omezeni = ZpusobOmezeni.Neomezene;
                return obd;
            }
        }

        /// <summary>
        /// Drops the time of day, moves to the week start given by DateUtils.MoveToStartOfWeek, and
        /// ends exactly seven days later.
        /// </summary>
        [HasTest("TGetTyden")]
        public static Obdobi GetTyden(DateTime baseDate)
        {
            Obdobi obd = new Obdobi();
            obd.jednotka = Jednotka.Tyden;
            obd._from = DateUtils.MoveToStartOfWeek(baseDate.Date);
            obd._to = obd._from.AddDays(7);
            obd.omezeni = ZpusobOmezeni.Omezene;

            return obd;
        }

        /// <summary>
        /// The unit is Tyden, so CopyAndMove(1) shifts this 14-day span by only 7 days; Get28Dni
        /// behaves the same way with its 28 days.
        /// </summary>
        public static Obdobi Get14Dni(DateTime baseDate)
        {
            Obdobi obd = new Obdobi();
            obd.jednotka = Jednotka.Tyden;
            obd._from = baseDate.Date;
            obd._from = DateUtils.MoveToStartOfWeek(baseDate.Date);
            obd._to = obd._from.AddDays(14);
            obd.omezeni = ZpusobOmezeni.Omezene;

            return obd;
        }

        public static Obdobi Get28Dni(DateTime baseDate)
        {
            Obdobi obd = new Obdobi();
            obd.jednotka = Jednotka.Tyden;
            obd._from = baseDate.Date;
            obd._from = DateUtils.MoveToStartOfWeek(baseDate.Date);
            obd._to = obd._from.AddDays(28);
            obd.omezeni = ZpusobOmezeni.Omezene;

            return obd;
        }

        /// <summary>
        /// The end is one calendar month after the start from DateUtils.MoveToStartOfMonth, so the
        /// span is 28 to 31 days long.
        /// </summary>
        public static Obdobi GetMesic(DateTime baseDate)
        {
            Obdobi obd = new Obdobi();
            obd.jednotka = Jednotka.Mesic;
            obd._from = baseDate.Date;
            obd._from = DateUtils.MoveToStartOfMonth(baseDate.Date);
            obd._to = obd._from.AddMonths(1);
            obd.omezeni = ZpusobOmezeni.Omezene;

            return obd;
        }

        public static Obdobi GetCtvrtleti(DateTime baseDate)
        {
            Obdobi obd = new Obdobi();
            obd.jednotka = Jednotka.Ctvrtleti;
            obd._from = DateUtils.MoveToStartOfQuarter(baseDate.Date);
            obd._to = obd._from.AddMonths(3);
            obd.omezeni = ZpusobOmezeni.Omezene;

            return obd;
        }

        /// <summary>
        /// The end is one calendar year after the start from MoveToStartOfYear, so delka gives 365
        /// or 366.
        /// </summary>
        public static Obdobi GetRok(DateTime baseDate)
        {
            Obdobi obd = new Obdobi();
            obd.jednotka = Jednotka.Rok;
            obd._from = DateUtils.MoveToStartOfYear(baseDate.Date);
            obd._to = obd._from.AddYears(1);
            obd.omezeni = ZpusobOmezeni.Omezene;

            return obd;
        }
        #endregion
    }
}
