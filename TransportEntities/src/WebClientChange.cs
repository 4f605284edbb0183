namespace TransportEntities
{
    /// <summary>
    /// Signature passed to callbacks to be informed when the base url used to talk to the web services has changed.
    /// </summary>
    public delegate void WebClientChangeDelegate();
}
