/*
 * Immutable pair of street type and name; ToString joins them with one space, so type "avenue" and
 * name "Oak" give "avenue Oak".
 */
namespace ZenreMex.Entities
{
    public class Street
    {
        public string Name { get; }

        public string Type { get; }

        public Street(string type, string name)
        {
            Type = type;
            Name = name;
        }

        public override string ToString()
        {
            return $"{Type} {Name}";
        }
    }
}
