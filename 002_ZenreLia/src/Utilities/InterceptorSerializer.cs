/*
 * Wraps a WCF XmlObjectSerializer so that message bodies pass through writer and reader wrappers
 * that can shift dates into the calling user's time zone. Replies to requests that carry an APIKey
 * header are sent in a packaged form that may be zipped. ReadObject stores any AbstractUserContext
 * it reads in thread-static fields, and InterceptorWriter reads them during writes in the same
 * operation. findNamespaces collects data-contract namespaces from an object graph by reflection,
 * gives each a short prefix, and caches the map per root type for the xmlns declarations.
 */
using DecisionsFramework;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.Xml;

namespace ZenreLia.Utilities
{
    public class InterceptorSerializer : System.Runtime.Serialization.XmlObjectSerializer
    {
        /// <summary>
        /// Name of the single entry placed inside the zip when a packaged reply is compressed.
        /// </summary>
        private const string REPLY_COMPRESSED_FILE_NAME = "reply.dat";

        /// <summary>
        /// Set per thread when a user context is read from the incoming message, so writers on the
        /// same thread can translate times; it is cleared when that thread writes for another operation.
        /// </summary>
        [ThreadStatic]
        internal static AbstractUserContext DeserializeUserContext = null;
        /// <summary>
        /// Holds the operation context that was current when DeserializeUserContext was set;
        /// WriteObjectContent compares it with the current context to tell whether the stored user
        /// context belongs to this operation.
        /// </summary>
        [ThreadStatic]
        private static OperationContext deserializeOperationContext = null;
        private System.Runtime.Serialization.XmlObjectSerializer realOne;
        private bool doDateTranslation;
        /// <summary>
        /// Read from settings on the first WriteObjectContent call and then kept for the life of
        /// the process, shared by all instances, so later changes to the setting are not seen.
        /// </summary>
        private static bool? compressStuff;

        /// <summary>
        /// Maps each root object's runtime type to its namespace map. The map is built from the
        /// first graph of that type that is seen, and later graphs of the same type reuse it
        /// without their own values being walked.
        /// </summary>
        static ConcurrentDictionary<Type, Dictionary<String, String>> typesForObject = new ConcurrentDictionary<Type, Dictionary<string, string>>();
        public InterceptorSerializer(System.Runtime.Serialization.XmlObjectSerializer realOne, bool doDateTranslation)
        {
            this.realOne = realOne;
            this.doDateTranslation = doDateTranslation;
        }

