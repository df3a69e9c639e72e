/*
 * Validation rules for input values; most rules come paired with an OrEmpty variant, while None,
 * NotEmpty and RegExp stand alone.
 */
namespace Bet.JellyPot
{
    public enum ValidationType
    {
        None, NotEmpty, 
        Int, IntOrEmpty, 
        Decimal, DecimalOrEmpty, 
        Date, DateOrEmpty,
        Email, EmailOrEmpty,
        RegExp,
        Psc, PscOrEmpty,
        Telefon, TelefonOrEmpty,
        Ico, IcoOrEmpty
    }
}
