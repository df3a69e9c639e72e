using System;
using System.Web;
using System.Web.UI;
using System.Runtime.Serialization.Json;
using System.Web.Services;
using System.Web.UI.WebControls;
using GalviRen;


namespace Bet.AppBase.UI
{
    /// <summary>Rozhraní pro datový kontejner.</summary>
    public interface IDataContainer
    {
        /// <summary>Datová položka kontejneru.</summary>
        object DataItem { get; }

        /// <summary>Index položky v datovém zdroji.</summary>
        int ItemIndex { get; }
    } //IDataContainer

    /// <summary>Rozhraní obsahující metody pro data, které nejsou urěny jen pro primární hodnotu formuláře.</summary>
    public interface IDataBinder
    {
        /// <summary>Převede textové pole na text s definovanou podobou.</summary>
        /// <param name="item">Objekt obsaho pole.</param>
        string GetText(object item);

        /// <summary>Převede textové pole na hodnotu.</summary>
        /// <param name="item">Objekt obsaho pole.</param>        
        object GetValue(object item);
    } //IDataBinder
}
