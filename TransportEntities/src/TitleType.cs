namespace TransportEntities
{
    /// <summary>
    /// Titles associated to a contact
    /// </summary>
    public enum TitleType
    {
        Mr,
        Mrs,
        Miss,
        Ms,
        Dr
    }
}
