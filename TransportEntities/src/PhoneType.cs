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
        Other = 6,
        Mobile,
        Pager,
        Home_Fax,
        Application
    }
}
