namespace TransportEntities
{
    /// <summary>
    /// Intergrated keeps its spelling; renaming it changes any string parsed or stored by name.
    /// </summary>
    public enum dbConnectionTypes
    {
        Intergrated,
        SQL       
    }
} // end of namespace
