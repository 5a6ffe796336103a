/*
 * Lists form input kinds; Text and Password are aliases of TextBox and PasswordBox.
 */
namespace BravaTia.CloudBrokerAgent.Helpers.Enums;

public enum FormType
{
   TextBox,   
   PasswordBox,   
   ToggleButton,   
   DropDownList,   
   Textarea,
   TextboxAllowEmpty,
   Text = TextBox,
   Password = PasswordBox
}
