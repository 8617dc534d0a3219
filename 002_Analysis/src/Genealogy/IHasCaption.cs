/*
 * Exposes a read-only Caption string through a single getter.
 */
namespace Genealogy
{
    public interface IHasCaption
    {
        string Caption { get; }
    }
}
