/*
 * Converts objects to and from strings in three ways: a Base64 byte stream built by SWriter and
 * read back by SReader, BinaryFormatter output in Base64, and XML through XmlSerializer. SWriter
 * appends numeric bytes and length-prefixed UTF-8 strings with no type tags. An SReader must
 * therefore call its Get methods in exactly the order the values were added, tracking its place
 * with one position pointer. Deserialize limits the types BinaryFormatter may create through a
 * nested binder. The XML path stores a Hashtable as one flat ArrayList, and XmlSanitize rewrites a
 * control character in string properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace GalviRen
{
    //Tato třída tady nevadí, protože set a get mají shodnou podobu, kdyby se objevila 
    //nová verze, tak lze postupovat jako u ostatních tříd - obalit novou
    //v případě této třídy si ale udržím jen jednu třídu...
    /// <summary>
    /// Tato třída slouží k jednoduché serializaci a deserializaci objektů.
    /// </summary>
    public static class Serialization
    {
        #region FluentApi

        public static Serialization.SWriter GetWriter()
        {
            return new SWriter();
        }

        public static Serialization.SReader GetReader(string content)
        {
            return new SReader(content);
        }

        public class SWriter
        {
            /// <summary>
            /// Accumulates every value in call order; nothing is encoded until GetContent turns the
            /// whole list into Base64.
            /// </summary>
            protected List<byte> _al;

            public void Add(int i)
            {
                _al.AddRange(Conv.IntToByteArray(i));
            }

            public void Add(long i)
            {
                _al.AddRange(Conv.LongToByteArray(i));
            }

            public void Add(decimal d)
            {
                // decimal.GetBits yields four ints (three for the 96-bit integer, one for sign and
                // scale), which GetDecimal reads back as 16 bytes.
                int[] bits = decimal.GetBits(d);
                _al.AddRange(Conv.IntAraryToByteArray(bits));
            }

            public void Add(DateTime d)
            {
                // Only Ticks is stored, so DateTime.Kind is not kept and the value reads back with
                // an unspecified kind.
                _al.AddRange(Conv.LongToByteArray(d.Ticks));
            }

            public void Add(string s)
            {
                // The length prefix encodes the special cases: -1 marks null and 0 marks an empty
                // string, with no bytes following either.
                if (s == null){
                    Add(-1);
                    return;
                }

                if (s == ""){
                    Add(0);
                    return;
                }

                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(s);
                try{
                    // The prefix is the UTF-8 byte count, not the character count. For example,
                    // "ab" writes 2 followed by two bytes.
                    Add(bytes.Length);
                }catch (OverflowException ex){
                    throw new SerializationException(ex, "String is too long.");
                }

                // For example, Add(5) followed by Add("ab") produces 4 + 4 + 2 = 10 bytes before
                // Base64 encoding.
                _al.AddRange(bytes);
            }

            public string GetContent()
            {
                return Convert.ToBase64String(_al.ToArray());
            }

            public SWriter()
            {
                this._al = new List<byte>();
            }
        }

        public class SReader
        {
            /// <summary>
            /// Decoded once in the constructor; pointer is the index of the next unread byte and
            /// only ever moves forward.
            /// </summary>
            protected byte[] bytes;
            protected int pointer;

            protected byte B()
            {
                // Reading past the end of bytes raises IndexOutOfRangeException rather than a
                // SerializationException.
                return bytes[pointer];
            }

            protected byte B(int i)
            {
                return bytes[pointer + i];
            }

            /// <summary>
            /// After the last value has been read, pointer equals bytes.Length, so this becomes
            /// true.
            /// </summary>
            public bool IsEnd()
            {
                return pointer >= bytes.Length;
            }

            public int GetInt()
            {
                // Consumes exactly four bytes, matching the four-byte int that SWriter.Add(int) is
                // read back against.
                int res = Conv.ByteArrayToInt(B(), B(1), B(2), B(3));
                pointer += 4;
                return res;
            }

            public long GetLong()
            {
                long res = Conv.ByteArrayToLong(B(), B(1), B(2), B(3), B(4), B(5), B(6), B(7));
                pointer += 8;
                return res;
            }

            public decimal GetDecimal()
            {
                // Rebuilds the four GetBits ints in their written order, each from four
                // consecutive bytes.
                int[] bits = new int[] 
                { 
                    Conv.ByteArrayToInt(B(),   B(1), B(2), B(3)), 
                    Conv.ByteArrayToInt(B(4),  B(5), B(6), B(7)),
                    Conv.ByteArrayToInt(B(8),  B(9), B(10),B(11)),
                    Conv.ByteArrayToInt(B(12), B(13),B(14),B(15))
                };
                pointer += 16;
                return new decimal(bits);
            }

            public DateTime GetDateTime()
            {
                long ticks = GetLong();
                DateTime res = new DateTime(ticks);
                return res;
            }

            public string GetString()
            {
                // Reads the length prefix that SWriter.Add(string) wrote.
                int count = GetInt();

                //-1 je jako null string
                if (count < -1)
                    throw new SerializationException("Error while reading string.");

                // Counts of -1 and 0 consume no further bytes, so the pointer already sits on the
                // next value.
                if (count == -1)
                    return null;

                if (count == 0)
                    return "";

                // Decodes exactly count bytes from the current position and then moves the pointer
                // past them.
                string res = System.Text.Encoding.UTF8.GetString(bytes, pointer, count);
                pointer += count;
                return res;
            }

            public SReader(string content)
            {
                if (content == null)
                    throw new ArgumentNullException("content");

                try{
                    // Malformed Base64 is rewrapped as SerializationException, so callers see one
                    // exception type for bad content.
                    this.bytes = Convert.FromBase64String(content);
                }catch (FormatException ex){
                    throw new SerializationException(ex, "Error while parsing content.");
                }
                this.pointer = 0;
            }
        }

        #endregion


        /// <summary>
        /// Serializuje objekt do Base64 string pomocí třídy BinaryFormatter.
        /// </summary>
        /// <param name="o">Objekt.</param>
        public static string Serialize(object o)
        {
            MemoryStream mem = new MemoryStream();
            BinaryFormatter b = new BinaryFormatter();
            b.Serialize(mem, o);
            // MemoryStream.ToArray still works after the stream is closed, so the bytes can be
            // copied after Close.
            mem.Close();
            return System.Convert.ToBase64String(mem.ToArray());
        }

        /// <summary>
        /// Deserializuje Base64 string pomocí třídy BinaryFormatter.
        /// Přijme jen typy povolené třídou <see cref="TypeBinder"/>.
        /// </summary>
        /// <param name="ret">Řetězec.</param>
        public static object Deserialize(string ret)
        {
            // A Base64 FormatException from this call is not wrapped, unlike in the SReader
            // constructor.
            MemoryStream mem = new MemoryStream(System.Convert.FromBase64String(ret));
            BinaryFormatter b = new BinaryFormatter();
            // The binder is set before Deserialize, so each type named in the stream is checked
            // before it is created.
            b.Binder = new TypeBinder();
            object o = b.Deserialize(mem);
            mem.Close();
            return o;
        }

        /// <summary>
        /// Povolí při deserializaci jen typy této knihovny, jednoduché typy a kolekce z nich.
        /// </summary>
        private class TypeBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // The true argument makes Type.GetType throw if the type cannot be resolved, so t
                // is never null here.
                Type t = Type.GetType(typeName + ", " + assemblyName, true);
                if (!IsAllowed(t)){
                    throw new SerializationException("Type " + t.FullName + " is not allowed.");
                }
                return t;
            }

            private static bool IsAllowed(Type t)
            {
                if (t.IsArray){
                    // Arrays, including nested ones, are judged by their innermost element type.
                    return IsAllowed(t.GetElementType());
                }
                // Each generic argument must pass, and then the generic type itself must pass the
                // test below. For example, List<string> passes, but Dictionary<string, Uri> fails
                // because Uri matches none of the rules.
                if (t.IsGenericType && !Array.TrueForAll(t.GetGenericArguments(), IsAllowed)){
                    return false;
                }
                return t.Assembly == typeof(Serialization).Assembly || t.IsPrimitive || t.IsEnum
                    || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
                    || t.Namespace == "System.Collections" || t.Namespace == "System.Collections.Generic";
            }
        }


        public static string XmlSerialize(object o)
        {
            //New 24.1.2007
            if (o.GetType() == typeof(Hashtable)){
                return XmlHashtableSerialize((Hashtable)o);
            }

            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
            // Without the declaration, the result can be embedded in other text or XML.
            xmlWriterSettings.OmitXmlDeclaration = true;
            StringBuilder build = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(build, xmlWriterSettings))
            {
                XmlSerializer serializer;
                // A null o throws NullReferenceException at o.GetType() earlier in the method; the
                // serializer is built for the runtime type, not the declared one.
                serializer = new XmlSerializer(o.GetType());
                serializer.Serialize(writer, o);
                writer.Close();
                return build.ToString();
            }
        }

        public static T XmlDeserialize<T>(string s)
        {
            return (T)XmlDeserialize(s, typeof(T));
        }

        public static object XmlDeserialize(string s, Type t)
        {
            //New 24.1.2007
            if (t == typeof(Hashtable)){
                return XmlHashtableDeserialize(s);
            }

            object res = null;
            XmlSerializer serializer = new XmlSerializer(t);
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // A document type declaration makes reading fail with an XmlException, and the null
            // resolver stops external resources from being fetched.
            readerSettings.DtdProcessing = DtdProcessing.Prohibit;
            readerSettings.XmlResolver = null;
            using (TextReader sr = new StringReader(s))
            using (XmlReader reader = XmlReader.Create(sr, readerSettings))
            {
                res = serializer.Deserialize(reader);
            }
            return res;
        }


        /// <summary>
        /// Serializuje Hashtable
        /// </summary>
        /// <param name="h">Hashtable.</param>
        private static string XmlHashtableSerialize(Hashtable h)
        {
            ArrayList keyList = new ArrayList();
            // Every key comes first and every value follows; Hashtable enumerates Keys and Values
            // in matching order, so position i pairs them.
            keyList.AddRange(h.Keys);
            keyList.AddRange(h.Values);
            return XmlSerialize(keyList);
        }

        /// <summary>
        /// Deserializuje Hashtable.
        /// </summary>
        /// <param name="s">Řetězec.</param>
        private static Hashtable XmlHashtableDeserialize(string s)
        {
            ArrayList pol = (ArrayList)XmlDeserialize(s, typeof(ArrayList));
            Hashtable res = new Hashtable();
            // For example, {a:1, b:2} is stored as [a, b, 1, 2]; count is 2, giving res[a] = 1 and
            // res[b] = 2.
            int count = pol.Count / 2;
            for (int i = 0; i < count; i++)
            {
                res[pol[i]] = pol[count + i];
            }
            return res;
        }

        /// <summary>
        /// Nahradí znak 0x1F mezerou ve všech řetězcových vlastnostech objektu.
        /// </summary>
        /// <param name="a">Serializovaný objekt.</param>
        public static void XmlSanitize(object a)
        {
            PropertyInfo[] props = a.GetType().GetProperties();
            foreach (PropertyInfo prop in props)
            {
                // Only public, non-indexed string properties that can be both read and written are
                // touched; fields are left as they are.
                if (prop.PropertyType == typeof(string) && prop.CanRead && prop.CanWrite && prop.GetIndexParameters().Length == 0)
                {
                    string s = (string)prop.GetValue(a);
                    if (s != null)
                    {
                        // U+001F is not a legal XML 1.0 character, so XmlWriter would reject a
                        // string that contains it.
                        s = s.Replace('\u001F', ' ');
                        prop.SetValue(a, s);
                    }
                }
            }
        }
    }
}
