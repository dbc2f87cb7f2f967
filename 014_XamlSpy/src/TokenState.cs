/// <summary>
/// Pairs a character with an ak value through get and set methods; as a struct, copies are
/// independent.
/// </summary>
struct TokenState
{
    private char character;
    private ak key;

    public char GetCharacter()
    {
        return character;
    }

    public void SetCharacter(char value)
    {
        character = value;
    }

    public ak GetKey()
    {
        return key;
    }

    public void SetKey(ak value)
    {
        key = value;
    }
}
