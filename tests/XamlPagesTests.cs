using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

namespace Magister.Tests
{
    [Collection("phone")]
    public class XamlPagesTests
    {
        // Every XAML class of 004 and 008 with a parameterless constructor is created (its XAML loads) inside the running app.
        [Fact]
        public void Every_page_and_view_of_the_app_loads_its_xaml()
        {
            using var app = new AppOnPhone();
            app.WaitFor("Door naar Magister");
            // Class names come from each embedded .xaml's x:Class; files without one, and types
            // without a parameterless constructor, are skipped, since Activator.CreateInstance
            // needs one.
            var types = new[] { typeof(Magister.UI.App).Assembly, typeof(DravaRel.Views.ModuleInitializer).Assembly }
                .SelectMany(assembly => assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml"))
                    .Select(n => (string)XDocument.Load(assembly.GetManifestResourceStream(n)).Root.Attribute(XName.Get("Class", "http://schemas.microsoft.com/winfx/2009/xaml")))
                    .Where(c => c != null).Select(assembly.GetType))
                .Where(t => t != null && !t.IsAbstract && !t.IsGenericTypeDefinition && t.GetConstructor(Type.EmptyTypes) != null).ToList();
            // Keeps an empty scan from passing with nothing checked.
            Assert.True(types.Count > 100, types.Count + " XAML classes found");
            // Constructor errors arrive wrapped in TargetInvocationException; all are collected so
            // one run reports every failing class.
            var failures = types.Select(t => { try { Activator.CreateInstance(t); return null; } catch (TargetInvocationException e) { return t.Name + ": " + e.InnerException; } })
                .Where(f => f != null).ToList();
            Assert.True(failures.Count == 0, string.Join("\n\n", failures));
            // the views' view models were made without the navigation that feeds them: what they queued is not this test's
            while (Xamarin.Forms.Device.HasMainThreadWork) try { Xamarin.Forms.Device.PumpMainThread(); } catch (Exception) { }
        }
    }
}
