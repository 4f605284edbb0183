/*
 * Names three payment provider kinds, with PayPal IPN's sandbox counted separately.
 */
namespace TransportEntities
{
    public enum paymentProviderTypes
    {
        Paypal_IPN,
        Paypal_IPN_Sandbox,
        World_Pay,
    }
}
