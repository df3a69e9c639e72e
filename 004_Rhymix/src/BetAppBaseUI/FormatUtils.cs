using System;
using System.Collections.Generic;

using GalviRen;

namespace Bet.AppBase.UI {
public static class FormatUtils
{
    #region Format(object o, Formats format[, string nula])
    /// <summary>
    /// Naformatuje objekt jako string podle daného formátu.
    /// </summary>
    public static string Format(object o, Formats format)
    {
        return Format(o, format, null);
    }
    /// <summary>
    /// Naformatuje objekt jako string podle daného formátu.
    /// Pokud je objket null, tak vrací "nula".
    /// </summary>
    public static string Format(object o, Formats format, string nula)
    {
        if (o == null) return nula ?? "";
        string s = null;
        Type t = o.GetType();
        if (format == Formats.Auto && t == typeof(DateTime)) s = DatumCas((DateTime)o, nula);
        else if (format == Formats.Auto && t == typeof(int)) s = Cislo((int)o, nula);
        else if (format == Formats.Auto && t == typeof(decimal)) s = Cena((decimal)o, nula);
        else if (format == Formats.Auto && t == typeof(bool)) s = AnoNe((bool)o, nula);
        else if (format == Formats.DatumCasDlouhy && t == typeof(DateTime)) s = DatumCasDlouhy((DateTime)o, nula);
        else if (format == Formats.DatumCas && t == typeof(DateTime)) s = DatumCas((DateTime)o, nula);
        else if (format == Formats.DatumCasKratky && t == typeof(DateTime)) s = DatumCasKratky((DateTime)o, nula);
        else if (format == Formats.DatumDlouhy && t == typeof(DateTime)) s = DatumDlouhy((DateTime)o, nula);
        else if (format == Formats.Datum && t == typeof(DateTime)) s = Datum((DateTime)o, nula);
        else if (format == Formats.DatumKratky && t == typeof(DateTime)) s = DatumKratky((DateTime)o, nula);
        else if (format == Formats.DatumKratkyBubble && t == typeof(DateTime)) s = DatumKratkyBubble((DateTime)o, nula);

        else if (format == Formats.DatumCasM && t == typeof(DateTime)) s = DatumCasM((DateTime)o, nula);
        else if (format == Formats.DatumM && t == typeof(DateTime)) s = DatumM((DateTime)o, nula);

        else if (format == Formats.Cas && t == typeof(DateTime)) s = Cas((DateTime)o, nula);
        else if (format == Formats.Cas && t == typeof(TimeSpan)) s = Cas((TimeSpan)o, nula);
        else if (format == Formats.CasDo && t == typeof(TimeSpan)) s = CasDo((TimeSpan)o, nula);

        else if (format == Formats.Doba && t == typeof(int)) s = Doba((int)o, nula);
        else if (format == Formats.Doba && t == typeof(decimal)) s = Doba((decimal)o, nula);
        else if (format == Formats.DobaDec1 && t == typeof(int)) s = DobaDec1((decimal)(int)o, nula);
        else if (format == Formats.DobaDec1 && t == typeof(decimal)) s = DobaDec1((decimal)o, nula);
        else if (format == Formats.DobaDec2 && t == typeof(int)) s = DobaDec2((decimal)(int)o, nula);
        else if (format == Formats.DobaDec2 && t == typeof(decimal)) s = DobaDec2((decimal)o, nula);
        else if (format == Formats.PocetDni && t == typeof(int)) s = PocetDni((int)o, nula);
        else if (format == Formats.PocetDni && t == typeof(TimeSpan)) s = PocetDni((int)((TimeSpan)o).TotalDays, nula);

        else if (format == Formats.Cena && t == typeof(decimal)) s = Cena((decimal)o, nula);
        else if (format == Formats.CenaKc && t == typeof(decimal)) s = CenaKc((decimal)o, nula);
        else if (format == Formats.Cena0 && t == typeof(decimal)) s = Cena0((decimal)o, nula);
        else if (format == Formats.Cena1 && t == typeof(decimal)) s = Cena1((decimal)o, nula);
        else if (format == Formats.Cena3 && t == typeof(decimal)) s = Cena3((decimal)o, nula);
        else if (format == Formats.Cena4 && t == typeof(decimal)) s = Cena4((decimal)o, nula);
        else if (format == Formats.Cena5 && t == typeof(decimal)) s = Cena5((decimal)o, nula);
        else if (format == Formats.CenaMinus && t == typeof(decimal)) s = Cena(decimal.MinusOne * (decimal)o, nula);

        else if (format == Formats.Cena && t == typeof(int)) s = Cena((decimal)(int)o, nula);
        else if (format == Formats.CenaKc && t == typeof(int)) s = CenaKc((decimal)(int)o, nula);
        else if (format == Formats.Cena0 && t == typeof(int)) s = Cena0((decimal)(int)o, nula);
        else if (format == Formats.Cena1 && t == typeof(int)) s = Cena1((decimal)(int)o, nula);
        else if (format == Formats.Cena3 && t == typeof(int)) s = Cena3((decimal)(int)o, nula);
        else if (format == Formats.Cena4 && t == typeof(int)) s = Cena4((decimal)(int)o, nula);
        else if (format == Formats.Cena5 && t == typeof(int)) s = Cena5((decimal)(int)o, nula);
        else if (format == Formats.CenaMinus && t == typeof(int)) s = Cena(decimal.MinusOne * (decimal)(int)o, nula);

        else if (format == Formats.Cislo && t == typeof(int)) s = Cislo((int)o, nula);
        else if (format == Formats.Cislo && t == typeof(string)) s = Cislo((string)o, nula);
        else if (format == Formats.CeleCislo && t == typeof(int)) s = CeleCislo((int)o, nula);

        else if (format == Formats.Procento && t == typeof(decimal)) s = Procento((decimal)o, nula);
        else if (format == Formats.Procento0 && t == typeof(decimal)) s = Procento0((decimal)o, nula);
        else if (format == Formats.Procento2 && t == typeof(decimal)) s = Procento2((decimal)o, nula);

        else if (format == Formats.AnoNe && t == typeof(bool)) s = AnoNe((bool)o, nula);

        else
        {
            s = o.ToString();
            if (s == null || s == "") s = nula ?? "";
        }
        return s;
    }
    #endregion
    #region DatumCasDlouhy(dat[, pulnoc24], [, nula])
    /// <summary><para>
    /// Datum a čas ve tvaru "po 1.1.2008, 23:59".
    /// </para><para>UNITTEST <c>TDatumCasDlouhy</c></para>
    /// </summary>
    [HasTest("TDatumCasDlouhy")]
    public static string DatumCasDlouhy(DateTime dat)
    {
        return String.Format("{0} {1:d.M.yyyy, H:mm}",
            ZkratkaDne(dat), dat);
    }
    /// <summary>
    /// Datum a čas ve tvaru "po 1.1.2008, 23:59".
    /// Pokud bázi pulnoc24 je true a čas je v pulnoci, tak "so 31.12.2011, 24:00".
    /// </summary>
    public static string DatumCasDlouhy(DateTime dat, bool pulnoc24)
    {
        if (pulnoc24 && dat.IsMidnight())
        {
            return String.Format("{0} {1:d.M.yyyy}, 24:00",
                ZkratkaDne(dat.AddDays(-1.0)), dat.AddDays(-1.0));
        }
        else
        {
            return DatumCasDlouhy(dat);
        }
    }
    /// <summary>
    /// Datum a čas ve tvaru "po 1.1.2008, 23:59". Pro prázdné datum vrací <c>nula</c>, je-li zadáno.
    /// </summary>
    public static string DatumCasDlouhy(DateTime dat, string nula)
    {
        if (dat == Glob.Current.NullDate && nula != null) return (nula);
        return DatumCasDlouhy(dat);
    }
    /// <summary>
    /// Datum a čas ve tvaru "po 1.1.2008, 23:59". Pro prázdné datum vrací <c>nula</c>, je-li zadáno.
    /// Pokud bázi pulnoc24 je true a čas je v pulnoci, tak "so 31.12.2011, 24:00".
    /// </summary>
    public static string DatumCasDlouhy(DateTime dat, bool pulnoc24, string nula)
    {
        if (dat == Glob.Current.NullDate && nula != null) return (nula);
        return DatumCasDlouhy(dat, pulnoc24);
    }
    /// <summary>
    /// Datum a čas ve tvaru "po 1.1.2008, 23:59". Pokud je null, tak prázdný text.
    /// </summary>
    public static string DatumCasDlouhy(DateTime? dat)
    {
        if (dat == null) return ("");
        return DatumCasDlouhy(dat.Value);
    }
    /// <summary>
    /// Datum a čas ve tvaru "po 1.1.2008, 23:59". Pokud je null, tak prázdný text.
    /// Pokud bázi pulnoc24 je true a čas je v pulnoci, tak "so 31.12.2011, 24:00".
    /// </summary>
    public static string DatumCasDlouhy(DateTime? dat, bool pulnoc24)
    {
        if (dat == null) return ("");
        return DatumCasDlouhy(dat.Value, pulnoc24);
    }
    /// <summary>
    /// Datum a čas ve tvaru "po 1.1.2008, 23:59". Pokud je null, vrací <c>nula</c>, není-li zadáno, tak prázdný text.
    /// </summary>
    public static string DatumCasDlouhy(DateTime? dat, string nula)
    {
        if (dat == null) return (nula ?? "");
        return DatumCasDlouhy(dat.Value);
    }
    /// <summary>
    /// Datum a čas ve tvaru "po 1.1.2008, 23:59". Pokud je null, vrací <c>nula</c>, není-li zadáno, tak prázdný text.
    /// Pokud bázi pulnoc24 je true a čas je v pulnoci, tak "so 31.12.2011, 24:00".
    /// </summary>
    public static string DatumCasDlouhy(DateTime? dat, bool pulnoc24, string nula)
    {
        if (dat == null) return (nula ?? "");
        return DatumCasDlouhy(dat.Value, pulnoc24);
    }
    #endregion
    #region DatumCas(dat[, pulnoc24], [, nula])
    /// <summary><para>
    /// Datum a čas ve tvaru "1.1.2008, 23:59".
    /// </para><para>UNITTEST <c>TDatumCas</c></para>
    /// </summary>
    [HasTest("TDatumCas")]
    public static string DatumCas(DateTime dat)
    {
        return String.Format("{0:d.M.yyyy, H:mm}", dat);
    }
    /// <summary>
    /// Datum a čas ve tvaru "1.1.2008, 23:59".
    /// Pokud bázi pulnoc24 je true a čas je v pulnoci, tak "31.12.2011, 24:00".
    /// </summary>
    public static string DatumCas(DateTime dat, bool pulnoc24)
    {
        if (pulnoc24 && dat.IsMidnight())
        {
            return String.Format("{0:d.M.yyyy}, 24:00", dat.AddDays(-1.0));
        }
        else
        {
            return DatumCas(dat);
        }
    }
    /// <summary>
    /// Datum a čas ve tvaru "1.1.2008, 23:59". Pro prázdné datum vrací <c>nula</c>, je-li zadáno.
    /// </summary>
    public static string DatumCas(DateTime dat, string nula)
    {
        if (dat == Glob.Current.NullDate && nula != null) return (nula);
        return DatumCas(dat);
    }
    /// <summary>
    /// Datum a čas ve tvaru "1.1.2008, 23:59". Pro prázdné datum vrací <c>nula</c>, je-li zadáno.
    /// Pokud bázi pulnoc24 je true a čas je v pulnoci, tak "31.12.2011, 24:00".
    /// </summary>
    public static string DatumCas(DateTime dat, bool pulnoc24, string nula)
    {
        if (dat == Glob.Current.NullDate && nula != null) return (nula);
        return DatumCas(dat, pulnoc24);
    }
    /// <summary>
    /// Datum a čas ve tvaru "1.1.2008, 23:59". Pokud je null, tak prázdný text.
    /// </summary>
    public static string DatumCas(DateTime? dat)
    {
        if (dat == null) return ("");
        return DatumCas(dat.Value);
    }
    /// <summary>
    /// Datum a čas ve tvaru "1.1.2008, 23:59". Pokud je null, tak prázdný text.
    /// Pokud bázi pulnoc24 je true a čas je v pulnoci, tak "31.12.2011, 24:00".
    /// </summary>
    public static string DatumCas(DateTime? dat, bool pulnoc24)
    {
        if (dat == null) return ("");
        return DatumCas(dat.Value, pulnoc24);
    }
    /// <summary>
    /// Datum a čas ve tvaru "1.1.2008, 23:59". Pokud je null, vrací <c>nula</c>, není-li zadáno, tak prázdný text.
    /// </summary>
    public static string DatumCas(DateTime? dat, string nula)
    {
        if (dat == null) return (nula ?? "");
        return DatumCas(dat.Value);
    }
    /// <summary>
    /// Datum a čas ve tvaru "1.1.2008, 23:59". Pokud je null, vrací <c>nula</c>, není-li zadáno, tak prázdný text.
    /// Pokud bázi pulnoc24 je true a čas je v pulnoci, tak "31.12.2011, 24:00".
    /// </summary>
    public static string DatumCas(DateTime? dat, bool pulnoc24, string nula)
    {
        if (dat == null) return (nula ?? "");
        return DatumCas(dat.Value, pulnoc24);
    }
    #endregion
    #region DatumCasKratky(dat[, pulnoc24], [, nula])
    /// <summary><para>
    /// Datum a čas ve tvaru "po 1.1. 23:59".
    /// </para><para>UNITTEST <c>TDatumCasKratky</c></para>
    /// </summary>
    [HasTest("TDatumCasKratky")]
    public static string DatumCasKratky(DateTime dat)
    {
        return String.Format("{0} {1:d.M. H:mm}",
            ZkratkaDne(dat), dat);
    }
    /// <summary>
    /// Datum a čas ve tvaru "po 1.1. 23:59".
    /// Pokud bázi pulnoc24 je true a čas je v pulnoci, tak "so 31.12. 24:00".
    /// </summary>
    public static string DatumCasKratky(DateTime dat, bool pulnoc24)
    {
        if (pulnoc24 && dat.IsMidnight())
        {
            return String.Format("{0} {1:d.M.} 24:00",
                ZkratkaDne(dat.AddDays(-1.0)), dat.AddDays(-1.0));
        }
        else
        {
            return DatumCasKratky(dat);
        }
    }
    /// <summary>
    /// Datum a čas ve tvaru "po 1.1. 23:59". Pro prázdné datum vrací <c>nula</c>, je-li zadáno.
    /// </summary>
    public static string DatumCasKratky(DateTime dat, string nula)
    {
        if (dat == Glob.Current.NullDate && nula != null) return (nula);
        return DatumCasKratky(dat);
    }
    /// <summary>
    /// Datum a čas ve tvaru "po 1.1. 23:59". Pro prázdné datum vrací <c>nula</c>, je-li zadáno.
    /// Pokud bázi pulnoc24 je true a čas je v pulnoci, tak "so 31.12. 24:00".
    /// </summary>
    public static string DatumCasKratky(DateTime dat, bool pulnoc24, string nula)
    {
        if (dat == Glob.Current.NullDate && nula != null) return (nula);
        return DatumCasKratky(dat, pulnoc24);
    }
    /// <summary>
    /// Datum a čas ve tvaru "po 1.1. 23:59". Pokud je null, tak prázdný text.
    /// </summary>
    public static string DatumCasKratky(DateTime? dat)
    {
        if (dat == null) return ("");
        return DatumCasKratky(dat.Value);
    }
    /// <summary>
    /// Datum a čas ve tvaru "po 1.1. 23:59". Pokud je null, tak prázdný text.
    /// Pokud bázi pulnoc24 je true a čas je v pulnoci, tak "so 31.12. 24:00".
    /// </summary>
    public static string DatumCasKratky(DateTime? dat, bool pulnoc24)
    {
        if (dat == null) return ("");
        return DatumCasKratky(dat.Value, pulnoc24);
    }
    /// <summary>
    /// Datum a čas ve tvaru "po 1.1. 23:59". Pokud je null, vrací <c>nula</c>, není-li zadáno, tak prázdný text.
    /// </summary>
    public static string DatumCasKratky(DateTime? dat, string nula)
    {
        if (dat == null) return (nula ?? "");
        return DatumCasKratky(dat.Value);
    }
    /// <summary>
    /// Datum a čas ve tvaru "po 1.1. 23:59". Pokud je null, vrací <c>nula</c>, není-li zadáno, tak prázdný text.
    /// Pokud bázi pulnoc24 je true a čas je v pulnoci, tak "so 31.12. 24:00".
    /// </summary>
    public static string DatumCasKratky(DateTime? dat, bool pulnoc24, string nula)
    {
        if (dat == null) return (nula ?? "");
        return DatumCasKratky(dat.Value, pulnoc24);
    }
    #endregion
    #region DatumDlouhy(dat[, nula])
    /// <summary>
    /// Datum ve tvaru "po 1.1.2008". Pro prázdné datum vrací prázdný text.
    /// </summary>
    public static string DatumDlouhy(DateTime dat)
    {
        if (dat == Glob.Current.NullDate) return "";
        return String.Format("{0} {1:d.M.yyyy}",
            ZkratkaDne(dat), dat);
    }
    /// <summary>
    /// Datum ve tvaru "po 1.1.2008". Pro prázdné datum vrací <c>nula</c>, není-li zadáno, tak prázdný text.
    /// </summary>
    public static string DatumDlouhy(DateTime dat, string nula)
    {
        if (dat == Glob.Current.NullDate && nula != null) return (nula);
        return DatumDlouhy(dat);
    }
    /// <summary>
    /// Datum ve tvaru "po 1.1.2008". Pokud je null nebo prázdné, tak prázdný text.
    /// </summary>
    public static string DatumDlouhy(DateTime? dat)
    {
        if (dat == null) return ("");
        return DatumDlouhy(dat.Value);
    }
    /// <summary>
    /// Datum ve tvaru "po 1.1.2008". Pokud je null, vrací <c>nula</c>, není-li zadáno, tak prázdný text.
    /// </summary>
    public static string DatumDlouhy(DateTime? dat, string nula)
    {
        if (dat == null) return (nula ?? "");
        return DatumDlouhy(dat.Value);
    }
    #endregion
    #region Datum(dat[, nula])
    /// <summary>
    /// Datum ve tvaru "1.1.2008".
    /// </summary>
    public static string Datum(DateTime dat)
    {
        return String.Format("{0:d.M.yyyy}", dat);
    }
    /// <summary>
    /// Datum ve tvaru "1.1.2008". Pro prázdné datum vrací <c>nula</c>, je-li zadáno.
    /// </summary>
    public static string Datum(DateTime dat, string nula)
    {
        if (dat == Glob.Current.NullDate && nula != null) return (nula);
        return Datum(dat);
    }
    /// <summary>
    /// Datum ve tvaru "1.1.2008". Pokud je null, tak prázdný text.
    /// </summary>
    public static string Datum(DateTime? dat)
    {
        if (dat == null) return ("");
        return Datum(dat.Value);
    }
    /// <summary>
    /// Datum ve tvaru "1.1.2008". Pokud je null, vrací <c>nula</c>, není-li zadáno, tak prázdný text.
    /// </summary>
    public static string Datum(DateTime? dat, string nula)
    {
        if (dat == null) return (nula ?? "");
        return Datum(dat.Value);
    }
    #endregion
    #region DatumKratky(dat[, nula])
    /// <summary>
    /// Datum ve tvaru "po 1.1.". Pro prázdné datum vrací prázdný text.
    /// </summary>
    public static string DatumKratky(DateTime dat)
    {
        if (dat == Glob.Current.NullDate) return "";
        return String.Format("{0} {1:d.M.}",
            ZkratkaDne(dat), dat);
    }
    /// <summary>
    /// Datum ve tvaru "po 1.1.". Pro prázdné datum vrací <c>nula</c>, není-li zadáno, tak prázdný text.
    /// </summary>
    public static string DatumKratky(DateTime dat, string nula)
    {
        if (dat == Glob.Current.NullDate && nula != null) return (nula);
        return DatumKratky(dat);
    }
    /// <summary>
    /// Datum ve tvaru "po 1.1.". Pokud je null nebo prázdné, tak prázdný text.
    /// </summary>
    public static string DatumKratky(DateTime? dat)
    {
        if (dat == null) return ("");
        return DatumKratky(dat.Value);
    }
    /// <summary>
    /// Datum ve tvaru "po 1.1.". Pokud je null, vrací <c>nula</c>, není-li zadáno, tak prázdný text.
    /// </summary>
    public static string DatumKratky(DateTime? dat, string nula)
    {
        if (dat == null) return (nula??"");
        return DatumKratky(dat.Value);
    }
    #endregion
    #region DatumKratkyBubble(dat[, nula])
    /// <summary>
    /// Datum ve tvaru "<span title="po 1.1.2008">po 1.1.</span>".
    /// Pro prázdné datum vrací prázdný text.
    /// </summary>
    public static string DatumKratkyBubble(DateTime dat)
    {
        if (dat == Glob.Current.NullDate) return "";
        return String.Format("<span title=\"{0} {1:d.M.yyyy}\">{0} {1:d.M.}</span>",
            ZkratkaDne(dat), dat);
    }
    /// <summary>
    /// Datum ve tvaru "<span title="po 1.1.2008">po 1.1.</span>".
    /// Pro prázdné datum vrací <c>nula</c>, není-li zadáno, tak prázdný text.
    /// </summary>
    public static string DatumKratkyBubble(DateTime dat, string nula)
    {
        if (dat == Glob.Current.NullDate && nula != null) return (nula);
        return DatumKratkyBubble(dat);
    }
    #endregion

