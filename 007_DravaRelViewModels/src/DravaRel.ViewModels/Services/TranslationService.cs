/*
 * Resolves a resource string from an expression such as () => AppResources.Name.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Resources;

namespace DravaRel.ViewModels.Services
{
    public class TranslationService : ITranslationService
    {
        public string Translate(Expression<Func<string>> resource)
        {
            if (resource == null) return null;

            // For () => AppResources.CancelLabel the key is "CancelLabel". The declaring type's
            // static ResourceManager is read, and its static Culture property, or the current UI
            // culture when that is null, picks the language. A missing entry returns the key
            // itself. Any other expression shape, or a type without a ResourceManager, is compiled
            // and invoked instead.
            if (resource.Body is MemberExpression member && member.Member.DeclaringType is Type resources)
            {
                var flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
                if (resources.GetProperty("ResourceManager", flags)?.GetValue(null) is ResourceManager manager)
                {
                    var culture = resources.GetProperty("Culture", flags)?.GetValue(null) as CultureInfo
                                  ?? CultureInfo.CurrentUICulture;

                    return manager.GetString(member.Member.Name, culture) ?? member.Member.Name;
                }
            }

            return resource.Compile().Invoke();
        }
    }
}
