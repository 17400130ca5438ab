/*
 * Contract for one-time passwords: checking an MFIotp asynchronously, and reading or saving a
 * password from one.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SellaLor.Models;

namespace SellaLor.Services
{
    public interface IMFIOne_Time_PasswordService : IDataService<IEnumerable<MFIotp>>
    {
        Task<string> CheckOTP(MFIotp OTP);
        string GetPassword(MFIotp OTP);
        string SavePassword(MFIotp OTP);
    }
}