    #region DatumCasM(dat[, pulnoc24], [, nula])
    /// <summary><para>
    /// Datum a čas ve tvaru "1. 1. 2008, 23:59".
    /// </para><para>UNITTEST <c>TDatumCasM</c></para>
    /// </summary>
    [HasTest("TDatumCasM")]
    public static string DatumCasM(DateTime dat)
    {
        return String.Format("{0:d. M. yyyy, H:mm}", dat);
    }
    /// <summary>
    /// Datum a čas ve tvaru "1. 1. 2008, 23:59".
    /// Pokud bázi pulnoc24 je true a čas je v pulnoci, tak "31. 12. 2011, 24:00".
    /// </summary>
    public static string DatumCasM(DateTime dat, bool pulnoc24)
    {
        if (pulnoc24 && dat.IsMidnight())
        {
            return String.Format("{0:d. M. yyyy}, 24:00", dat.AddDays(-1.0));
        }
        else
        {
            return DatumCasM(dat);
        }
    }
    /// <summary>
    /// Datum a čas ve tvaru "1. 1. 2008, 23:59". Pro prázdné datum vrací <c>nula</c>, je-li zadáno.
    /// </summary>
    public static string DatumCasM(DateTime dat, string nula)
    {
        if (dat == Glob.Current.NullDate && nula != null) return (nula);
        return DatumCasM(dat);
    }
    /// <summary>
    /// Datum a čas ve tvaru "1. 1. 2008, 23:59". Pro prázdné datum vrací <c>nula</c>, je-li zadáno.
    /// Pokud bázi pulnoc24 je true a čas je v pulnoci, tak "31. 12. 2011, 24:00".
    /// </summary>
    public static string DatumCasM(DateTime dat, bool pulnoc24, string nula)
    {
        if (dat == Glob.Current.NullDate && nula != null) return (nula);
        return DatumCasM(dat, pulnoc24);
    }
    /// <summary>
    /// Datum a čas ve tvaru "1. 1. 2008, 23:59". Pokud je null, tak prázdný text.
    /// </summary>
    public static string DatumCasM(DateTime? dat)
    {
        if (dat == null) return ("");
        return DatumCasM(dat.Value);
    }
    /// <summary>
    /// Datum a čas ve tvaru "1. 1. 2008, 23:59". Pokud je null, tak prázdný text.
    /// Pokud bázi pulnoc24 je true a čas je v pulnoci, tak "31. 12. 2011, 24:00".
    /// </summary>
    public static string DatumCasM(DateTime? dat, bool pulnoc24)
    {
        if (dat == null) return ("");
        return DatumCasM(dat.Value, pulnoc24);
    }
    /// <summary>
    /// Datum a čas ve tvaru "1. 1. 2008, 23:59". Pokud je null, vrací <c>nula</c>, není-li zadáno, tak prázdný text.
    /// </summary>
    public static string DatumCasM(DateTime? dat, string nula)
    {
        if (dat == null) return (nula ?? "");
        return DatumCasM(dat.Value);
    }
    /// <summary>
    /// Datum a čas ve tvaru "1. 1. 2008, 23:59". Pokud je null, vrací <c>nula</c>, není-li zadáno, tak prázdný text.
    /// Pokud bázi pulnoc24 je true a čas je v pulnoci, tak "31. 12. 2011, 24:00".
    /// </summary>
    public static string DatumCasM(DateTime? dat, bool pulnoc24, string nula)
    {
        if (dat == null) return (nula ?? "");
        return DatumCasM(dat.Value, pulnoc24);
    }
    #endregion
    #region DatumM(dat[, nula])
    /// <summary>
    /// Datum ve tvaru "1. 1. 2008".
    /// </summary>
    public static string DatumM(DateTime dat)
    {
        return String.Format("{0:d. M. yyyy}", dat);
    }
    /// <summary>
    /// Datum ve tvaru "1. 1. 2008". Pro prázdné datum vrací <c>nula</c>, je-li zadáno.
    /// </summary>
    public static string DatumM(DateTime dat, string nula)
    {
        if (dat == Glob.Current.NullDate && nula != null) return (nula);
        return DatumM(dat);
    }
    /// <summary>
    /// Datum ve tvaru "1. 1. 2008". Pokud je null, tak prázdný text.
    /// </summary>
    public static string DatumM(DateTime? dat)
    {
        if (dat == null) return ("");
        return DatumM(dat.Value);
    }
    /// <summary>
    /// Datum ve tvaru "1. 1. 2008". Pokud je null, vrací <c>nula</c>, není-li zadáno, tak prázdný text.
    /// </summary>
    public static string DatumM(DateTime? dat, string nula)
    {
        if (dat == null) return (nula ?? "");
        return DatumM(dat.Value);
    }
    #endregion

