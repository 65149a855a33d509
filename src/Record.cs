/// <summary>
/// Pairs a value with the time it was recorded; ToString shows the time in seconds and the value.
/// </summary>
public struct Record<T>
{
    /// <summary>
    /// Recorded value.
    /// </summary>
    public T Value;

    /// <summary>
    /// Registration time of the <see cref="Value"/>. Beginning of the record.
    /// </summary>
    public float Time;

    public override string ToString() { return string.Format("Record - Time={0}s Value={1}", Time, Value); }
}
