using System.Xml;

namespace ZenreLia.Utilities
{
    /// <summary>
    /// Read-side twin of InterceptorWriter: hands every read on to the wrapped reader. Values are
    /// read as sent; dates are only moved into the user's time zone on the way out.
    /// </summary>
    public class InterceptorReader : XmlDictionaryReader
    {
        XmlDictionaryReader realReader;
        private bool doDateTranslation;

        public InterceptorReader(XmlDictionaryReader realReader, bool doDateTranslation)
        {
            this.realReader = realReader;
            this.doDateTranslation = doDateTranslation;
        }

        public override int AttributeCount { get { return realReader.AttributeCount; } }
        public override string BaseURI { get { return realReader.BaseURI; } }
        public override int Depth { get { return realReader.Depth; } }
        public override bool EOF { get { return realReader.EOF; } }
        public override bool HasValue { get { return realReader.HasValue; } }
        public override bool IsEmptyElement { get { return realReader.IsEmptyElement; } }
        public override string LocalName { get { return realReader.LocalName; } }
        public override string Name { get { return realReader.Name; } }
        public override string NamespaceURI { get { return realReader.NamespaceURI; } }
        public override XmlNameTable NameTable { get { return realReader.NameTable; } }
        public override XmlNodeType NodeType { get { return realReader.NodeType; } }
        public override string Prefix { get { return realReader.Prefix; } }
        public override ReadState ReadState { get { return realReader.ReadState; } }
        public override string Value { get { return realReader.Value; } }
        public override XmlDictionaryReaderQuotas Quotas { get { return realReader.Quotas; } }

        public override void Close() { realReader.Close(); }
        public override string GetAttribute(int i) { return realReader.GetAttribute(i); }
        public override string GetAttribute(string name) { return realReader.GetAttribute(name); }
        public override string GetAttribute(string localName, string namespaceURI) { return realReader.GetAttribute(localName, namespaceURI); }
        public override string LookupNamespace(string prefix) { return realReader.LookupNamespace(prefix); }
        public override void MoveToAttribute(int i) { realReader.MoveToAttribute(i); }
        public override bool MoveToAttribute(string name) { return realReader.MoveToAttribute(name); }
        public override bool MoveToAttribute(string localName, string namespaceURI) { return realReader.MoveToAttribute(localName, namespaceURI); }
        public override bool MoveToElement() { return realReader.MoveToElement(); }
        public override bool MoveToFirstAttribute() { return realReader.MoveToFirstAttribute(); }
        public override bool MoveToNextAttribute() { return realReader.MoveToNextAttribute(); }
        public override bool Read() { return realReader.Read(); }
        public override bool ReadAttributeValue() { return realReader.ReadAttributeValue(); }
        public override void ResolveEntity() { realReader.ResolveEntity(); }
        public override bool CanReadBinaryContent { get { return realReader.CanReadBinaryContent; } }
        public override int ReadContentAsBase64(byte[] buffer, int index, int count) { return realReader.ReadContentAsBase64(buffer, index, count); }
        public override int ReadElementContentAsBase64(byte[] buffer, int index, int count) { return realReader.ReadElementContentAsBase64(buffer, index, count); }
        public override int ReadContentAsBinHex(byte[] buffer, int index, int count) { return realReader.ReadContentAsBinHex(buffer, index, count); }
        public override int ReadElementContentAsBinHex(byte[] buffer, int index, int count) { return realReader.ReadElementContentAsBinHex(buffer, index, count); }
    }
}