    #region ZkratkaDne(dat)
    /** Vrací zkratku pro den ve týdnu, rozlišuje na Pondělí, Úterý, Středa, ... */
    public static string ZkratkaDne(DateTime? dat)
    {
        if (dat == null) return ("");
        string[] dny = FormatUtils.GetZkratkyDnu();
        return (dny[(int)(dat.Value.DayOfWeek)]);
    }
    public static string[] GetZkratkyDnu()
    {
        string dnyString = TxtUtils.AppBaseText("AppBase/WeekDaysAbbr", "ne, po, út, st, čt, pá, so");
        string[] dny;
        if (dayAbbrs.ContainsKey(dnyString))
        {
            dny = dayAbbrs[dnyString];
        }
        else
        {
            dny = dnyString.SplitAndTrim(",");
            dayAbbrs[dnyString] = dny;
        }
        return dny;
    }
    #endregion
    #region Cas(dat[, pulnoc24], [, nula])
    /// <summary>
    /// Čas ve tvaru "23:59".
    /// </summary>
    public static string Cas(DateTime dat)
    {
        return String.Format("{0:H:mm}", dat);
    }
    /// <summary>
    /// Čas ve tvaru "23:59".
    /// Pokud bázi pulnoc24 je true a čas je v pulnoci, tak "24:00".
    /// </summary>
    public static string Cas(DateTime dat, bool pulnoc24)
    {
        if (pulnoc24 && dat.IsMidnight())
        {
            return "24:00";
        }
        else
        {
            return Cas(dat);
        }
    }
    /// <summary>
    /// Čas ve tvaru "23:59". Pro prázdné datum vrací <c>nula</c>, je-li zadáno.
    /// </summary>
    public static string Cas(DateTime dat, string nula)
    {
        if (dat == Glob.Current.NullDate && nula != null) return (nula);
        return Cas(dat);
    }
    /// <summary>
    /// Čas ve tvaru "23:59". Pro prázdné datum vrací <c>nula</c>, je-li zadáno.
    /// Pokud bázi pulnoc24 je true a čas je v pulnoci, tak "24:00".
    /// </summary>
    public static string Cas(DateTime dat, bool pulnoc24, string nula)
    {
        if (dat == Glob.Current.NullDate && nula != null) return (nula);
        return Cas(dat, pulnoc24);
    }

