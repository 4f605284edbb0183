/*
 * Names the five states a client can be in.
 */
namespace TransportEntities
{
  public enum ClientState
  {
    Basic,
    Web_Client,
    Closed,
    Suspended,
    New

  }
}
