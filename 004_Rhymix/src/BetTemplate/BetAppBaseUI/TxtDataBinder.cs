using System;
using GalviRen;

namespace Bet.AppBase.UI
{
    /// <summary>Metoda získání datového pole jako Text.</summary>
    /// <typeparam name="T">Datová tabulka.</typeparam>
    /// <param name="item">Datová položka v tabulce.</param>
    /// <returns>Datové pole pole jako text.</returns>
    public delegate string DataTextMethod<T>(T item);

    /// <summary>Metoda získání datového pole jako <see cref="System.ValueType">ValueType</see>.</summary>
    /// <typeparam name="T">Datová tabulka.</typeparam>
    /// <typeparam name="ValueType">Datové pole.</typeparam>
    /// <param name="item">Datová položka v tabulce.</param>
    /// <returns>Datové pole jako <see cref="System.ValueType">ValueType</see>.</returns>
    public delegate ValueType DataValueMethod<T, ValueType>(T item);
}
