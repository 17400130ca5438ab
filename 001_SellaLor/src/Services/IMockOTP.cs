/*
 * Contract that returns a string answer for an MFIotp, asynchronously.
 */
using System.Threading.Tasks;
using SellaLor.Models;

namespace SellaLor.Services
{
    public interface IMockOTP
    {
        Task<string> GetListAsync(MFIotp otp);
    }
}