        /// <summary>
        /// Prefix alphabet; GetNextLetter pairs two entries, which gives keys from aa through az,
        /// then ba, and so on up to zz, 676 in all.
        /// </summary>
        static string[] allLetters = { "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z" };
        /// <summary>
        /// Walks the graph breadth-first. Each dequeued entry has its data-contract namespace
        /// recorded and its non-null property values queued. Property types and their known types
        /// are also queued as Type objects, so their namespaces count even when no value of that
        /// type is present.
        /// </summary>
        public Dictionary<string, string> findNamespaces(object graph)
        {
            Dictionary<string, string> knownNamespaceMap = null;
            if (typesForObject.TryGetValue(graph.GetType(), out knownNamespaceMap))
            {
                return knownNamespaceMap;
            }
            if(knownNamespaceMap == null)
                knownNamespaceMap = new Dictionary<string, string>();
            List<Type> seenTypes = new List<Type>();
            Queue<Object> objectsToProcess = new Queue<Object>();
            objectsToProcess.Enqueue(graph);
            int firstLetterIndex = 0;
            int secondLetterIndex = 0;
            string siteDefaultNamespace = null;
            while (objectsToProcess.Count != 0)
            {
                Object tVal = objectsToProcess.Dequeue();
                // Queue entries are either object values or Type objects; a Type is inspected as
                // itself and a value by its runtime type.
                Type t = tVal as Type != null ? (Type)tVal : tVal.GetType();
                System.Runtime.Serialization.DataContractAttribute tDataContract = t.GetCustomAttribute<System.Runtime.Serialization.DataContractAttribute>();
                // A type without DataContractAttribute adds no namespace and is not descended
                // into, so its properties are never walked.
                if (tDataContract == null)
                    continue;

                

                // When no explicit Namespace is given, the standard data-contract namespace is
                // built from the CLR namespace, which is the same default that
                // DataContractSerializer uses.
                String tRealNamespace = tDataContract.Namespace != null ? tDataContract.Namespace : "http://schemas.datacontract.org/2004/07/" + t.Namespace;
                // The first data-contract type reached, normally the root, sets the default
                // namespace, and that namespace never gets a prefix of its own.
                if (siteDefaultNamespace == null)
                    siteDefaultNamespace = tRealNamespace;
                if (!knownNamespaceMap.ContainsValue(tRealNamespace) && tRealNamespace != siteDefaultNamespace)
                {
                    // Prefixes are handed out in the order namespaces are found; for example, the
                    // first two distinct non-default namespaces get keys aa and ab, which are
                    // written as xmlns:daa and xmlns:dab.
                    string nextL = GetNextLetter(firstLetterIndex, secondLetterIndex);
                    knownNamespaceMap[nextL] = tRealNamespace;

                    // The second index runs from 0 to 25. After key az is used it is 25, so the
                    // first index advances and the next key is ba.
                    if (secondLetterIndex > 24)
                    {
                        firstLetterIndex++;
                        secondLetterIndex = 0;
                    }
                    else
                    {
                        secondLetterIndex++;
                    }
                }

                if (tVal is Type)
                    continue;

                // Every public property is read by invoking its getter, so any work a getter does
                // runs during the walk.
                System.Reflection.PropertyInfo[] properties = t.GetProperties();
                if (properties == null)
                    continue;
                foreach (var p in properties)
                {
                    Object value = p.GetValue(tVal);
                    if (value == null)
                        continue;
                    // Arrays are walked element by element, and each element's runtime type is
                    // queued only once per walk, as tracked in seenTypes.
                    if (value is Array)
                    {
                        foreach (var actualOjbect in value as Array)
                        {
                            if (actualOjbect != null && !seenTypes.Contains(actualOjbect.GetType()))
                            {
                                objectsToProcess.Enqueue(actualOjbect);
                                seenTypes.Add(actualOjbect.GetType());
                            }

                            // The declared type and its known types are queued as Type entries and
                            // are not added to seenTypes, so they may be queued again; a repeat
                            // only re-checks a namespace the map already holds.
                            if (!seenTypes.Contains(p.PropertyType.GetInnerType()))
                            {
                                objectsToProcess.Enqueue(p.PropertyType.GetInnerType());
                            }
                            var knownTypes = TypeUtilities.GetKnownTypes(p.PropertyType);
                            foreach (var knownType in knownTypes)
                            {
                                if (!seenTypes.Contains(knownType))
                                {
                                    objectsToProcess.Enqueue(knownType);
                                }
                            }
                        }

                    }
                    else
                    {
                        // A non-array value is queued only when its runtime type is new to this
                        // walk, so a second property of an already-seen type is not descended
                        // into.
                        if (!seenTypes.Contains(value.GetType()))
                        {
                            objectsToProcess.Enqueue(value);
                            seenTypes.Add(value.GetType());
                        }
                        if (!seenTypes.Contains(p.PropertyType.GetInnerType()))
                        {
                            objectsToProcess.Enqueue(p.PropertyType.GetInnerType());
                        }
                        var knownTypes = TypeUtilities.GetKnownTypes(p.PropertyType);
                        foreach (var knownType in knownTypes)
                        {
                            if (!seenTypes.Contains(knownType))
                            {
                                objectsToProcess.Enqueue(knownType);
                            }
                        }

                    }
                }
            }
            // The finished map is stored under the root's runtime type and replaces any entry that
            // another thread stored in the meantime.
            typesForObject[graph.GetType()] = knownNamespaceMap;
            return knownNamespaceMap;
        }

        private string GetNextLetter(int firstLetter, int secondLetter)
        {
            return allLetters[firstLetter] + allLetters[secondLetter];
        }

