/*
 * Holds per-user settings; sound starts on.
 */
namespace TransportEntities
{
    public class userOption
    {
        public bool SoundOn = true;
    }
}
