/*
 * Holds one settable DateTime and nothing else.
 */
using System;
using Magister.Core.ViewModels.Base;

namespace Magister.Core.ViewModels
{
    public class NavigatorWeekViewModel
    {
        public DateTime Date { get; set; }
    }

}
