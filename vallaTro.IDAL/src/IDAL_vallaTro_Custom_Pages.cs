/*
 * Declares an empty data-access contract for custom pages.
 */
namespace vallaTro.IDAL
{
    public interface IDAL_vallaTro_Custom_Pages
    {
    }
}