    /// <summary>
    /// Čas ve tvaru "23:59" nebo "24:00" pokud je v půlnoci.
    /// </summary>
    public static string CasDo(DateTime dat)
    {
        return Cas(dat, true);
    }
    /// <summary>
    /// Čas ve tvaru "23:59" nebo "24:00" pokud je v půlnoci. Pro prázdné datum vrací <c>nula</c>, je-li zadáno.
    /// </summary>
    public static string CasDo(DateTime dat, string nula)
    {
        return Cas(dat, true, nula);
    }

    /// <summary>
    /// Čas ve tvaru "23:59".
    /// </summary>
    public static string Cas(TimeSpan ts)
    {
        return String.Format("{0:H:mm}", new DateTime(2000, 1, 1) + ts);
    }
    /// <summary>
    /// Čas ve tvaru "23:59".
    /// Pokud bázi pulnoc24 je true a čas je celý den, tak "24:00".
    /// </summary>
    public static string Cas(TimeSpan ts, bool pulnoc24)
    {
        if (pulnoc24 && ts == TimeSpan.FromDays(1.0))
        {
            return "24:00";
        }
        else
        {
            return Cas(ts);
        }
    }
    /// <summary>
    /// Čas ve tvaru "23:59". Pro nulový čas vrací <c>nula</c>, je-li zadáno.
    /// </summary>
    public static string Cas(TimeSpan ts, string nula)
    {
        if (ts == TimeSpan.Zero && nula != null) return (nula);
        return Cas(ts);
    }
    /// <summary>
    /// Čas ve tvaru "23:59". Pro nulový čas vrací <c>nula</c>, je-li zadáno.
    /// Pokud bázi pulnoc24 je true a čas je celý den, tak "24:00".
    /// </summary>
    public static string Cas(TimeSpan ts, bool pulnoc24, string nula)
    {
        if (ts == TimeSpan.Zero && nula != null) return (nula);
        return Cas(ts, pulnoc24);
    }

