/*
 * Turns the model's request, response, customer, proxy and package objects into byte arrays and
 * back with BinaryFormatter, and writes or reads any object as an XML file. Each Serialize method
 * writes one object graph into a fresh MemoryStream and returns its bytes. The matching
 * Deserialize method reads those bytes and casts the root to the expected type, throwing
 * InvalidCastException if the stream holds another type. Every binary deserializer installs the
 * nested RequestBinder first, so each type named in the stream is resolved and checked before any
 * object is built. The XML pair reports failures differently: SerializeObject logs to a side file,
 * while DeserializeObject returns null.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace SOLROTIA.Model
{
	/// <summary>
	/// Summary description for Methods.
	/// </summary>
	public class Methods
	{
        /// <summary>
        /// Every type in the graph must be marked Serializable, or Serialize throws
        /// SerializationException; ToArray copies the whole buffer regardless of the stream
        /// position, so the result is exactly the bytes written.
        /// </summary>
        public byte[] SerializeModelShared(Main modelShared)
        {
            // Serializzatore su array di byte, usando l'API .Net

            MemoryStream stream = new MemoryStream();
            IFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, modelShared);

            return stream.ToArray();
        }

        /// <summary>
        /// Expects non-null data: a null array reaches the MemoryStream constructor, which throws
        /// ArgumentNullException.
        /// </summary>
        public Main DeserializeModelShared(byte[] data)
        {
            // Deserializzatore su array di byte, usando l'API .Net
            MemoryStream stream = new MemoryStream(data);
            IFormatter formatter = new BinaryFormatter();
            // The binder must be set before Deserialize runs, because each type name read from the
            // stream goes through RequestBinder.BindToType, and a type outside its allowlist
            // aborts the whole call with SerializationException.
            formatter.Binder = new RequestBinder();

            return (Main)formatter.Deserialize(stream);
        }

        public byte[] SerializeCustomerPrimary(CustomerPrimary customerPrimary)
        {
            MemoryStream stream = new MemoryStream();
            IFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, customerPrimary);

            return stream.ToArray();
        }

        public CustomerPrimary DeserializeCustomerPrimary(byte[] data)
        {
            MemoryStream stream = new MemoryStream(data);
            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new RequestBinder();

            return (CustomerPrimary)formatter.Deserialize(stream);
        }

        public byte[] SerializeCustomerRequest(CustomerRequest customerRequest)
        {
            MemoryStream stream = new MemoryStream();
            IFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, customerRequest);

            return stream.ToArray();
        }

        public CustomerRequest DeserializeCustomerRequest(byte[] data)
        {
            MemoryStream stream = new MemoryStream(data);
            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new RequestBinder();

            return (CustomerRequest)formatter.Deserialize(stream);
        }

        /// <summary>
        /// The list is written as one object, so these bytes can only be read back as
        /// List&lt;CustomerS&gt; by DeserializeCustomerS; List&lt;&gt; passes RequestBinder only if
        /// its element type is allowed too.
        /// </summary>
        public byte[] SerializeCustomerS(List<CustomerS> customerS)
        {
            MemoryStream stream = new MemoryStream();
            IFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, customerS);

            return stream.ToArray();
        }

        public byte[] SerializeCustomerSH(List<CustomerSH> customerS)
        {
            MemoryStream stream = new MemoryStream();
            IFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, customerS);

            return stream.ToArray();
        }

        public List<CustomerS> DeserializeCustomerS(byte[] data)
        {
            MemoryStream stream = new MemoryStream(data);
            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new RequestBinder();

            return (List<CustomerS>)formatter.Deserialize(stream);
        }

        public List<CustomerSH> DeserializeCustomerSH(byte[] data)
        {
            MemoryStream stream = new MemoryStream(data);
            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new RequestBinder();

            return (List<CustomerSH>)formatter.Deserialize(stream);
        }

        /// <summary>
        /// Wraps a single boolean as its own BinaryFormatter stream; DeserializeResponseeCustomerS
        /// is the reader for these bytes.
        /// </summary>
        public byte[] SerializeResponseCustomerS(bool response)
        {
            MemoryStream stream = new MemoryStream();
            IFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, response);

            return stream.ToArray();
        }

        /// <summary>
        /// A null array is read as false rather than throwing, so a missing reply and a serialized
        /// false give the same result.
        /// </summary>
        public bool DeserializeResponseeCustomerS(byte[] data)
        {
            if (data != null)
            {
                MemoryStream stream = new MemoryStream(data);
                IFormatter formatter = new BinaryFormatter();
                formatter.Binder = new RequestBinder();

                return (bool)formatter.Deserialize(stream);
            }
            else
                return false;
        }

        public byte[] SerializeResponse(Response response)
        {
            MemoryStream stream = new MemoryStream();
            IFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, response);

            return stream.ToArray();
        }

        public byte[] SerializeResponseStorage(ResponseC response)
        {
            MemoryStream stream = new MemoryStream();
            IFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, response);

            return stream.ToArray();
        }

        /// <summary>
        /// Returns null for null data instead of throwing, so callers must check the result before
        /// touching its lists.
        /// </summary>
        public Response DeserializeResponse(byte[] data)
        {
            if (data != null)
            {
                MemoryStream stream = new MemoryStream(data);
                IFormatter formatter = new BinaryFormatter();
                formatter.Binder = new RequestBinder();

                return (Response)formatter.Deserialize(stream);
            }
            else
                return null;
        }

        public ResponseC DeserializeResponseStorage(byte[] data)
        {
            if (data != null)
            {
                MemoryStream stream = new MemoryStream(data);
                IFormatter formatter = new BinaryFormatter();
                formatter.Binder = new RequestBinder();

                return (ResponseC)formatter.Deserialize(stream);
            }
            else
                return null;
        }

        public byte[] SerializeSocketRequest(SocketRequest response)
        {
            MemoryStream stream = new MemoryStream();
            IFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, response);

            return stream.ToArray();
        }

        /// <summary>
        /// Null data yields null; otherwise the stream must hold a SocketRequest at its root.
        /// </summary>
        public SocketRequest DeserializeSocketRequest(byte[] data)
        {
            if (data != null)
            {
                MemoryStream stream = new MemoryStream(data);
                IFormatter formatter = new BinaryFormatter();
                formatter.Binder = new RequestBinder();

                return (SocketRequest)formatter.Deserialize(stream);
            }
            else
                return null;
        }

        /// <summary>
        /// Limits which types a binary stream may instantiate: BindToType resolves the
        /// assembly-qualified name, and IsAllowed then accepts or rejects the resolved type.
        /// </summary>
        private sealed class RequestBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Passing true makes an unknown type or assembly throw here instead of returning
                // null, so IsAllowed never receives null.
                Type type = Type.GetType(typeName + ", " + assemblyName, true);
                if (!IsAllowed(type))
                    throw new SerializationException("Type not allowed: " + typeName);
                return type;
            }

            /// <summary>
            /// Walks the type recursively: arrays check their element type, and generics check
            /// their definition plus every type argument. For example, Dictionary&lt;string,
            /// string&gt; passes because Dictionary&lt;,&gt; is listed and both arguments are
            /// string, while List&lt;Uri&gt; fails on Uri.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                if (type.IsGenericType)
                {
                    Type definition = type.GetGenericTypeDefinition();
                    // Only these four generic definitions are accepted. The equality comparer is
                    // matched by full name because it is not public, and it can appear in the
                    // stream when a Dictionary stores its comparer.
                    if (definition != typeof(List<>) && definition != typeof(Dictionary<,>) && definition != typeof(KeyValuePair<,>)
                        && definition.FullName != "System.Collections.Generic.GenericEqualityComparer`1")
                        return false;
                    foreach (Type argument in type.GetGenericArguments())
                        if (!IsAllowed(argument))
                            return false;
                    return true;
                }
                // A non-generic type passes if it is a primitive, an enum, string or one of these
                // value types, or if it lives in the assembly defining CustomerRequest or the one
                // defining IPDPS; enums pass from any assembly.
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                    || type == typeof(TimeSpan) || type == typeof(Guid)
                    || type.Assembly == typeof(CustomerRequest).Assembly || type.Assembly == typeof(SOLROTIA.Common.IPDPS).Assembly;
            }
        }

        public byte[] SerializeProxy(Proxy proxy)
        {
            MemoryStream stream = new MemoryStream();
            IFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, proxy);

            return stream.ToArray();
        }

        public Proxy DeserializeProxy(byte[] data)
        {
            MemoryStream stream = new MemoryStream(data);
            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new RequestBinder();

            return (Proxy)formatter.Deserialize(stream);
        }

        public byte[] SerializePackages(List<Package> packages)
        {
            MemoryStream stream = new MemoryStream();
            IFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, packages);
            
            return stream.ToArray();
        }

        public List<Package> DeserializePackages(byte[] data)
        {
            MemoryStream stream = new MemoryStream(data);
            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new RequestBinder();

            return (List<Package>)formatter.Deserialize(stream);
        }

       //Serializza e deserializza gli oggetti all'interno 
		////////////////////////////////////////////////////////////////////////////////
		public void SerializeObject(object pObject, StringBuilder fullName) 
		{
			// Any failure, including a null pObject or an unwritable path, is caught and appended
			// to a file named after the target plus .error, so callers never see an exception.
			try
			{				
				// The serializer is built for the runtime type, so a derived object is written
				// with its own members and its own root element.
				XmlSerializer xmlSerializer = new XmlSerializer(pObject.GetType());
            

                // Creates or overwrites the file at this path and writes it as UTF-8.
                XmlTextWriter writer = new XmlTextWriter(fullName.ToString(), System.Text.Encoding.UTF8);
                writer.Formatting = System.Xml.Formatting.Indented;


                xmlSerializer.Serialize(writer, pObject);

                writer.Close();

				writer = null;
			}
            catch (Exception ex)
			{
                File.AppendAllText(fullName.ToString() + ".error", "SOLROTIA-Model.Methods.SerializeObject: " + ex.Message);
			}
		}

        /// <summary>
        /// Returns null when the file is missing, unreadable or not valid XML for typeObject,
        /// because every exception is swallowed; otherwise the caller casts the result to
        /// typeObject.
        /// </summary>
        public object DeserializeObject(StringBuilder fullName, Type typeObject)
        {
            object objectReturn = null;
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeObject);
                StreamReader streamReader = new StreamReader(fullName.ToString(), Encoding.UTF8);

                objectReturn = xmlSerializer.Deserialize(streamReader);

                streamReader.Close();
            }
            catch
            {

            }
            return objectReturn;
        }
        /////////////////////////////////////////////////////////////////////////////////////////
    }
}
