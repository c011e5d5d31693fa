/*
 * Declares an empty data-access contract for blogroll extensions.
 */
namespace vallaTro.IDAL
{
    public interface IDAL_vallaTro_Extend_Blogroll
    {
    }
}
