/*
 * Builds alert dialog settings with a fixed Dutch title and generic message by default; callers
 * can replace the message alone, or both message and title.
 */
using Acr.UserDialogs;

namespace Magister.Api.Helper
{
    public class AlertConfigBase : AlertConfig
    {
        public AlertConfigBase()
        {
            Title = "Oeps";
            Message = "Er is iets misgegaan.";
        }

        public AlertConfigBase(string message)
        {
            Title = "Oeps";
            Message = message;
        }

        public AlertConfigBase(string message, string title)
        {
            Title = title;
            Message = message;
        }
    }
}
