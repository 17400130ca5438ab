/*
 * Checks that CalculateAge counts only whole years: a birth date exactly twenty years ago gives
 * 20, and one a day later still gives 19.
 */
using System;
using SellaLor.Util;
using Xunit;

namespace SellaLor.Tests
{
    public class DateOfBirthValidatingTests
    {
        [Fact]
        public void AgeCountsOnlyBirthdaysAlreadyPassed()
        {
            var today = DateTime.Now.Date;
            Assert.Equal(20, DateOfBirthValidating.CalculateAge(today.AddYears(-20)));
            Assert.Equal(19, DateOfBirthValidating.CalculateAge(today.AddYears(-20).AddDays(1)));
        }
    }
}
