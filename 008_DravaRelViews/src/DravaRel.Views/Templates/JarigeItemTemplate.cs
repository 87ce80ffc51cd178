/*
 * Supplies LoadDataTemplate, a factory that calls CreateJarigeView on the StartPage in root. root
 * must be set before the factory runs, or the call throws.
 */
using System;
using DravaRel.Views.Pages;

namespace DravaRel.Views.Templates
{
    public class JarigeItemTemplate
    {
        public object[] parentValues;
        public StartPage root;

        public Func<object> LoadDataTemplate => () => root.CreateJarigeView();
    }
}
