/*
 * Tests a string against a simple email pattern whose last domain label needs two or more
 * characters.
 */
namespace lansara.Utils
{
    public static class ValidatorExtensions
    {
        public static bool IsValidEmailAddress(this string s)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^[\w-\.]+@([\w-]+\.)+[\w-]{2,}$");
            return regex.IsMatch(s);
        }
    }
}
