/*
 * Tags a field with a Type, stored unchecked in ValidatorType; one per field and not inherited.
 */
namespace BravaTia.CloudBrokerAgent.Helpers.Attributes;

[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
public class ValidatorTypeAttribute : Attribute
{
    public ValidatorTypeAttribute(Type validatorType)
    {
        ValidatorType = validatorType;
    }

    public Type ValidatorType { get; }
}
