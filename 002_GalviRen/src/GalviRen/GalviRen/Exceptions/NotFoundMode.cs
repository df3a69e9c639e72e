namespace GalviRen
{
    /// <summary>
    /// Co dělat, když hledaný objekt neexistuje: vyhodit výjimku, nebo vrátit null (prázdnou hodnotu).
    /// Jména téhož významu jsou aliasy jedné hodnoty.
    /// </summary>
    public enum NotFoundMode
    {
        ThrowException = 0,
        ThrowsExcpetion = ThrowException,
        Exception = ThrowException,
        Throw = ThrowException,
        Error = ThrowException,
        ThrowUpFromHighestContainer = ThrowException,
        ReturnNull = 1,
        ReturnsNull = ReturnNull,
        Return_Null = ReturnNull,
        Null = ReturnNull,
        EmptyEval = ReturnNull,
        ReturnEmpty = ReturnNull,
        Empty = ReturnNull,
        FakeNull = ReturnNull,
        Ignore = ReturnNull,
        Undefined = ReturnNull,
        DefaultValue = ReturnNull,
        DefaultGroupForTheGroup = ReturnNull
    }
}
