/*
 * Calls methods and reads or writes members on an object by name through reflection. MethodText
 * and MethodObject find an instance method, fit the caller's arguments to its parameter count and
 * invoke it. ManipulateMethod finds a method the same way and calls it with exactly two arguments.
 * Property and PropertyObject walk a dotted path in which segments in brackets go through an
 * "Item" indexer. PropertySet walks a dotted path the same way but assigns the last segment. A
 * missing method or member is reported as IntroException.
 */
using System.Reflection;

using System;

namespace GalviRen
{
    public static class Intro
    {
        /// <summary>
        /// It compiles with a warning rather than an error; the single argument becomes a
        /// one-element array for MethodText.
        /// </summary>
        [Obsolete("use MethodText", false)]
        public static string Method(string name, object cls, object arg)
        {
            return MethodText(name, cls, new object[] { arg });
        }

        /// <summary>
        /// Provede metodu přes introspekci a vrafí výsledek jako string.
        /// </summary>
        /// <param name="name">Název metody. Tj. Jméno metody a v závorkách argumenty. Např. IsIn(a,b,c). Lze použít i zkracovací tvary: IsIn(a), IsIn(a,b), IsIn(a,b,c,d,e,f,g,h,...,z).</param>
        /// <param name="cls">Objekt na kterém se metoda volá.</param>
        /// <param name="arg">Argumenty metody. Maximálně 26.</param>
        public static string MethodText(string name, object cls, params object[] arg)
        {
            // Null is returned both when the method itself returns null and when it is void, since
            // Invoke yields null for void methods.
            string res = null;
            object obj = MethodObject(name, cls, arg);
            if (obj != null)
                res = obj.ToString();
            return res;
        }

        /// <summary>
        /// Provede metodu přes introspekci a vrafí výsledek jako object.
        /// </summary>
        /// <param name="name">Název metody. Tj. Jméno metody a v závorkách argumenty. Např. IsIn(a,b,c). Lze použít i zkracovací tvary: IsIn(a), IsIn(a,b), IsIn(a,b,c,d,e,f,g,h,...,z).</param>
        /// <param name="cls">Objekt na kterém se metoda volá.</param>
        /// <param name="args">Argumenty metody. Maximálně 26.</param>
        [HasTest("T2")]
        public static object MethodObject(string name, object cls, params object[] args)
        {
            // The method is looked up on the runtime type of cls, so an instance is required even
            // to find it.
            if (cls == null)
                throw new ArgumentNullException("cls", "Object cannot be null.");

            Type type = cls.GetType();
            // Only instance methods are found. A name with several overloads makes GetMethod throw
            // AmbiguousMatchException instead of picking one.
            MethodInfo minfo = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic); //GetMethod hledá i v parent class

            //když je to ASP objekt, pak metoda může být v bázové třídě
            if (minfo == null && Strings.Substring_ext(type.ToString().ToUpper(), 0, 3) == "ASP")
            {
                // Private methods declared on a base class are not returned for the derived type.
                // When the upper-cased type name yields "ASP" from Substring_ext(…, 0, 3), the
                // direct base type is probed once, and only one level up.
                minfo = type.BaseType.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }

            if (minfo == null)
                throw new IntroException("Method {0} was not found.", name);

            // The argument array is shaped to the declared parameters. For example, args {a} to a
            // three-parameter method becomes {a, null, null}, and five args to a two-parameter
            // method keep only the first two.
            int count = minfo.GetParameters().Length;
            object[] parsArray = new object[count];
            for (int i = 0; i < parsArray.Length; i++)
                parsArray[i] = i < args.Length ? args[i] : null;
            // An exception thrown inside the invoked method arrives wrapped in
            // TargetInvocationException.
            return minfo.Invoke(cls, parsArray);
        }

        /// <summary>
        /// The lookup is the same as in MethodObject, but the result of the call is discarded and
        /// cls is not checked for null first.
        /// </summary>
        public static void ManipulateMethod(string name, object cls, object data, object currentControl)
        {
            Type type = cls.GetType();
            MethodInfo minfo = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic); //GetMethod hledá i v parent class

