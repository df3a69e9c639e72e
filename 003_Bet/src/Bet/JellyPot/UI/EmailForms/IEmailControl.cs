/*
 * Input control of an e-mail form. It exposes its name, text and encoded value, target field and
 * error texts, and supports verification, reset, validity marking and data processing.
 */
namespace Bet.JellyPot.UI.EmailForms
{
    using GalviRen;

    public interface IEmailControl
    {
        string name { get; }
        string TextValue { get; }
        string EncodedValue { get; }
        string targetField { get; }
        string errText { get; }
        string errTextValue { get; }
        bool allowHtml { get; }
        void Verify(ref ErrCol errCol);
        bool Valide();
        void Reset();
        void MarkAsValid(bool ok);
        void ProcessData();
    }
}
