/*
 * Returns login data on top of CallResult: a secret and token, an operate code, a real name, a
 * maximum discount, and the race id and name.
 */
namespace DAL.Model
{
    public class LoginResult : CallResult
    {
        public string secret { get; set; }

        public int operate { get; set; }

        public string realName { get; set; }

        public string token { get; set; }

        public decimal maxDiscount { get; set; }

        public int raceid { get; set; }

        public string raceName { get; set; }
    }
}
