namespace Bet.WebUtils
{
    class NamespaceDoc
    {
        // Dummy trida, zajistujici vygenerovani komentaru k namespace
    }
}
