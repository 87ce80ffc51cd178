// Stand-in for Prism (not served): Prism.Events and Prism.Logging are imported by app files without any member
// use; each namespace only needs to exist, so it holds one small public type.
namespace Prism.Events
{
    /// <summary>
    /// Prism's IEventAggregator declares GetEvent; this one declares no members.
    /// </summary>
    public interface IEventAggregator
    {
    }
}

namespace Prism.Logging
{
    public interface ILoggerFacade
    {
        void Log(string message);
    }
}
