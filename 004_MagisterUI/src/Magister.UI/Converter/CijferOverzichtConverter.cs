/*
 * Filters a collection of VakGemiddeldeEnLaatsteCijfer down to one CijferPeriode, which is passed
 * as the converter parameter. When no parameter is given, the bound collection is returned
 * unchanged. When one is given, a new ObservableCollection is built from the matching items.
 */
using Magister.Api.Model;
using Magister.Core.Mapper;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    internal class CijferOverzichtConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as cast gives null for any other collection type, such as a plain List.
            var vakGemiddeldeEnLaatsteCijfers = value as ObservableCollection<VakGemiddeldeEnLaatsteCijfer>;
            if (parameter != null)
            {
                // The parameter must be a CijferPeriode, or the cast throws. Periods match on Naam
                // rather than on reference, so distinct period objects with the same Naam select
                // the same items.
                var gefilterdeVakGemiddeldeEnLaatsteCijfers = vakGemiddeldeEnLaatsteCijfers.Where(x => x.CijferPeriode.Naam == ((CijferPeriode)parameter).Naam);
                // The new collection is a snapshot of the matches. Later additions to the source
                // collection do not show up in it until the binding converts again.
                return new ObservableCollection<VakGemiddeldeEnLaatsteCijfer>(gefilterdeVakGemiddeldeEnLaatsteCijfers);
			}

			return vakGemiddeldeEnLaatsteCijfers;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
