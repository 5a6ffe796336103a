/*
 * Reports UTF-8 instead of UTF-16, so XmlWriter declares encoding utf-8.
 */
using System.Text;

namespace BravaTia.CloudBrokerAgent.Helpers.Extensions.XmlExtension;

public class Utf8StringWriter : StringWriter
{
    public override Encoding Encoding
    {
        get { return Encoding.UTF8; }
    }
}
