/*
 * Describes a dialog by expressions that select its title and message text, plus whether the user
 * must respond.
 */
using System;
using System.Linq.Expressions;

namespace DravaRel.ViewModels.Services
{
    public class Dialog
    {
        public Dialog(Expression<Func<string>> title, Expression<Func<string>> message, bool showCancelButton = false)
        {
            Title = title;
            Message = message;
            // The showCancelButton argument is stored as RequiresUserInput.
            RequiresUserInput = showCancelButton;
        }

        public Expression<Func<string>> Title { get; }
        public Expression<Func<string>> Message { get; }
        public bool RequiresUserInput { get; }
    }
}