    /// <summary>
    /// Čas ve tvaru "23:59" nebo "24:00" pokud je celý den.
    /// </summary>
    public static string CasDo(TimeSpan ts)
    {
        return Cas(ts, true);
    }
    /// <summary>
    /// Čas ve tvaru "23:59" nebo "24:00" pokud je celý den. Pro nulový čas vrací <c>nula</c>, je-li zadáno.
    /// </summary>
    public static string CasDo(TimeSpan ts, string nula)
    {
        return Cas(ts, true, nula);
    }
    #endregion

    #region Doba(minuty[, nula])
    /// <summary><para>
    /// Doba ve tvaru {hod}:{min:00} např. 9:30 (9.5 hod, 570 min). Zaporna cisla formatuje se znamenkem
    /// pred hodinama: -4:15 (-255 min)
    /// </para><para>UNITTEST <c>TDobaI</c></para>
    /// </summary>
    [HasTest("TDobaI")]
    public static string Doba(int minuty)
    {
        string prefix = "";
        if (minuty < 0)
        {
            prefix = "-";
            minuty = -1 * minuty;
        }
        return String.Format("{2}{0:#,##0}:{1:00}",
            minuty / 60, minuty % 60, prefix);
    }
    /// <summary>
    /// Doba ve tvaru {hod}:{min:00} např. 9:30 (9.5 hod, 570 min). Zaporna cisla formatuje se znamenkem
    /// pred hodinama: -4:15 (-255 min). Pokud je "nula" parmetr zadan a vstupni cislo je 0,
    /// vrati se text "nula".
    /// </summary>
    public static string Doba(int minuty, string nula)
    {
        if (minuty == 0 && nula != null) return (nula);
        return Doba(minuty);
    }
    /// <summary><para>
    /// Doba ve tvaru {hod}:{min:00} např. 9:30 (9.5 hod, 570 min).
    /// Desetintne cislo se zaokrouhli na cela. Zaporna cisla formatuje se znamenkem
    /// pred hodinama: -4:15 (-255 min).
    /// </para><para>UNITTEST <c>TDobaD</c></para>
    /// </summary>
    [HasTest("TDobaD")]
    public static string Doba(decimal minuty)
    {
        return Doba((int)Math.Round(minuty));
    }
    /// <summary>
    /// Doba ve tvaru {hod}:{min:00} např. 9:30 (9.5 hod, 570 min).
    /// Desetintne cislo se zaokrouhli na cela. Zaporna cisla formatuje se znamenkem
    /// pred hodinama: -4:15 (-255 min). Pokud je "nula" parmetr zadan a zaokrouhlene cislo je 0,
    /// vrati se text "nula".
    /// </summary>
    public static string Doba(decimal minuty, string nula)
    {
        return Doba((int)Math.Round(minuty), nula);
    }
    #endregion
    #region DobaDec1(minuty[, nula])
    /// <summary>
    /// Doba v hodinach ve formatu decimal s jednim desetinnym mistem, format "#,##0.0".
    /// </summary>
    public static string DobaDec1(decimal minuty)
    {
        return DobaDec1(minuty, null);
    }
    /// <summary>
    /// Doba v hodinach ve formatu decimal s jednim desetinnym mistem, format "#,##0.0".
    /// Pokud vyjde zaokrouhlena doba 0 a "nula" neni null,
    /// tak vraci "nula".
    /// </summary>
    public static string DobaDec1(decimal minuty, string nula)
    {
        return Cena1(Math.Round(minuty / 60, 1), nula);
    }
    #endregion
    #region DobaDec2(minuty[, nula])
    /// <summary>
    /// Doba v hodinach ve formatu decimal s dvema desetinnymi mista, format "#,##0.00".
    /// </summary>
    public static string DobaDec2(decimal minuty)
    {
        return DobaDec2(minuty, null);
    }
    /// <summary>
    /// Doba v hodinach ve formatu decimal s dvema desetinnymi mista, format "#,##0.00".
    /// Pokud vyjde zaokrouhlena doba 0 a "nula" neni null, tak vraci "nula".
    /// </summary>
    public static string DobaDec2(decimal minuty, string nula)
    {
        return Cena(Math.Round(minuty / 60, 2), nula);
    }
    #endregion
    #region PocetDni([nula])
    /// <summary>
    /// Vrat počet dní ve správném tvaru na 0 = "<c>0 dní</c>", na 1 = "<c>1 den</c>", na 2,3,4 = "<c>X dny</c>", na 5 a více = "<c>X dní</c>".
    /// </summary>
    public static string PocetDni(int pocet)
    {
        string txt;
        if (pocet == 0)
        {
            txt = TxtUtils.AppBaseText("AppBase/DaysCount/Count0", "0 dní");
        }
        else if (pocet == 1)
        {
            txt = TxtUtils.AppBaseText("AppBase/DaysCount/Count1", "1 den");
        }
        else if (pocet == 2 || pocet == 3 || pocet == 4)
        {
            txt = TxtUtils.AppBaseText("AppBase/DaysCount/Count2", "{0} dny");
        }
        else
        {
            txt = TxtUtils.AppBaseText("AppBase/DaysCount/Count5", "{0} dní");
        }
        txt = txt.Replace("{0}", pocet.ToString());
        return txt;
    }
    /// <summary>
    /// Vrat počet dní ve správném tvaru na 0 = "<c>0 dní</c>", na 1 = "<c>1 den</c>", na 2,3,4 = "<c>X dny</c>", na 5 a více = "<c>X dní</c>".
    /// Pokud je zadáno "nula" a pocet je 0, tak vrací "nula".
    /// </summary>
    public static string PocetDni(int pocet, string nula)
    {
        if (pocet == 0 && nula != null) return (nula);
        return PocetDni(pocet);
    }
    #endregion
    #region Cena(d[, misto][, nula])
    /// <summary>
    /// Cena k zadanému počtu desetinných míst. Pokud je <c>d</c> 0 a je zadáno <c>nula</c>, vrací <c>nula</c>.
    /// </summary>
    public static string Cena(decimal d, int mista, string nula)
    {
        string ret = nula;
        if (d != decimal.Zero || nula == null)
        {
            ret = Cena(d, mista);
        }
        return (ret);
    }
    public static string Cena(decimal d, int mista)
    {
        if (mista == 2) return Cena(d);
        else if (mista == 0) return Cena0(d);
        else if (mista == 1) return Cena1(d);
        else if (mista == 3) return Cena3(d);
        else if (mista == 4) return Cena4(d);
        else if (mista == 5) return Cena5(d);
        return Cena(d);
    }
    public static Formats CenaFormatName(int mista)
    {
        if (mista == 2) return Formats.Cena;
        else if (mista == 0) return Formats.Cena0;
        else if (mista == 1) return Formats.Cena1;
        else if (mista == 3) return Formats.Cena3;
        else if (mista == 4) return Formats.Cena4;
        else if (mista == 5) return Formats.Cena5;
        return Formats.Cena;
    }
    /// <summary>
    /// Cena. Náhrada za <c>d.ToString("#,##0.00")</c>.
    /// </summary>
    public static string Cena(decimal d)
    {
        return String.Format("{0:#,##0.00}", d);
    }
    /// <summary>
    /// Cena. Náhrada za <c>d.ToString("#,##0.00")</c>.
    /// Nevrací však samotné číslo, ale jen je-li <c>d</c> nenulové, pokud je nula,
    /// pak je výsledkem zadaný text <c>nula</c>.
    /// </summary>
    public static string Cena(decimal d, string nula)
    {
        return Cena(d, 2, nula);
    }
    /// <summary>
    /// Cena bez desetinných míst. Náhrada za <c>d.ToString("#,##0")</c>.
    /// </summary>
    [HasTest("TCena0")]
    public static string Cena0(decimal d)
    {
        return String.Format("{0:#,##0}", d);
    }
    public static string Cena0(decimal d, string nula)
    {
        return Cena(d, 0, nula);
    }
    /// <summary>
    /// Cena s jedním desetinným místem. Náhrada za <c>d.ToString("#,##0.0")</c>.
    /// </summary>
    public static string Cena1(decimal d)
    {
        return String.Format("{0:#,##0.0}", d);
    }
    public static string Cena1(decimal d, string nula)
    {
        return Cena(d, 1, nula);
    }
    /// <summary>
    /// Cena se třemi desetinnými místy. Náhrada za <c>d.ToString("#,##0.000")</c>.
    /// </summary>
    public static string Cena3(decimal d)
    {
        return String.Format("{0:#,##0.000}", d);
    }
    public static string Cena3(decimal d, string nula)
    {
        return Cena(d, 3, nula);
    }
    /// <summary>
    /// Cena se čtyřmi desetinnými místy. Náhrada za <c>d.ToString("#,##0.0000")</c>.
    /// </summary>
    public static string Cena4(decimal d)
    {
        return String.Format("{0:#,##0.0000}", d);
    }
    public static string Cena4(decimal d, string nula)
    {
        return Cena(d, 4, nula);
    }
    public static string Cena5(decimal d)
    {
        return String.Format("{0:#,##0.00000}", d);
    }
    public static string Cena5(decimal d, string nula)
    {
        return Cena(d, 5, nula);
    }
    /// <summary>
    /// Cena s dvěmi desetinnými místy a s vloženou mezerou a symbolem "Kč".
    /// </summary>
    public static string CenaKc(decimal d)
    {
        return String.Format("{0:#,##0.00}&nbsp;Kč", d);
    }
    /// <summary>
    /// Cena s dvěmi desetinnými místy a s vloženou mezerou a symbolem "Kč".
    /// Pokud <c>d</c> je 0 tak vraci <c>nula</c>.
    /// </summary>
    public static string CenaKc(decimal d, string nula)
    {
        string ret = nula;
        if (d != decimal.Zero || nula == null)
        {
            ret = CenaKc(d);
        }
        return (ret);
    }
    #endregion