        public override void WriteStartObject(XmlWriter writer, object graph)
        {
            // The base overload hands a dictionary writer to the overload below, which opens the
            // root element through realOne. The namespace declarations are then added as
            // attributes on that open element, so they have to come before any content.
            base.WriteStartObject(writer, graph);
            if (graph != null)
            {
                foreach (KeyValuePair<String, String> tNamespace in findNamespaces(graph))
                {
                    writer.WriteAttributeString("xmlns", "d" + tNamespace.Key, null, tNamespace.Value);
                }
            }
        }

        public override void WriteStartObject(XmlDictionaryWriter writer, object graph)
        {
            // Calls that already pass a dictionary writer skip the namespace declarations and go
            // straight to the inner serializer.
            realOne.WriteStartObject(writer, graph);
        }
        public override void WriteObjectContent(XmlDictionaryWriter writer, object graph)
        {
            if (!compressStuff.HasValue)
                compressStuff = DecisionsFramework.ServiceLayer.Settings.GetSettings().EnableCommunicationCompression;

            // A user context stored by a different operation is dropped so that its time zone is
            // not applied to this reply.
            if (deserializeOperationContext != OperationContext.Current)
                DeserializeUserContext = null;
            // Both paths write through this wrapper, so dates in the reply are translated whenever
            // doDateTranslation is set and a user context is known.
            InterceptorWriter tWriter = new InterceptorWriter(writer, doDateTranslation);
            
            // The packaged form is used only when compression is enabled, there is a value to
            // write, a WCF operation is in progress and the incoming message carries an APIKey
            // header in the empty namespace. Every other reply takes the plain path at the end.
            if (compressStuff.Value && graph != null && OperationContext.Current != null
                && OperationContext.Current.IncomingMessageHeaders.FindHeader("APIKey", string.Empty) != -1)
            {
                //we sent the APIKey, so we know its a decisions client
                System.Runtime.Serialization.DataContractSerializer dataContractSerializer = new System.Runtime.Serialization.DataContractSerializer(graph.GetType());

                // The whole object, including its root element, is first serialized into memory by
                // a new DataContractSerializer for its runtime type, through a second
                // InterceptorWriter, so translated dates also end up inside the packaged payload.
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                XmlDictionaryWriter memoryStreamWriter = XmlDictionaryWriter.CreateDictionaryWriter(XmlWriter.Create(memoryStream));
                InterceptorWriter interceptorWriter = new InterceptorWriter(memoryStreamWriter, doDateTranslation);
                dataContractSerializer.WriteStartObject(interceptorWriter, graph);
                // The same prefixed namespace declarations that WriteStartObject adds are placed
                // on the in-memory root, right after its start element and before its content.
                foreach (KeyValuePair<String, String> tNamespace in findNamespaces(graph))
                {
                    interceptorWriter.WriteAttributeString("xmlns", "d" + tNamespace.Key, null, tNamespace.Value);
                }
                dataContractSerializer.WriteObjectContent(interceptorWriter, graph);
                dataContractSerializer.WriteEndObject(interceptorWriter);
                memoryStreamWriter.Flush();
                
                // The packaged reply has four child elements in a fixed order: ObjectTypeName,
                // IsArray, IsCompressed and Data.
                tWriter.WriteStartElement("ObjectTypeName");
                // The type name written here is taken after GetInnerType is applied to the graph's
                // type, and the array flag follows separately in IsArray.
                tWriter.WriteValue(DecisionsTypeHelper.GetSilverlightAssemblyQualifiedName(graph.GetType().GetInnerType()));
                tWriter.WriteEndElement();

                tWriter.WriteStartElement("IsArray");
                tWriter.WriteValue(graph.GetType().IsArray);
                tWriter.WriteEndElement();
                tWriter.WriteStartElement("IsCompressed");

                byte[] dataToTransmit = memoryStream.ToArray();
                // Compression requires strictly more bytes than MinBytesToCompress: with a
                // threshold of 1000, a 1000-byte payload is sent uncompressed and a 1001-byte
                // payload is zipped.
                bool tCompressing = dataToTransmit.Length > DecisionsFramework.ServiceLayer.Settings.GetSettings().MinBytesToCompress;
                if (tCompressing == true)
                {
                    // A zipped payload holds a single entry named reply.dat inside an archive
                    // named reply.zip, and Data then carries it as BinHex text.
                    dataToTransmit = ZipUtilities.ZipFiles("reply.zip", new FileData(REPLY_COMPRESSED_FILE_NAME, dataToTransmit)).Contents;
                    tWriter.WriteValue(true);
                }
                else
                    tWriter.WriteValue(false);
                tWriter.WriteEndElement();
                
                if (tCompressing)
                {
                    tWriter.WriteStartElement("Data");
                    tWriter.WriteBinHex(dataToTransmit, 0, dataToTransmit.Length);
                    tWriter.WriteEndElement();
                }
                else
                {
                    tWriter.WriteStartElement("Data");
                    // An uncompressed payload is written as the XML text itself, decoded from
                    // UTF-8, so the writer escapes it as element text instead of nesting it as
                    // markup.
                    tWriter.WriteString(System.Text.Encoding.UTF8.GetString(memoryStream.ToArray()));
                    tWriter.WriteEndElement();
                }
            }
            else
            {
                realOne.WriteObjectContent(tWriter, graph);
            }
        }

