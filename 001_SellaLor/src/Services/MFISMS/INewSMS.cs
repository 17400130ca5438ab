/*
 * Contract with one check of an MFIotp that returns a string.
 */
using SellaLor.Models;

namespace SellaLor.Services.MFISMS
{
    public interface INewSMS
    {
        string SMSChecker(MFIotp OTP);
    }
}
