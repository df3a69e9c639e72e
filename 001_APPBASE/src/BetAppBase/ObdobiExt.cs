/*
 * Adds a period to a Where as an AND group on one field, with ">= start" only when it is bounded
 * below and "< end" only when it is bounded above, the same half-open range as Obsahuje.
 */
using Bet.Database;

namespace Bet.AppBase
{
    public static class ObdobiExt
    {
        public static void AddObdobi(this Where w, string fieldName, Obdobi obd)
        {
            w.StartGroup(GroupType.And);

            if (obd.isOmezeneZdola)
            {
                w.Add("{0} >= {1}", fieldName, Db.QDate(obd.dateFrom));
            }

            if (obd.isOmezeneShora)
            {
                w.Add("{0} < {1}", fieldName, Db.QDate(obd.dateTo));
            }

            w.EndGroup();
        }

    }
}
