/*
 * Carries two counts, people and sleeping places; the parameterless constructor leaves both at
 * zero, while the other sets both at once.
 */
namespace ZenreMex.Entities.Base
{
    public class Capacity
    {
        public Capacity()
        {
        }

        public Capacity(int people, int sleeping)
        {
            People = people;
            SleepingPlaces = sleeping;
        }

        public int People { get; set; }

        public int SleepingPlaces { get; set; }
    }
}
