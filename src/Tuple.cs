/// <summary>
/// An unchanging pair of values, read through First and Second.
/// </summary>
public class Tuple<T1, T2>
{
    public T1 First { get; private set; }
    public T2 Second { get; private set; }

    internal Tuple(T1 first, T2 second)
    {
        First = first;
        Second = second;
    }
}
