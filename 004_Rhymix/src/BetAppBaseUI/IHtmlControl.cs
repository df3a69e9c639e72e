using System.Web;
using System.Web.UI;

namespace Bet.AppBase.UI
{
    /// <summary>Rozhraní pro HTML ovládací prvky.</summary>
    public interface IHtmlControl
    {
        /// <summary>Nastavení a získání CSS třídy tohoto prvku</summary>
        /// <value>třídy oddělene mezerami</value>
        string Class
        {
            get;
            set;
        }

        /// <summary>Nastavení a získání Stylu CSS v tomto prvku</summary>
        string style
        {
            get;
            set;
        }

        /// <summary>Nastavení a získání nápovědy.</summary>
        string title
        {
            get;
            set;
        }

    } //IHtmlControl

} //namespace
