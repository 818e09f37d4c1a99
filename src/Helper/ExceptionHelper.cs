/*
 * Turns an exception chain into text, either as its innermost message or as every message joined
 * with " -> ".
 */
using System;

namespace Booking_Delivery_App.Helper
{
    public static class ExceptionHelper
    {
        public static string GetErrorMessage(Exception ex)
        {
            // Walks to the end of the chain, so only the deepest message is returned.
            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            return ex.Message;
        }

        public static string GetDetailedError(Exception ex)
        {
            string message = ex.Message;
            // An outer exception wrapping one inner exception gives "outer message -> inner
            // message".
            for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
            {
                message += " -> " + inner.Message;
            }
            return message;
        }
    }
}
