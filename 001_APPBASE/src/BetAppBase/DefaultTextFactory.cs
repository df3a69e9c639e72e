/*
 * Implements ITextsFactory so that every lookup, required or optional, with or without a count,
 * returns an empty string whatever its arguments.
 */
namespace Bet.AppBase
{
    public class DefaultTextFactory : ITextsFactory
    {
        public string Get(string xPath)
        {
            return "";
        }

        public string Get(string xPath, int count)
        {
            return "";
        }

        public string GetOpt(string xPath)
        {
            return "";
        }

        public string GetOpt(string xPath, int count)
        {
            return "";
        }
    }
}
