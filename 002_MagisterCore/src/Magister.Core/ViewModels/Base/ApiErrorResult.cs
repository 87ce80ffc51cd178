/*
 * Immutable pair of a message and a success flag: TryApiCall in ViewModel returns one, and
 * HandleApiErrorResult turns a failed one into an alert.
 */
namespace Magister.Core.ViewModels.Base
{
    public class ApiErrorResult
    {
        private string _message;
        private bool _succes;
        public ApiErrorResult(string message, bool succes)
        {
            _message = message;
            _succes = succes;
        }

        public string Message { get { return _message; } }
        public bool Succes { get { return _succes; } }
    }
}
