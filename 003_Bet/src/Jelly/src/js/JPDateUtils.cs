/*
 * Parses default date values. Accepted forms, tried in order, are a Czech-format date, the
 * keywords now, today, tomorrow and yesterday, and a keyword followed by a signed offset and unit.
 * ValidateDefaultValue turns a parse failure into an error message and returns null for empty or
 * valid input.
 */
namespace Bet.JellyPot
{
 using System.Text.RegularExpressions;
 using GalviRen;
 using System;

 public static class JPDateUtils
 {
   /// <summary>
   /// Anchored to the whole string and case-sensitive. Unit m means months and n means minutes, so
   /// "today+1D" does not match.
   /// </summary>
   static Regex reDefaultDateMask = new Regex(@"^(?<base>\w*)(?<sign>(\+|-))(?<count>\d+)(?<unit>(d|m|y|h|n))$", RegexOptions.Compiled);

   [GalviRen.HasTestAttribute("T1+T2")]
   internal static DateTime? ParseDefaultValue(string s)
   {

     if (s.IsNullEmptyOrWhite())
     {
       return null;
     }
     
     DateTime? date = Conv.CzDateToNullableDate(s);

     if (date.HasValue)
     {
       return date;
     }

     if (s.Compare("now", Case.Insenzitive))
     {
       date = System.DateTime.Now;
     }
     else if (s.Compare("today", Case.Insenzitive))
     {
       date = System.DateTime.Today;
     }
     else if (s.Compare("tomorrow", Case.Insenzitive))
     {
       date = System.DateTime.Today.AddDays(1);
     }
     else if (s.Compare("yesterday", Case.Insenzitive))
     {
       date = System.DateTime.Today.AddDays(-1);
     }

     if (date.HasValue)
     {
       return date;
     }

     // "today+2d" gives Today.AddDays(2), and "now-90n" gives Now minus 90 minutes. A base other
     // than the four keywords, as in "+1d", matches the pattern but leaves the result null.
     Match m = reDefaultDateMask.Match(s);
     if (m.Success)
     {
       DateTime? baseDate = null;
       string enumB = m.Groups["base"].Value;
       if (enumB.Compare("now", Case.Insenzitive))
       {
         baseDate = System.DateTime.Now;
       }
       else if (enumB.Compare("today", Case.Insenzitive))
       {
         baseDate = System.DateTime.Today;
       }
       else if (enumB.Compare("tomorrow", Case.Insenzitive))
       {
         baseDate = System.DateTime.Today.AddDays(1);
       }
       else if (enumB.Compare("yesterday", Case.Insenzitive))
       {
         baseDate = System.DateTime.Today.AddDays(-1);
       }

       if (baseDate.HasValue)
       {
         DateTime d = baseDate.Value;
         int sign = m.Groups["sign"].Value.Compare("-") ? -1 : 1;
         int count = Conv.ToInt(m.Groups["count"].Value) * sign;
         string enumU = m.Groups["unit"].Value;
         if (enumU.Compare("y"))
         {
           d = d.AddYears(count);
         }
         else if (enumU.Compare("m"))
         {
           d = d.AddMonths(count);
         }
         else if (enumU.Compare("d"))
         {
           d = d.AddDays(count);
         }
         else if (enumU.Compare("h"))
         {
           d = d.AddHours(count);
         }
         else if (enumU.Compare("n"))
         {
           d = d.AddMinutes(count);
         }

         date = d;
       }
     }

     return date;
   }

   internal static string ValidateDefaultValue(string s)
   {
     // Empty input is valid, but whitespace-only input reaches ParseDefaultValue, gets null and so
     // returns the message.
     if (s == null || s == "")
     {
       return null;
     }

     if (!ParseDefaultValue(s).HasValue)
     {
       return "Nesrozumitelná výchozí hodnota";
     }

     return null;
   }

 }
}
