// Stands in for Novell.Directory.Ldap.Asn1 (the BER types used to build and read the
// paged-results control); the encoding itself is done by System.Formats.Asn1.
using System.Collections.Generic;
using System.Formats.Asn1;
using System.Text;

namespace Novell.Directory.Ldap.Asn1
{
    public abstract class Asn1Object
    {
        public byte[] GetEncoding(LberEncoder encoder)
        {
            // The encoder argument is ignored. AsnWriter writes the bytes with BER rules, while in
            // the library the given encoder writes them.
            var writer = new AsnWriter(AsnEncodingRules.BER);
            Write(writer);
            return writer.Encode();
        }

        internal abstract void Write(AsnWriter writer);
    }

    public class Asn1Integer : Asn1Object
    {
        private readonly long _value;
        public Asn1Integer(long value) => _value = value;
        public int IntValue() => (int)_value;
        internal override void Write(AsnWriter writer) => writer.WriteInteger(_value);
    }

    public class Asn1OctetString : Asn1Object
    {
        private readonly byte[] _content;
        public Asn1OctetString(string content) => _content = Encoding.UTF8.GetBytes(content ?? string.Empty);
        public Asn1OctetString(byte[] content) => _content = content ?? new byte[0];
        public byte[] ByteValue() => _content;
        public string StringValue() => Encoding.UTF8.GetString(_content);
        internal override void Write(AsnWriter writer) => writer.WriteOctetString(_content);
    }

    public class Asn1Sequence : Asn1Object
    {
        private readonly List<Asn1Object> _items;
        public Asn1Sequence(int size) => _items = new List<Asn1Object>(size);
        public void Add(Asn1Object item) => _items.Add(item);
        public Asn1Object get_Renamed(int index) => index < _items.Count ? _items[index] : null;

        internal override void Write(AsnWriter writer)
        {
            using (writer.PushSequence())
            {
                foreach (var item in _items) item.Write(writer);
            }
        }
    }

    public class LberEncoder
    {
    }

    public class LberDecoder
    {
        /// <summary>Reads one BER value: sequences, integers and octet strings.</summary>
        public Asn1Object Decode(byte[] value) => Read(new AsnReader(value, AsnEncodingRules.BER));

        private static Asn1Object Read(AsnReader reader)
        {
            var tag = reader.PeekTag();
            if (tag.HasSameClassAndValue(Asn1Tag.Sequence))
            {
                var inner = reader.ReadSequence();
                var sequence = new Asn1Sequence(2);
                while (inner.HasData) sequence.Add(Read(inner));
                return sequence;
            }
            if (tag.HasSameClassAndValue(Asn1Tag.Integer))
                return new Asn1Integer((long)reader.ReadInteger());
            if (tag.HasSameClassAndValue(Asn1Tag.PrimitiveOctetString))
                return new Asn1OctetString(reader.ReadOctetString());
            // Any other tag is skipped and gives null. The library's decoder returns an object for
            // other universal types too, such as booleans, enumerated values and nulls.
            reader.ReadEncodedValue();
            return null;
        }
    }
}
