/*
 * Round-trips plain and non-ASCII text through Encryptor, and checks that SafeEncrypt of null
 * followed by SafeDecrypt yields an empty string.
 */
using BravaTia.Microservices.Common;
using Xunit;

namespace Libraries.Tests.Infrastructure;

public class MicroservicesTests
{
    [Theory]
    [InlineData("plain text")]
    [InlineData("pässwörd €")]
    public void Encryptor_DecryptsWhatItEncrypted(string text)
    {
        var encrypted = Encryptor.Encrypt(text);

        Assert.NotEqual(text, encrypted);
        Assert.Equal(text, Encryptor.Decrypt(encrypted));
        Assert.Equal(string.Empty, Encryptor.SafeDecrypt(Encryptor.SafeEncrypt(null)));
    }
}