        public override void WriteEndObject(XmlDictionaryWriter writer)
        {
            realOne.WriteEndObject(writer);
        }

        public override object ReadObject(XmlDictionaryReader reader, bool verifyObjectName)
        {
            // The incoming reader is wrapped with the same doDateTranslation flag;
            // InterceptorReader decides what happens to the values.
            var interceptorReader = new InterceptorReader(reader, doDateTranslation);
            
            Object real = realOne.ReadObject(interceptorReader, verifyObjectName);
            if (real is AbstractUserContext)
            {
                // Since the outer context serializes first, gets created, then calls WriteObjectContent to evaluate
                // The end operations, we set the deserialized user context on any interceptor write calls so that their
                // times are translated
                DeserializeUserContext = (AbstractUserContext)real;
                // Paired with DeserializeUserContext so that WriteObjectContent can tell whether
                // the stored context came from the current operation.
                deserializeOperationContext = OperationContext.Current;
            }
            return real;
        }
        public override bool IsStartObject(XmlDictionaryReader reader)
        {
            return realOne.IsStartObject(reader);
        }
    }
    /// <summary>
    /// Forwards every writer call to realwriter, changing only string, DateTime and boxed object
    /// values on their way through.
    /// </summary>
    public class InterceptorWriter : XmlDictionaryWriter
    {
        XmlDictionaryWriter realwriter;
        private bool doDateTranslation;
        /// <summary>
        /// A string is treated as a date only when translation is on, a user context is set for
        /// this thread, and its length is 11 to 29 characters; a 10-character string passes through
        /// unchanged.
        /// </summary>
        public string TranslateString(string value)
        {
            if (doDateTranslation)
            {
                //handle string specific checking
                if (InterceptorSerializer.DeserializeUserContext != null && value != null && value.Length < 30 && value.Length > 10)
                {

                    DateTime dt;
                    // Anything that DateTime.TryParse accepts under the current culture is moved
                    // into the user's time zone and rewritten in XML date format with no offset,
                    // so the output text can differ in format from the input.
                    if (DateTime.TryParse(value, out dt))
                    {
                        return XmlConvert.ToString(DateUtilities.ToUserTime(dt, InterceptorSerializer.DeserializeUserContext.GetAccount().GetUserTimeZone()), XmlDateTimeSerializationMode.Unspecified);
                    }
                }



            }
            return value;
        }
        /// <summary>
        /// DateTime values need only translation to be on and a user context to be set; unlike
        /// strings, they have no length check.
        /// </summary>
        public DateTime TranslateDate(DateTime dateTime)
        {
            if (doDateTranslation)
            {
                if (InterceptorSerializer.DeserializeUserContext != null)
                {
                    return DateUtilities.ToUserTime(dateTime, InterceptorSerializer.DeserializeUserContext.GetAccount().GetUserTimeZone());
                }
            }
            return dateTime;
        }
        /// <summary>
        /// Boxed values that reach WriteValue(object) are routed by type: DateTime to
        /// TranslateDate, strings to TranslateString, and anything else unchanged.
        /// </summary>
        public object TranslateObject(object value)
        {
            if (value is DateTime)
            {
                return TranslateDate((DateTime)value);
            }
            else if (value is DateTime?)
            {
                DateTime? tDate = value as DateTime?;
                if (tDate.HasValue)
                {
                    return TranslateDate(tDate.Value);
                }
            }
            else if (value is string)
            {
                return TranslateString((string)value);
            }

