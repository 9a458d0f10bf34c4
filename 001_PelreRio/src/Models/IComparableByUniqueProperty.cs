/*
 * Equality check against another instance of the same interface, returning a boolean.
 */
namespace PelreRio.Models
{
    public interface IComparableByUniqueProperty
    {
        bool EqualsByUniqueProperty(IComparableByUniqueProperty compareTo);
    }
}
