/*
 * Contract for running SQL text passed as a string; both calls return an int.
 */
namespace vallaTro.IDAL
{
    public interface _IDAL_vallaTro_DBExecute
    {
        int GetSingle(string SQLString);
        int ExecuteSql(string SQLString);
    }
}
