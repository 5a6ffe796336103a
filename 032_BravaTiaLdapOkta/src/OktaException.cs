/*
 * Exception type the Okta client and service throw for Okta failures, with parameterless, message
 * and serialization constructors.
 */
using System;
using System.Runtime.Serialization;

namespace BravaTia.Ldap.Okta
{
 [Serializable]
 public class OktaException : Exception
 {
  public OktaException()
  {
  }

  public OktaException(string message) : base(message)
  {
  }
  
  protected OktaException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
  {
  }
 }
}
