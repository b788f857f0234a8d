/// <summary>
/// Immutable bundle of an increment amount, an integer currency type and an entry identifier, set
/// once in the constructor and only read afterwards.
/// </summary>
public class IncrementCurrencyInput
{
    public IncrementCurrencyInput(float IncrementValueInput, int CurrencyTypeInput, string EntryIdentifierInput)
    {
        IncrementValue = IncrementValueInput;
        CurrencyType = CurrencyTypeInput;
        EntryIdentifier = EntryIdentifierInput;
    }

    public float IncrementValue
    {
        get;
    }

    public int CurrencyType
    {
        get;
    }

    public string EntryIdentifier
    {
        get;
    }
}
