/*
 * Extension methods that turn an exception into one debug string: the full name of the calling
 * type, then the message and the stack trace.
 */
using System;

namespace SellaLor.Extensions
{
    public static class ExceptionExtensions
    {
        public static string ToFormattedDebugMessage(this Exception ex, object callingClass)
        {
            // The object overload takes the runtime type of callingClass, so a derived instance
            // reports its most-derived name; a null callingClass throws before formatting.
            string formattedMessage = string.Format("EXCEPTION: {0}: {1}  |  {2}", callingClass.GetType().FullName, ex.Message, ex.StackTrace);

            return formattedMessage;
        }

        public static string ToFormattedDebugMessage(this Exception ex, Type callingClassType)
        {
            string formattedMessage = string.Format("EXCEPTION: {0}: {1}  |  {2}", callingClassType.FullName, ex.Message, ex.StackTrace);

            return formattedMessage;
        }

        public static void WriteFormattedMessageToDebugConsole(this Exception ex, object callingClass)
        {
        }

        public static void WriteFormattedMessageToDebugConsole(this Exception ex, Type callingClassType)
        {
        }
    }
}
