/*
 * Checks an MFIotp against an in-memory list seeded in the constructor with a single phone and
 * password pair, answering "1" on a match and "0" otherwise.
 */
using SellaLor.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(SellaLor.Services.MockData.MockOTP))]
namespace SellaLor.Services.MockData
{
    public class MockOTP : IMockOTP
    {
        List<MFIotp> OTPs;

        public MockOTP()
        {
            OTPs = new List<MFIotp>();
            var mockOTP = new List<MFIotp>();
            mockOTP.Add(new MFIotp { phone = "09000000000", password = "1234" });

            foreach (var OTP in mockOTP)
            {
                OTPs.Add(OTP);
            }
        }
        public async Task<string> GetListAsync(MFIotp otp)
        {
            string result = "";
            // Both phone and password must match exactly, and Task.FromResult wraps the
            // synchronous lookup. Example: phone 09000000000 with password 1234 gives "1"; the
            // same phone with 0000 gives "0".
            var OTPList = await Task.FromResult(OTPs.FirstOrDefault(s => s.phone == otp.phone && s.password == otp.password));
            if(OTPList == null)
            {
                result = "0";
            }
            else if (OTPList != null)
            {
                result = "1"; //number found
            }
            return result;
        }


    }
}