    #region Cislo(c[, nula]), CeleCislo(c[, nula])
    /// <summary>
    /// Převede číslo na text.
    /// </summary>
    public static string Cislo(int c)
    {
        return Cislo(c, null);
    }
    /// <summary>
    /// Převede číslo na text. Pokud číslo je 0 a parametr nula je různý od null, vrací parametr <c>nula</c>.
    /// </summary>
    public static string Cislo(int c, string nula)
    {
        string ret = c.ToString();
        if (c == 0 && nula != null) ret = nula;
        return (ret);
    }
    /// <summary>
    /// Převede číslo na text.
    /// </summary>
    public static string Cislo(string c)
    {
        return Cislo(c, null);
    }
    /// <summary>
    /// Převede číslo na text. Pokud číslo je "" a parametr nula je různý od null, vrací parametr <c>nula</c>.
    /// </summary>
    public static string Cislo(string c, string nula)
    {
        string ret = c.ToString();
        if (c == "" && nula != null) ret = nula;
        return (ret);
    }
    /// <summary>
    /// Převede číslo na text.
    /// </summary>
    public static string CeleCislo(int c)
    {
        return CeleCislo(c, null);
    }
    /// <summary>
    /// Převede číslo na text. Pokud je číslo int.MinValue a parametr nula je
    /// různý od null, vrací parametr <c>nula</c>.
    /// </summary>
    public static string CeleCislo(int c, string nula)
    {
        string ret = c.ToString();
        if (c == int.MinValue && nula != null) ret = nula;
        return (ret);
    }
    #endregion

