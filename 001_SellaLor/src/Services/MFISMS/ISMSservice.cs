/*
 * Contract for SMS-based account flows: sending messages with or without an OTP, registering,
 * logging in, a forgotten password, checking a passcode for a phone change, a registration or a
 * reset, and checking a password.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SellaLor.Models;

namespace SellaLor.Services.MFISMS
{
    public interface ISMSservice
    {
        string StatusCheck(MFIotp OTP);
        Task<string> SMSProvider(MFIotp OTP);
        Task<string> SMSProviderWithoutOTP(MFIotp OTP);
        Task<object> Register(JObject UserData);
        Task<string> Login(MFIotp OTP);
        Task<string> ForgetPassword(MFIotp OTP);
        Task<object> CheckOTPCodeChangePhone(int customerID, string passcode);
        Task<object> CheckOTPCodeCheckPhoneRegister(int customerID, string passcode);
        Task<object> CheckOTPCodeForgetPassword(int customerID, string passcode);
        Task<object> CheckPassword(int customerID, string password);
    }
}
