/*
 * Declares a parameterless delegate type whose invocation returns a string.
 */
namespace BravaTia.EUS.Utils.Authentication
{
    public delegate string LoadIdentityUrlDelegate();
}
