/*
 * Loan type codes; Cash carries the explicit value 7.
 */
namespace SellaLor.Util
{
    public static class EnumFile
    {
        public enum Loan_Type
        {
            Cash = 7
        }
    }
}
