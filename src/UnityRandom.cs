/// <summary>
/// A seeded random source, so a sequence can be repeated from its seed.
/// </summary>
public class UnityRandom
{
    public System.Random _rand;

    public UnityRandom(int seed)
    {
        _rand = new System.Random(seed);
    }

    /// <summary>
    /// A number from 0 (inclusive) to 1 (exclusive).
    /// </summary>
    public float Value()
    {
        return (float)_rand.NextDouble();
    }

    /// <summary>
    /// An int from min (inclusive) to max (exclusive), like UnityEngine.Random.Range.
    /// </summary>
    public int Range(int min, int max)
    {
        return _rand.Next(min, max);
    }
}
