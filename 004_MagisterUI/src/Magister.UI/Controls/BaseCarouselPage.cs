/*
 * Abstract carousel page holding view models of type T; subclasses add pages before or after, or
 * rebuild them around a date.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Magister.UI.Controls
{
    public abstract class BaseCarouselPage<T> : CarouselPage
    {
        public ObservableCollection<T> ViewModels;
        public abstract void AddPreviousPage(T t);
        public abstract void AddNextPage(T t);

        public abstract void ReGeneratePages(T t, DateTime date);
    }
}
