/*
 * A shared small font size of 14 for the pages.
 */
namespace SellaLor.Statics
{
    public static class FontSizes
    {
        public const double Small = 14;
    }
}
