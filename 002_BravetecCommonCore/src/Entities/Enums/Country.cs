/*
 * Three countries, numbered implicitly 0 to 2 in declaration order.
 */
namespace Bravetec.Common.Core.Entities.Enums
{
    public enum Country
    {
        Belarus,
        Georgia,
        Poland
    }
}
