/*
 * Declares an empty data-access contract for the guestbook.
 */
namespace vallaTro.IDAL
{
    public interface IDAL_vallaTro_Plugs_Guestbook
    {
    }
}