    #region Procento(d[, nula])
    /// <summary>
    /// Naformatuje poměr jako procentuální číslo s jedním desetinným místem.
    /// Počítá se s desetinným číslem kde 100% je 1.0, to se převede na 100.0.
    /// </summary>
    public static string Procento(decimal d)
    {
        return Procento(d, null);
    }
    /// <summary>
    /// Naformatuje poměr jako procentuální číslo s jedním desetinným místem.
    /// Počítá se s desetinným číslem kde 100% je 1.0, to se převede na 100.0.
    /// Pokud je zadáno "nula" a vstupní desetinné číslo je 0, vratí se "nula".
    /// </summary>
    public static string Procento(decimal d, string nula)
    {
        string ret = String.Format("{0:#,##0.0}", d * 100);
        if (d == decimal.Zero && nula != null) ret = nula;
        return ret;
    }
    /// <summary>
    /// Naformatuje poměr jako procentuální číslo bez desetinného místa.
    /// Počítá se s desetinným číslem kde 100% je 1.0, to se převede na 100.
    /// </summary>
    public static string Procento0(decimal d)
    {
        return Procento0(d, null);
    }
    /// <summary>
    /// Naformatuje poměr jako procentuální číslo bez desetinného místa.
    /// Počítá se s desetinným číslem kde 100% je 1.0, to se převede na 100.
    /// Pokud je zadáno "nula" a vstupní desetinné číslo je 0, vratí se "nula".
    /// </summary>
    public static string Procento0(decimal d, string nula)
    {
        string ret = String.Format("{0:#,##0}", d * 100);
        if (d == decimal.Zero && nula != null) ret = nula;
        return ret;
    }
    /// <summary>
    /// Naformatuje poměr jako procentuální číslo se dvěmi desetinnými místy.
    /// Počítá se s desetinným číslem kde 100% je 1.0, to se převede na 100.00.
    /// </summary>
    public static string Procento2(decimal d)
    {
        return Procento2(d, null);
    }
    /// <summary>
    /// Naformatuje poměr jako procentuální číslo se dvěmi desetinnými místy.
    /// Počítá se s desetinným číslem kde 100% je 1.0, to se převede na 100.00.
    /// Pokud je zadáno "nula" a vstupní desetinné číslo je 0, vratí se "nula".
    /// </summary>
    public static string Procento2(decimal d, string nula)
    {
        string ret = String.Format("{0:#,##0.00}", d * 100);
        if (d == decimal.Zero && nula != null) ret = nula;
        return ret;
    }
    #endregion

