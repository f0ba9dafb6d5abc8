/// <summary>
/// Three difficulty values, declared in order from Low to High.
/// </summary>
public enum Difficulty
{
    Low,
    Medium,
    High
}
