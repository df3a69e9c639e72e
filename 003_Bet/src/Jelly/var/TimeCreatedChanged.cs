/*
 * Holds a variable's created and changed timestamps, with Glob.NullDate meaning absent. Instances
 * come from the two parse methods, which differ in how the changed time is read.
 */
namespace Bet.JellyPot
{
    using System;
    using GalviRen;
    using System.Xml;

    /// <summary>
    /// Created timestamp and modified timestamp of variable.
    /// </summary>
    public class TimeCreatedChanged
    {
        public DateTime timeCreated { get; protected set; }
        public DateTime timeChanged { get; protected set; }

        protected TimeCreatedChanged()
        {
            timeCreated = Glob.NullDate;
            timeChanged = Glob.NullDate;
        }

        internal static TimeCreatedChanged Parse(XmlElement x)
        {
            TimeCreatedChanged v = new TimeCreatedChanged();
            v.timeCreated = XmlUtils.ParseDate(XmlUtils.Attribute(x, "created"), Glob.NullDate);
            DateTime data1 = XmlUtils.ParseDate(XmlUtils.Attribute(x, "changed"), Glob.NullDate);
            DateTime data2 = XmlUtils.ParseDate(XmlUtils.Attribute(x, "timeChanged"), Glob.NullDate);

            // Both "changed" and "timeChanged" may be present, so the two are combined into one
            // value through DateUtils.GetGreater.
            v.timeChanged = DateUtils.GetGreater(data1, data2);

            return v;
        }

        internal static TimeCreatedChanged ParseForImport(XmlElement x)
        {
            TimeCreatedChanged v = new TimeCreatedChanged();
            
            v.timeCreated = XmlUtils.ParseDate(XmlUtils.Attribute(x, "created"), Glob.NullDate);
            // The import path reads only "changed" and ignores "timeChanged".
            v.timeChanged = XmlUtils.ParseDate(XmlUtils.Attribute(x, "changed"), Glob.NullDate);

            return v;
        }
    }
}
