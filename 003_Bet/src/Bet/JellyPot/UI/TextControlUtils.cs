/*
 * Helpers for controls that take their text either literally or from a node in the per-language
 * text file. A missing node throws in Debug mode and is logged otherwise.
 */
using System.Web.UI;
using GalviRen;
using Bet.AppBase;
using System.Xml;

namespace Bet.JellyPot.UI
{
    public static class TextControlUtils
    {
        public static void CheckTextNodeVsLanguages(Control c, string textNode)
        {
            CheckTextNodeVsLanguages(c, textNode, "TextNode");
        }

        public static void CheckTextNodeVsLanguages(Control c, string textNode, string textNodeName)
        {
            // A textNode needs languages: with none defined, any non-null textNode throws, even an
            // empty one.
            if (Glob.Lang == Language.Empty && textNode != null) throw new CmsArgumentException("{0} attribute can not be used if there are no defined languages ({1} control in {2})", textNodeName, c.GetType().Name, ControlUtils.AspContainer(c));
        }


        public static string GetText(Control c, string textValue, string textNode)
        {
            string result = textValue;
            // When textNode is set, the literal textValue is ignored even if the lookup fails;
            // outside Debug a missing node is logged and null is returned.
            if (textNode != null)
            {
                Language lang = LangControlUtils.GetLangForControl(c);
                result = TextUtils.GetText(lang, textNode);
                if (result == null)
                {
                    string msg = string.Format("Tag {0} not exist in TextFile {1}.config ({2} control in {3})", textNode, lang.name, c.GetType().Name, ControlUtils.AspContainer(c));
                    if (Glob.runMode == RunMode.Debug) throw new CmsArgumentException(msg);
                    else
                    {
                        ErrorStruct err = new ErrorStruct(ErrType.ApplicationError, "Missing text", msg);
                        ErrorHandler.Current.EvidujChybu(err);
                    }
                }
            }
            return result;
        }

        public static void EnsureTextNode(Control c, string textNode)
        {
            // Runs the same check as GetText for a whole element without returning it; a null
            // textNode skips the check.
            if (textNode != null)
            {
                Language lang = LangControlUtils.GetLangForControl(c);
                XmlNode result = TextUtils.GetNode(lang, textNode);
                if (result == null)
                {
                    string msg = string.Format("Element {0} not exist in TextFile {1}.config ({2} control in {3})", textNode, lang.name, c.GetType().Name, ControlUtils.AspContainer(c));
                    if (Glob.runMode == RunMode.Debug) throw new CmsArgumentException(msg);
                    else
                    {
                        ErrorStruct err = new ErrorStruct(ErrType.ApplicationError, "Missing text", msg);
                        ErrorHandler.Current.EvidujChybu(err);
                    }
                }
            }
        }

    }
}
