/*
 * Contract for turning a resource-property expression into its translated string.
 */
using System;
using System.Linq.Expressions;

namespace DravaRel.ViewModels.Services
{
    public interface ITranslationService
    {
        string Translate(Expression<Func<string>> resource);
    }
}