            return value;
        }

        public InterceptorWriter(XmlDictionaryWriter realwriter, bool doDateTranslation)
        {
            this.doDateTranslation = doDateTranslation;
            this.realwriter = realwriter;
        }

        public override void WriteStartDocument()
        {
            realwriter.WriteStartDocument();
        }
        public override void WriteStartDocument(bool standalone)
        {
            realwriter.WriteStartDocument(standalone);
        }
        public override void WriteEndDocument()
        {
            realwriter.WriteEndDocument();
        }
        public override void WriteDocType(string name, string pubid, string sysid, string subset)
        {
            realwriter.WriteDocType(name, pubid, sysid, subset);
        }
        public override void WriteStartElement(string prefix, string localName, string ns)
        {
            realwriter.WriteStartElement(prefix, localName, ns);
        }
        public override void WriteEndElement()
        {
            realwriter.WriteEndElement();
        }
        public override void WriteFullEndElement()
        {
            realwriter.WriteFullEndElement();
        }
        public override void WriteStartAttribute(string prefix, string localName, string ns)
        {
            realwriter.WriteStartAttribute(prefix, localName, ns);
        }
        public override void WriteEndAttribute()
        {
            realwriter.WriteEndAttribute();
        }
        public override void WriteCData(string text)
        {
            realwriter.WriteCData(text);
        }
        public override void WriteComment(string text)
        {
            realwriter.WriteComment(text);
        }
        public override void WriteProcessingInstruction(string name, string text)
        {
            realwriter.WriteProcessingInstruction(name, text);
        }
        public override void WriteEntityRef(string name)
        {
            realwriter.WriteEntityRef(name);
        }
        public override void WriteCharEntity(char ch)
        {
            realwriter.WriteCharEntity(ch);
        }
        public override void WriteWhitespace(string ws)
        {
            realwriter.WriteWhitespace(ws);
        }
        public override void WriteString(string text)
        {
            realwriter.WriteString(TranslateString(text));
        }
        public override void WriteValue(string value)
        {
            realwriter.WriteString(TranslateString(value));
        }
        public override void WriteValue(DateTime value)
        {
            realwriter.WriteValue(TranslateDate(value));
        }
        public override void WriteValue(object value)
        {
            realwriter.WriteValue(TranslateObject(value));
        }
        public override void WriteSurrogateCharEntity(char lowChar, char highChar)
        {
            realwriter.WriteSurrogateCharEntity(lowChar, highChar);
        }
        /// <summary>
        /// Character buffers, raw text and base64 pass through untranslated, so dates written with
        /// these calls keep their original value.
        /// </summary>
        public override void WriteChars(char[] buffer, int index, int count)
        {
            realwriter.WriteChars(buffer, index, count);
        }
        public override void WriteRaw(char[] buffer, int index, int count)
        {
            realwriter.WriteRaw(buffer, index, count);
        }
        public override void WriteRaw(string data)
        {
            realwriter.WriteRaw(data);
        }
        public override void WriteBase64(byte[] buffer, int index, int count)
        {
            realwriter.WriteBase64(buffer, index, count);
        }
        public override void Close()
        {
            realwriter.Close();
        }
        public override void Flush()
        {
            realwriter.Flush();
        }
        public override string LookupPrefix(string ns)
        {
            return realwriter.LookupPrefix(ns);
        }

        public override WriteState WriteState
        {
            get { return realwriter.WriteState; }
        }

        public override void WriteXmlnsAttribute(string prefix, string namespaceUri)
        {
            realwriter.WriteXmlnsAttribute(prefix, namespaceUri);
        }
    }
}
