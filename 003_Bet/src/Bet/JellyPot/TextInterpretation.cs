/*
 * Serializable choice of how text is interpreted: Plain, InlineRest, Rest or Html.
 */
namespace  Bet.JellyPot
{ 
    using System;

    [Serializable]
    public enum TextInterpretation { Plain, InlineRest, Rest, Html }
}
