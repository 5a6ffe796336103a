/*
 * Tags a property with one FormType value, set in the constructor and read-only afterwards.
 */
using BravaTia.CloudBrokerAgent.Helpers.Enums;

namespace BravaTia.CloudBrokerAgent.Helpers.Attributes;
[AttributeUsage(AttributeTargets.Property)]
public class FormTypeAttribute : Attribute
{
    public FormTypeAttribute(FormType formType)
    {
        FormType = formType;
    }
    public FormType FormType { get; }
}
