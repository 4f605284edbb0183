namespace TransportEntities
{
    /// <summary>
    /// The different kinds of phone number types an entity can have.
    /// These have been previously defined in the API and we must leve the current order in tact
    /// as the enum is parsed into the integer used to referece the corect phone_number columns.
    /// </summary>
    public enum PhoneType
    {
        Assistant,
        Business,
        Business_Fax,
        Fax,
        Car,
        Home,
        /// <summary>
        /// Other is set to 6, the same number Home already takes implicitly, so both names share
        /// one value and Mobile becomes 7.
        /// </summary>
        Other = 6,
        Mobile,
        Pager,
        Home_Fax,
        Application
    }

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
