/*
 * Maps the "textInterpretation" attribute of an XML node to a TextInterpretation value.
 */
using System;

using Bet.AppBase;
using Bet;
using GalviRen;

namespace Bet.JellyPot
{
  static class TextInterpretationUtils
  {
    public static TextInterpretation GetInterpretation(System.Xml.XmlNode n)
    {
        // Plain is the fallback: any value other than "html", "jeInlineRest" or "jeRest" leaves it
        // unchanged.
        TextInterpretation interpretace = TextInterpretation.Plain;
        switch (XmlUtils.Attribute(n, "textInterpretation"))
      {
        case "html": 
          interpretace = TextInterpretation.Html;
          break;
        case "jeInlineRest": 
          interpretace = TextInterpretation.InlineRest;
          break;
        case "jeRest": 
          interpretace = TextInterpretation.Rest;
          break;
      }

      return interpretace;
    }

  }
}
