/*
 * Exposes DateTime.Today, the local date at midnight, through IDateTimeService.
 */
using System;
using Magister.Core.Interfaces;

namespace Magister.Core.Services
{
    public class DateTimeService : IDateTimeService
    {
        public DateTime Today => DateTime.Today;
    }
}
