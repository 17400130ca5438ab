// Stand-in for Plugin.Messaging: the phone dialer records the calls made (the device prints them).
using System.Collections.Generic;

namespace Plugin.Messaging
{
    public static class CrossMessaging
    {
        public static IMessaging Current { get; } = new Messaging();
    }

    public interface IMessaging
    {
        IPhoneCallTask PhoneDialer { get; }
    }

    public interface IPhoneCallTask
    {
        bool CanMakePhoneCall { get; }
        void MakePhoneCall(string number, string name = null);
    }

    class Messaging : IMessaging
    {
        public IPhoneCallTask PhoneDialer { get; } = new PhoneCallTask();
    }

    public class PhoneCallTask : IPhoneCallTask
    {
        /// <summary>Numbers dialled, in order.</summary>
        public static List<string> Calls { get; } = new List<string>();

        /// <summary>
        /// Fixed to true here; MakePhoneCall only records the number and never dials.
        /// </summary>
        public bool CanMakePhoneCall => true;

        public void MakePhoneCall(string number, string name = null)
        {
            lock (Calls)
            {
                Calls.Add(number);
            }
        }
    }
}
