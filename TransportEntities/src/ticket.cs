/*
 * Private start leg, end leg and charge fields, none exposed.
 */
namespace TransportEntities
{
    public class ticket
    {
        jobLeg start;
        jobLeg end;
        charge cost;
    }
}
