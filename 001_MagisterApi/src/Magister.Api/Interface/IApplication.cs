/*
 * Abstracts the host application: whether it is in the foreground, the OS theme, the Xamarin.Forms
 * resource dictionary, switching to another user account and deleting a user's object cache.
 */
namespace Magister.Api.Interface
{
    using global::Magister.Api.Enum;
    using global::Magister.Api.Model;
    using global::System;
    using global::System.Threading.Tasks;
    using Xamarin.Forms;

    public interface IApplication
    {
        Boolean IsAppInForeground { get; }

        OSTheme RequestedAppTheme { get; }

        ResourceDictionary AppResources { get; }

        /// <summary>
        /// The continuation takes a TContext, so the context object can be handed to it without a
        /// cast; TContext must be a reference type.
        /// </summary>
        Task SwitchUser<TContext>(TContext context, UserAccount acc,
            Func<TContext, Task> newUserContinuation)
            where TContext : class;

        void DeleteObjectCache(UserAccount userAccount);

        /// <summary>
        /// Registers a callback that receives an OSTheme value.
        /// </summary>
        void SetRequestedAppThemeChangedAction(Action<OSTheme> action);
    }
}
