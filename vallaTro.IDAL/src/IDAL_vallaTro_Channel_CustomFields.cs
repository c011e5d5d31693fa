/*
 * Declares an empty data-access contract for channel custom fields.
 */
namespace vallaTro.IDAL
{
    public interface IDAL_vallaTro_Channel_CustomFields
    {
    }
}
