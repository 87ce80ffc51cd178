/*
 * Contract for an application object that hands out its ILogger.
 */
namespace DravaRel.Utils.Logging
{
    public interface ILoggingApplication
    {
        ILogger GetLogger();
    }
}
