namespace ProntoCF
{
    /// <summary>
    /// What a CFItem is: an object with a class, raw data, bytes nobody points at (Gap) or
    /// unreadable bytes (Junk).
    /// </summary>
    enum CFItemType
    {
        Object,
        Data,
        Gap,
        Junk
    }
}
