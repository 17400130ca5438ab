using System;

namespace SellaLor.Util
{
    /// <summary>
    /// DateOfBirthValidating Page to validating Age with Date of Birth
    /// </summary>
    public class DateOfBirthValidating
    {
        /// <summary>
        /// This static method is used to calculate age by comparing difference with their date of birth.
        /// </summary>
        /// <param name="dateOfBirth">Argument to Date of Birth</param>
        /// <returns>Age</returns>
        public static int CalculateAge(DateTime dateOfBirth)
        {
            int age = 0;
            age = DateTime.Now.Year - dateOfBirth.Year;
            // Birthday still ahead this year lowers the count by one, so born December and checked
            // June 24 years later gives 23.
            if (DateTime.Now.Date < dateOfBirth.Date.AddYears(age))
            {
                age = age - 1;
            }

            return age;
        }
    }
}
