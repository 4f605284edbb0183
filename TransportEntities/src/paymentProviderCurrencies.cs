/*
 * Lists ISO 4217 currency codes; GBP is value zero and thus the enum's default.
 */
namespace TransportEntities
{
    public enum paymentProviderCurrencies
    {
        GBP,
        USD,
        EUR,
        AUD,
        CAD,
        CZK,
        DKK,
        HKD,
        HUF,
        ILS,
        JPY,
        MXN,
        NOK,
        NZD,
        PLN,
        SGD,
        SEK,
        CHF
    }
} // end of namespace
