/*
 * Static entry point for texts that forwards every call to the single ITextsFactory assigned at
 * startup.
 */
using System;

namespace Bet.AppBase
{	
	public static class Texts
	{
        private static ITextsFactory  _tf;

        internal static void SetFactory(ITextsFactory tf)
        {
            // SetFactory may run only once, and it must run before any Get, which would otherwise
            // dereference a null _tf. A null argument selects DefaultTextFactory.
            if (_tf != null) throw new Exception("Třídu pro zpracování textů lze přiřadit pouze jednou - nejlepe v metode App_Start_RegisterAppParts hlavního modulu.");
            if (tf == null) tf = new DefaultTextFactory();
            _tf = tf;
        }
        #region Workhorse
        public static string Get(string xPath)
        {
            return _tf.Get(xPath);
        }

        public static string Get(string xPath, int count)
        {
            return _tf.Get(xPath, count);
        }

        public static string GetOpt(string xPath)
        {
            return _tf.GetOpt(xPath);
        }

        public static string GetOpt(string xPath, int count)
        {
            return _tf.GetOpt(xPath, count);
        }
        #endregion
    }
}
