// Stand-in for the identity server that the BravaTia programs ask for tokens: signs JWTs with an RSA key
// made at start and publishes the OpenID discovery document and its JWKS, so that token validation works.
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace BravaTiaServer.Identity;

public class TokenIssuer
{
    private readonly RsaSecurityKey _key = new(RSA.Create(2048)) { KeyId = Guid.NewGuid().ToString("N") };

    public JsonWebKey PublicJwk
    {
        get
        {
            var jwk = JsonWebKeyConverter.ConvertFromRSASecurityKey(new RsaSecurityKey(_key.Rsa.ExportParameters(false)) { KeyId = _key.KeyId });
            jwk.Use = "sig";
            jwk.Alg = SecurityAlgorithms.RsaSha256;
            return jwk;
        }
    }

    public string Issue(string issuer, IEnumerable<string> audiences, IEnumerable<Claim> claims, TimeSpan lifetime)
    {
        var subject = new ClaimsIdentity(claims);
        foreach (var audience in audiences)
            subject.AddClaim(new Claim("aud", audience));
        return new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
        {
            Issuer = issuer,
            Subject = subject,
            Expires = DateTime.UtcNow.Add(lifetime),
            SigningCredentials = new SigningCredentials(_key, SecurityAlgorithms.RsaSha256)
        });
    }
}
