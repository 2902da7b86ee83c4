/*
 * Adds a single boolean result to a CallResult.
 */
namespace DAL.Model
{
    public class SimpleResult : CallResult
    {
        public bool result { get; set; }
    }
}
