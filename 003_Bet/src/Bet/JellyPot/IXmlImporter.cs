/*
 * Imports an XmlDocument and reports any errors it collected in an ErrCol.
 */
namespace Bet.JellyPot
{
    using System.Xml;

    using GalviRen;

    public interface IXmlImporter
    {
        bool isNoErrs { get; }

        ErrCol errs { get; }

        void Import(XmlDocument xDoc);
    }
}
