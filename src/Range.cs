/// <summary>
/// A pair of bounds; callers decide whether max is inclusive.
/// </summary>
public class Range<T>
{
    public T min;
    public T max;

    public Range(T min, T max)
    {
        this.min = min;
        this.max = max;
    }
}
