/*
 * WPF binding validation rule that fails when the value is null or its string form is empty or
 * only whitespace, returning a required-field message.
 */
using System.Globalization;
using System.Windows.Controls;

namespace CloudBrokerAgentUI.ViewModels
{
    public class NotEmptyValidationRule: ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            bool isValid = !string.IsNullOrWhiteSpace((value??"").ToString());
            return isValid ? ValidationResult.ValidResult : new ValidationResult(false, "Field is required.");
        }
    }
}