            //když je to ASP objekt, pak metoda může být v bázové třídě
            if (minfo == null && Strings.Substring_ext(type.ToString().ToUpper(), 0, 3) == "ASP")
            {
                minfo = type.BaseType.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }

            if (minfo == null)
                throw new IntroException("Metoda {0} objektu {1} neexistuje.", name, cls);

            // The target must accept exactly these two values. A wrong count or type surfaces as
            // the two exceptions caught below, rewrapped with the method name and object in the
            // message.
            object[] parsArray = new object[] { data, currentControl };
            try
            {
                minfo.Invoke(cls, parsArray);
            }
            catch (ArgumentException ex)
            {
                throw new IntroException(string.Format("Metoda {0} objektu {1} má chybné agrumenty. {2}", name, cls, ex.Message), ex);
            }
            catch (TargetParameterCountException ex)
            {
                throw new IntroException(string.Format("Metoda {0} objektu {1} má chybný počet argumentů. {2}", name, cls, ex.Message), ex);
            }
        }

        [HasTest("T1")]
        public static string Property(string name, object o)
        {
            // Because the default mode throws when the path is not found, a null here means the
            // path resolved to a null value.
            object res = PropertyObject(name, o);
            if (res != null)
                return res.ToString();
            return null;
        }

        public static object PropertyObject(string name, object o)
        {
            return PropertyObject(name, o, NotFoundMode.ThrowException);
        }

        public static object PropertyObject(string name, object o, NotFoundMode nfMode)
        {
            if (o == null)
                throw new ArgumentNullException("o", "Object cannot be null.");

            // Bracketed segments become their own dot-separated segments. For example, "a.b[3].c"
            // becomes "a.b.[3].c" and splits into a, b, [3], c. For a leading "[3].x", the added
            // leading dot is removed again.
            string name2 = name.Replace("[", ".[");
            if (name2.StartsWith(".["))
                name2 = Strings.RemovePrefix(name2, ".", Case.Insenzitive);

            string[] pole = name2.Split('.');
            bool nalezeno = true;
            foreach (string item in pole)
            {
                // A null reached before a segment counts as not found. A null produced by the last
                // segment ends the loop normally and is returned.
                if (o == null)
                {
                    nalezeno = false;
                    break;
                }

                if (item.StartsWith("[") && item.EndsWith("]"))
                {
                    PropertyInfo iteminfo;
                    try
                    {
                        // GetProperty("Item") throws AmbiguousMatchException when the type
                        // declares several Item indexers. The key text then decides between them.
                        iteminfo = o.GetType().GetProperty("Item");
                    }
                    catch (AmbiguousMatchException)
                    {
                        iteminfo = GetIndexer(o.GetType(), item);
                    }
                    // Individual entities may hide "Item"
                    if (iteminfo != null)
                    {
                        ParameterInfo[] paramInfo = iteminfo.GetIndexParameters();
                        // If no indexer exists or it takes other than one parameter, the segment
                        // is passed over and o stays unchanged.
                        if (paramInfo.Length == 1)
                        {
                            bool argOk = false; // pokud parameter je string nebo int, pak ok.
                            // Only the brackets are removed, so "[12]" gives the string "12", and
                            // a string indexer receives it as is.
                            object arg = Strings.RemoveSuffix(Strings.RemovePrefix(item, "[", Case.Insenzitive), "]", Case.Insenzitive);

                            if (paramInfo[0].ParameterType == typeof(string))
                            {
                                argOk = true;
                            }
                            else if (paramInfo[0].ParameterType == typeof(int))
                            {
                                // int.MinValue is the parse-failure marker, so a key that really
                                // is int.MinValue is rejected too. The long and decimal branches
                                // use the same rule with their MinValue.
                                arg = Conv.ToInt(arg, int.MinValue);
                                if ((int)arg != int.MinValue)
                                    argOk = true;
                            }
                            else if (paramInfo[0].ParameterType == typeof(long))
                            {
                                arg = Conv.ToLong(arg, long.MinValue);
                                if ((long)arg != long.MinValue)
                                    argOk = true;
                            }
                            else if (paramInfo[0].ParameterType == typeof(decimal))
                            {
                                arg = Conv.ToDec(arg, decimal.MinValue);
                                if ((decimal)arg != decimal.MinValue)
                                    argOk = true;
                            }
                            else if (paramInfo[0].ParameterType == typeof(object))
                            {
                                argOk = true;
                            }

                            if (argOk)
                            {
                                try
                                {
                                    // Any exception from the indexer getter is turned into "not
                                    // found" instead of propagating.
                                    o = iteminfo.GetValue(o, new object[] { arg });
                                }
                                catch (TargetInvocationException)
                                {
                                    nalezeno = false;
                                }
                            }
                            else
                            {
                                nalezeno = false;
                            }
                        }
                    }
                }
                else
                {
                    // A named segment tries an instance property first, then an instance field,
                    // public or not.
                    PropertyInfo pinfo = o.GetType().GetProperty(item, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (pinfo != null)
                    {
                        o = pinfo.GetValue(o, null);
                    }
                    else
                    {
                        FieldInfo finfo = o.GetType().GetField(item, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        if (finfo != null)
                        {
                            o = finfo.GetValue(o);
                        }
                        else
                        {
                            nalezeno = false;
                        }
                    }
                }
                if (!nalezeno)
                    break;
            }

            if (!nalezeno)
            {
                // In ReturnNull mode, a missing path and a path whose value is null give the same
                // result.
                if (nfMode == NotFoundMode.ReturnNull)
                    return null;

                // The reported type is that of the last object reached, or null if the walk
                // stopped on a null.
                throw new IntroException("Vlastnost {0} objektu {1} neexistuje nebo je tato vlastnost neveřejná.", name, o != null ? o.GetType() : null);
            }

            return o;
        }

        private static PropertyInfo GetIndexer(Type type, string item)
        {
            // The brackets are stripped. A key that parses as int, e.g. "[5]", prefers Item(int).
            // Otherwise, or when no Item(int) exists, Item(string) is used.
            string key = item.Substring(1, item.Length - 2);
            int n;
            PropertyInfo p = null;
            if (int.TryParse(key, out n))
                p = type.GetProperty("Item", new Type[] { typeof(int) });
            return p ?? type.GetProperty("Item", new Type[] { typeof(string) });
        }


        /// <summary>
        /// The path is split on dots only, so indexer segments are not supported here. Every
        /// segment but the last is read, and the last is assigned.
        /// </summary>
        static public void PropertySet(string name, object o, object value)
        {
            string[] pole = name.Split('.');
            bool nalezeno = true;
            for (int i = 0; i < pole.Length; i++)
            {
                string item = pole[i];
                if (o == null)
                {
                    nalezeno = false;
                    break;
                }
                PropertyInfo pinfo = o.GetType().GetProperty(item, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (pinfo != null)
                {
                    if (i == pole.Length - 1)
                    {
                        // The last segment is set as a property with no index arguments. Earlier
                        // segments only move o forward.
                        pinfo.SetValue(o, value, null);
                    }
                    else
                    {
                        o = pinfo.GetValue(o, null);
                    }
                }
                else
                {
                    FieldInfo finfo = o.GetType().GetField(item, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (finfo != null)
                    {
                        if (i == pole.Length - 1)
                        {
                            finfo.SetValue(o, value);
                        }
                        else
                        {
                            o = finfo.GetValue(o);
                        }
                    }
                    else
                    {
                        nalezeno = false;
                        break;
                    }
                }
            }
            // A missing member or a null intermediate raises the exception only after the loop
            // stops.
            if (!nalezeno)
                throw new IntroException("Vlastnost {0} objektu {1} neexistuje nebo je tato vlastnost neveřejná.", name, o != null ? o.GetType() : null);
        }
    }
}
