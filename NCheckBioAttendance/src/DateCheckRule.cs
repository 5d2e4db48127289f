/*
 * Checks a bound date for a WPF binding, rejecting null and any moment later than the current
 * local time.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace NCheckBioAttendance
{
    class DateCheckRule : ValidationRule
    {
        #region Overrides of ValidationRule

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return new ValidationResult(false, "Please, enter a date");
            }

            // The unboxing cast expects the bound value to be a DateTime.
            var dateVal = (DateTime)value;

            // This compares full date and time, so today at midnight passes while a time later
            // today fails.
            if (dateVal > DateTime.Now)
            {
                return new ValidationResult(false, "Please, enter date before Now");
            }

            if (dateVal.ToLongTimeString() == "")
            {
                return new ValidationResult(false, "Please, enter a date");
            }

            return new ValidationResult(true, "Please, enter a date");
        }

        #endregion
    }
}