    #region AnoNe(neco)
    public static string AnoNe(bool b)
    {
        return AnoNe(b, null);
    }
    public static string AnoNe(bool b, string nula)
    {
        string[] yesNo = TxtUtils.AppBaseText("AppBase/YesNo", "ano, ne").SplitAndTrim(",");
        string ret = yesNo[1];
        if (nula != null) ret = nula;
        if (b)
        {
            ret = yesNo[0];
        }
        return ret;
    }
    #endregion

    #region ZkratText, FormatTextHtml
    /// <summary>
    /// Pokud je text delsi nez se da do delka characters, tak se zkrati aby se to tam veslo. Automaticky
    /// se pokusi netrhat v prostrich mezi slovy, pokud ne, tak presne pres zadanou delku.
    /// Pokud se text zkrati tak se za nej prida elipsa: "...". Vraci se tedy nejdelsi mozny text co se
    /// do zadane delky vejde, aby za nim mohla byt elipsa a vse bylo pod danou delku.
    /// </summary>
    public static string ZkratText(string ret, int delka)
    {
        if (ret.Length > delka)
        {
            int index = ret.LastIndexOf(" ", delka - 4);
            if (index <= 0) index = delka - 4;
            ret = ret.Substring(0, index) + "...";
        }
        return ret;
    }
    /// <summary>
    /// Vrati text formatovany do HTML - cisla, predlozky.
    /// </summary>
    public static string FormatTextHtml(string s)
    {
        HtmlFormatProperties prop = new HtmlFormatProperties();
        prop.ToHtml = true;
        prop.Predlozky = true;
        prop.Cisla = true;
        return s.FormatText(prop);
    }
    #endregion

    #region ObdobiHtml
    /// <summary>
    /// Obdobi zformatovano jako HTML. Zapouzdrgeni vnitrku obdobi tagem<c> span</c>
    /// (<span class="bold">2.7.2008</span>).
    /// </summary>
    public static string ObdobiHtml(DateTime dateFrom, DateTime dateTo)
    {
        return ObdobiHtml(new Obdobi(dateFrom, dateTo));
    }
    /// <summary>
    /// Obdobi zformatovano jako HTML. Zapouzdrgeni vnitrku obdobi tagem<c> span</c>
    /// (<span class="bold">2.7.2008</span>).
    /// </summary>
    public static string ObdobiHtml(Obdobi d)
    {
        string ret = "";
        if (d.omezeni == Obdobi.ZpusobOmezeni.AnoNe)
        {
            ret = "<i>" + TxtUtils.AppBaseText("AppBase/Period/Any", "libovolné") + "</i>";
        }
        else if (d.delka == 1)
        {
            ret = String.Format("{0} <span class=\"bold\">{1:d.M.yyyy}</span>&nbsp;&nbsp;({2})",
                ZkratkaDne(d.dateFrom),
                d.dateFrom,
                PocetDni(d.delka));
        }
        else if (d.omezeni == Obdobi.ZpusobOmezeni.DoDne)
        {
            ret = String.Format("{0} {1} <span class=\"bold\">{2:d.M.yyyy}</span>",
                TxtUtils.AppBaseText("AppBase/Period/Till", "do"),
                ZkratkaDne(d.dateTo.AddDays(-1.0)),
                d.dateTo.AddDays(-1.0));
        }
        else if (d.omezeni == Obdobi.ZpusobOmezeni.OdDne)
        {
            ret = String.Format("{0} {1} <span class=\"bold\">{2:d.M.yyyy}</span>",
                TxtUtils.AppBaseText("AppBase/Period/From", "od"),
                ZkratkaDne(d.dateFrom),
                d.dateFrom);
        }
        else if (d.omezeni == Obdobi.ZpusobOmezeni.OdDneDoDne)
        {
            ret = String.Format(
                "{0} <span class=\"bold\">{1:d.M.yyyy}</span> &ndash; {2} <span class=\"bold\">{3:d.M.yyyy}</span>&nbsp;&nbsp;({4})",
                ZkratkaDne(d.dateFrom),
                d.dateFrom,
                ZkratkaDne(d.dateTo.AddDays(-1.0)),
                d.dateTo.AddDays(-1.0),
                PocetDni(d.delka));
        }
        return (ret);
    }
    #endregion

    // Privatni promenne sluzici pro pomocne ucely
    private static Dictionary<string, string[]> dayAbbrs = new Dictionary<string, string[]>();
}
internal static class TxtUtils
{
    public static string AppBaseText(string xPath, string defaultText)
    {
        string retVal = Texts.GetOpt(xPath);
        if (retVal.IsNullOrEmpty()) retVal = defaultText;
        return (retVal);
    }
}
}
