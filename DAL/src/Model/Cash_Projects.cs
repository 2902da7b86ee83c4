/*
 * A plain data record whose properties are all freely settable and unchecked, with no behavior
 * beyond giving its name as its text form.
 */
namespace DAL.Model
{
    public class Cash_Projects
    {
        public int id { get; set; }
        public int raceid { get; set; }
        public string name { get; set; }
        public int type { get; set; }
        public decimal price { get; set; }
        public int parentid { get; set; }
        public int minutes { get; set; }
        public bool discountable { get; set; }
        public string subItems { get; set; }
        public bool invalid { get; set; }
        public decimal maxBalanceRate { get; set; }
        public bool limitOneself { get; set; }

        /// <summary>
        /// Returns name as is, so a record whose name was never set gives null rather than an empty
        /// string.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }
}
