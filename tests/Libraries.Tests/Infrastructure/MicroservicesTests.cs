using System.Collections.Generic;
using BravaTia.Microservices.Common;
using Confluent.Kafka;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace Libraries.Tests.Infrastructure;

public class MicroservicesTests
{
    private sealed class Config(IConfiguration configuration) : AppConfig(configuration)
    {
        public string Str(string name, string def) => GetString(name, def);
        public int Int(string name, int def) => GetInt(name, def);
        public T Section<T>(string section, string name) => GetSectionValue<T>(section, name);
        public string PostInstall(string name) => GetPostInstallValue(name);
    }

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

    [Fact]
    public void AppConfig_ReadsEachSection_AndFallsBackToDefaults()
    {
        var config = new Config(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Settings:Name"] = "",
            ["Settings:Port"] = "abc",
            ["Audit:Enabled"] = "true",
            ["KafkaSettings:OdsTopic"] = "ods",
            ["KafkaSettings:ProductActivationConsumerConfig:GroupId"] = "activation",
            ["PostInstall:ToolsFolder"] = "/opt/tools",
        }).Build());

        Assert.Equal("def", config.Str("Name", "def"));
        Assert.Equal(7, config.Int("Port", 7));
        Assert.True(config.Section<bool>("Audit", "Enabled"));
        Assert.False(config.Section<bool>("KafkaSettings", "Security"));
        Assert.Equal("ods", config.Section<string>("KafkaSettings", "OdsTopic"));
        Assert.Equal("/opt/tools", config.PostInstall("ToolsFolder"));
        Assert.Equal("activation", config.GetConsumerConfig("ProductActivationConsumerConfig").GroupId);
        Assert.Null(config.GetConsumerConfig());
    }
}
