/*
 * Joins an exception and its inner chain into one line, outer first. Example: outer "A", inner "B"
 * gives "Exception message: A Inner exception message: B".
 */
using System;
using System.Text;

namespace Enterprise.ServiceCommon.Helper
{
    public class ExceptionHelper
    {
        public static string GetExceptionMessage(Exception ex)
        {
            StringBuilder message = new StringBuilder("Exception message: " + ex.Message);
            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
                message.Append(" Inner exception message: " + ex.Message);
            }
            return message.ToString();
        }
    }
}
