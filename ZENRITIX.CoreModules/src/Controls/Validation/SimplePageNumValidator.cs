/*
 * WPF validation rule that accepts text as a page number when it parses as an int, rejecting blank
 * text unless Nullable is set and negative numbers unless AllowNegative is set. Every rejection
 * returns the same message.
 */
using System;
using System.Windows.Controls;
using System.Globalization;


namespace ZENRITIX.CoreModules.Controls.Validation
{
    public class SimplePageNumValidator : ValidationRule
    {
        public String PropertyNameToDisplay { get; set; }
        public Boolean Nullable { get; set; }
        public Boolean AllowNegative{get;set;}

        private String PropertyNameHelper
        {
            get
            {
                if (PropertyNameToDisplay != null)
                    return " for " + PropertyNameToDisplay;
                else
                    return String.Empty;
            }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The direct cast needs a string or null; both null and "" are handled by the blank
            // check below.
            String pageNum = (String)value;

            if (String.IsNullOrEmpty(pageNum))
                if(!Nullable)
                    return new ValidationResult(false, "Please enter a page number");
                else
                    return new ValidationResult(true, null);

            int convertedPageNum;
            // int.TryParse with default styles accepts surrounding whitespace and a leading sign,
            // so " 12" passes while "1.5" and "12a" fail.
            if (!int.TryParse(pageNum, out convertedPageNum))
            {
                return new ValidationResult(false, "Please enter a page number");
            }

            // Zero is not negative, so "0" passes even when AllowNegative is false.
            if (convertedPageNum < 0 && !AllowNegative)
                return new ValidationResult(false, "Please enter a page number");

            return new ValidationResult(true, null);
        }
    }
}
