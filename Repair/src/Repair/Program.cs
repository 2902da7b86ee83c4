/*
 * Entry point that runs the database column upgrade, then exits.
 */
namespace Repair
{
    class Program
    {
        static void Main(string[] args)
        {
            SoltaTix.SQLiteUpdate.CheckUpdate();

        }
    }
}
