/*
 * Reflection helpers that copy, read, write and reset object properties by name, run one method on
 * every concrete class of a namespace, find the assembly holding a namespace and report assembly
 * versions. CopiarPropriedades, limparPropriedades and the getters swallow per-property reflection
 * errors, so a property that cannot be handled is skipped or yields null instead of stopping the
 * call. The typed getters all go through obterValorPropriedade and then a Convert call.
 * limparPropriedades gets each new value from obterValorDefeitoObjecto. CopiarAttribute lets a
 * source property opt out of CopiarPropriedades.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using System.Text;

namespace LanvoLor.BusinessLogic.Generic
{
    /// <summary>
    /// Every member is static, so the public constructor is never needed to use these helpers.
    /// </summary>
    public class ClReflection
    {
        #region Construtor
        public ClReflection()
        {
        }
        #endregion
        #region Métodos Auxiliares

        public static void CopiarPropriedades(object prmObjectoOrigem, object prmObjectoDestino)
        {
            // Public instance properties only, with case-sensitive names and no static properties.
            CopiarPropriedades(prmObjectoOrigem, prmObjectoDestino, false, false, false); 
        }

        public static void CopiarPropriedades(object prmObjectoOrigem, object prmObjectoDestino, bool prmCopiarPropriedadesPrivadas)
        {
            CopiarPropriedades(prmObjectoOrigem, prmObjectoDestino, prmCopiarPropriedadesPrivadas, false, false);
        }

        /// <summary>
        /// Copiar as propriedades do objecto de origem para o objecto de destino
        /// </summary>
        /// <param name="prmObjectoOrigem">Objecto de origem</param>
        /// <param name="prmObjectoDestino">Objecto de destino</param>
        public static void CopiarPropriedades(object prmObjectoOrigem, object prmObjectoDestino, bool prmCopiarPropriedadesPrivadas, bool prmIgnorarCase, bool prmIncluirEstaticas)
        {
            // If either object is null, nothing is copied and no exception is raised.
            if (prmObjectoOrigem != null & prmObjectoDestino != null)
            {
                BindingFlags tmpFlags;

                // These flags choose which source properties are read; a second set below chooses
                // how the matching destination property is found.
                tmpFlags = prmCopiarPropriedadesPrivadas == true ? BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic : BindingFlags.Public |
                    BindingFlags.Instance;

                if (prmIncluirEstaticas == true)
                {
                    // FlattenHierarchy adds public and protected static properties declared on
                    // base classes.
                    tmpFlags |= BindingFlags.Static | BindingFlags.FlattenHierarchy;
                }

                foreach (PropertyInfo tmpProp in prmObjectoOrigem.GetType().GetProperties(tmpFlags))
                {
                    // Write-only source properties are skipped here because there is no value to
                    // read.
                    if (tmpProp.IsSpecialName == false && tmpProp.CanRead == true)
                    {
                        try
                        {
                            BindingFlags tmpFlags2;

                            tmpFlags2 = BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty;

                            if (prmCopiarPropriedadesPrivadas == true)
                            {
                                tmpFlags2 |= BindingFlags.NonPublic;
                            }

                            if (prmIgnorarCase == true)
                            {
                                // IgnoreCase affects only the destination lookup, so a source
                                // property "Nome" can fill a destination property "nome".
                                tmpFlags2 |= BindingFlags.IgnoreCase;
                            }

                            if (prmIncluirEstaticas == true)
                            {
                                tmpFlags2 |= BindingFlags.Static | BindingFlags.FlattenHierarchy;
                            }

                            // The destination property is found by the source property's name and
                            // type, with an empty index type list, so only non-indexed properties
                            // match; a same-named property of another type is not used.
                            PropertyInfo tmpPropDestino = prmObjectoDestino.GetType().GetProperty(tmpProp.Name, tmpFlags2, null, tmpProp.PropertyType, new Type[] { }, null);

                            if (tmpPropDestino != null && tmpPropDestino.CanWrite == true)
                            {
                                Object[] tmpCopiarPropriedade = tmpProp.GetCustomAttributes(typeof(CopiarAttribute), false);

                                bool tmpCopiar = true;

                                // AllowMultiple is false on CopiarAttribute, so there is at most
                                // one; without it the property is copied, and only [Copiar(false)]
                                // on the source property stops it.
                                if (tmpCopiarPropriedade.Length == 1)
                                {
                                    tmpCopiar = ((CopiarAttribute)tmpCopiarPropriedade[0]).Copiar;
                                }

                                if (tmpCopiar == true)
                                {
                                    // The value is assigned as returned by the getter, with no
                                    // cloning, so for reference types both objects end up holding
                                    // whatever object the getter returned.
                                    Object tmpValorOrigem = tmpProp.GetValue(prmObjectoOrigem, null);

                                    tmpPropDestino.SetValue(prmObjectoDestino, tmpValorOrigem, null);
                                }
                            }
                        }
                        catch
                        {
                            // Nota: banal, nem todos as propriedades podem ser passadas entre formulários.
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets a public property by name and skips it silently when no property matches or the set
        /// fails.
        /// </summary>
        public static void alterarValorPropriedade(object prmInstancia, string prmPropriedade, object prmValor)
        {
            try
            {
                // The lookup uses the runtime type of prmValor as the property type, so a property
                // declared with another type may not be found and is then left unchanged. A null
                // prmValor or prmInstancia throws here, and the catch below swallows it.
                PropertyInfo tmpPropriedade = prmInstancia.GetType().GetProperty(prmPropriedade, prmValor.GetType());

                if (tmpPropriedade != null && tmpPropriedade.IsSpecialName == false && tmpPropriedade.CanWrite == true)
                {
                    tmpPropriedade.SetValue(prmInstancia, prmValor, null);
                }
            }
            catch { }
        }

        /// <summary>
        /// Reads a public property by name and returns null when the instance is null, the property
        /// is missing or write-only, or the getter throws.
        /// </summary>
        public static object obterValorPropriedade(object prmInstancia, string prmPropriedade)
        {
            object prmValor = null;

            try
            {
                // GetProperty(string) looks at public instance and static properties; an ambiguous
                // name throws and is caught, giving null.
                PropertyInfo tmpPropriedade = prmInstancia.GetType().GetProperty(prmPropriedade);

                if (tmpPropriedade != null && tmpPropriedade.IsSpecialName == false && tmpPropriedade.CanRead == true)
                {
                    prmValor = tmpPropriedade.GetValue(prmInstancia, null);
                }
            }
            catch { }

            return prmValor;
        }


        public static Int16 obterValorPropriedadeShort(object prmInstancia, string prmPropriedade)
        {
            // A null result from obterValorPropriedade becomes 0 here; a value out of Int16 range,
            // such as 40000, or a non-numeric string throws from Convert, and this is not caught.
            return Convert.ToInt16(obterValorPropriedade(prmInstancia, prmPropriedade));
        }

        public static int obterValorPropriedadeInt(object prmInstancia, string prmPropriedade)
        {
            return Convert.ToInt32(obterValorPropriedade(prmInstancia, prmPropriedade));
        }

        public static long obterValorPropriedadeLong(object prmInstancia, string prmPropriedade)
        {
            return Convert.ToInt64(obterValorPropriedade(prmInstancia, prmPropriedade));
        }

        public static float obterValorPropriedadeFloat(object prmInstancia, string prmPropriedade)
        {
            return Convert.ToSingle(obterValorPropriedade(prmInstancia, prmPropriedade));
        }

        public static double obterValorPropriedadeDouble(object prmInstancia, string prmPropriedade)
        {
            return Convert.ToDouble(obterValorPropriedade(prmInstancia, prmPropriedade));
        }


        public static bool obterValorPropriedadeBool(object prmInstancia, string prmPropriedade)
        {
            // Null becomes false; a string other than "True" or "False" (in any case) throws a
            // FormatException.
            return Convert.ToBoolean(obterValorPropriedade(prmInstancia, prmPropriedade));
        }


        public static DateTime obterValorPropriedadeDateTime(object prmInstancia, string prmPropriedade)
        {
            // Null becomes DateTime.MinValue.
            return Convert.ToDateTime(obterValorPropriedade(prmInstancia, prmPropriedade));
        }


        public static String obterValorPropriedadeString(object prmInstancia, string prmPropriedade)
        {
            // Null becomes an empty string, so a missing property cannot be told apart from an
            // empty value.
            return Convert.ToString(obterValorPropriedade(prmInstancia, prmPropriedade));
        }

        /// <summary>
        /// Resets each writable public property to a default based on the runtime type of its
        /// current value.
        /// </summary>
        public static void limparPropriedades(object prmObjecto)
        {
            if (prmObjecto != null)
            {
                // Iterate through all properties of the object.
                foreach (PropertyInfo tmpProp in prmObjecto.GetType().GetProperties())
                {
                    if (tmpProp.IsSpecialName == false && tmpProp.CanWrite == true)
                    {
                        try
                        {
                            // The current value is read first because obterValorDefeitoObjecto
                            // picks the default from the value's runtime type. A property that is
                            // currently null makes that call throw, and the catch leaves it null.
                            // Example: an object-typed property holding the int 5 becomes boxed 0,
                            // and a string "abc" becomes "".
                            Object tmpValor = tmpProp.GetValue(prmObjecto, null);

                            tmpValor = obterValorDefeitoObjecto(tmpValor);

                            tmpProp.SetValue(prmObjecto, tmpValor, null);
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a "cleared" value matching the argument's runtime type; a null argument throws
        /// here because GetType is called on it.
        /// </summary>
        public static Object obterValorDefeitoObjecto(object prmObject)
        {
            Object tmpObjectoActual;

            Type tmpObjectType = prmObject.GetType();

            if (!tmpObjectType.IsValueType)
            {
                // Matching is by the short type name only, so any class named, for example,
                // "Hashtable" gets a new System.Collections.Hashtable. Reference types not listed
                // map to null.
                switch (tmpObjectType.Name)
                {
                    case "String":
                        tmpObjectoActual = String.Empty;
                        break;
                    case "StringBuilder":
                        tmpObjectoActual = new StringBuilder();
                        break;
                    case "ArrayList":
                        tmpObjectoActual = new ArrayList();
                        break;
                    case "Hashtable":
                        tmpObjectoActual = new Hashtable();
                        break;
                   case "DataTable":
                        tmpObjectoActual = new DataTable();
                        break;
                    default:
                        tmpObjectoActual = null;
                        break;
                }
            }
            else
            {
                // For a value type this gives its zero value, for example 0 for int, false for
                // bool and DateTime.MinValue for DateTime.
                tmpObjectoActual = System.Activator.CreateInstance(tmpObjectType);
            }

            return tmpObjectoActual;
        }


        public static void executarMetodoTodasClasses(Assembly prmAssembly, string prmNamespace, string prmMetodo, ArrayList prmParametros)
        {
            executarMetodoTodasClasses(prmAssembly, prmNamespace, prmMetodo, null, prmParametros);
        }

        /// <summary>
        /// For each non-abstract class whose namespace equals prmNamespace exactly, creates an
        /// instance and calls prmMetodo with prmParametrosMetodo; classes in sub-namespaces are not
        /// included.
        /// </summary>
        public static void executarMetodoTodasClasses(Assembly prmAssembly, string prmNamespace, string prmMetodo, ArrayList prmParametrosConstrutor, ArrayList prmParametrosMetodo)
        {
            if (prmAssembly != null)
            {
                foreach (Type t in prmAssembly.GetTypes())
                {
                    if (t.IsClass == true && t.Namespace == prmNamespace && t.IsAbstract == false)
                    {
                        // prmParametrosMetodo must not be null and its items must not be null,
                        // because the items' runtime types are read below. A failure here is
                        // outside any try and stops the whole loop.
                        Object[] tmpParametrosMetodo = (Object[])prmParametrosMetodo.ToArray(typeof(Object));

                        Type[] tipoParametrosMetodo;

                        tipoParametrosMetodo = new Type[tmpParametrosMetodo.Length];

                        for (int i = 0; i < tmpParametrosMetodo.Length; i++)
                        {
                            tipoParametrosMetodo[i] = tmpParametrosMetodo[i].GetType();
                        }


                        MethodInfo tmpMethod = null;

                        try
                        {
                            // The method must be public and take parameters of exactly these
                            // runtime types. A class without it is skipped, and an ambiguous match
                            // is caught and also skipped.
                            tmpMethod = t.GetMethod(prmMetodo, tipoParametrosMetodo);
                        }
                        catch
                        {
                            tmpMethod = null;
                        }

                        if (tmpMethod != null)
                        {
                            Object tmpClasseActual = null;

                            try
                            {
                                // A non-empty constructor list picks a public constructor that
                                // takes those arguments. Otherwise the parameterless constructor
                                // is used, and it may be non-public because of the true argument.
                                if(prmParametrosConstrutor != null && prmParametrosConstrutor.Count > 0)
                                {
                                    Object[] tmpParametrosConstrutor = (Object[])prmParametrosConstrutor.ToArray(typeof(Object));

                                    tmpClasseActual = System.Activator.CreateInstance(t, tmpParametrosConstrutor);
                                }
                                else
                                {
                                    tmpClasseActual = System.Activator.CreateInstance(t, true);
                                }

                                if (tmpClasseActual != null)
                                {
                                    // The call goes through InvokeMember by name with the same
                                    // argument array. Any failure in construction or in the call
                                    // is swallowed, and the loop moves on to the next class.
                                    t.InvokeMember(tmpMethod.Name, BindingFlags.InvokeMethod, null, tmpClasseActual, tmpParametrosMetodo);
                                }
                            }
                            catch
                            {
                                // Nota: podemos sempre ter um objecto look&feel (ex. nas familias) que não execute o método.
                            }
                        }
                    }
                }
            }
        }

        public static Assembly obterAssemblyObjecto(object prmObjecto)
        {
            return Assembly.GetAssembly(prmObjecto.GetType());
        }

        /// <summary>
        /// Looks for the namespace first in the assembly that called this method, then in each
        /// assembly it references directly, in reference order. It does not search deeper, and it
        /// returns null when none contains it.
        /// </summary>
        public static Assembly procurarAssembly(string prmNamespace)
        {
            Assembly tmpAssembly = Assembly.GetCallingAssembly();

            bool tmpContem = assemblyContemNamespace(tmpAssembly, prmNamespace);

            if (tmpContem == false)
            {
                AssemblyName[] tmpReferencias = tmpAssembly.GetReferencedAssemblies();

                for (int i = 0; i < tmpReferencias.Length; i++)
                {
                    try
                    {
                        tmpAssembly = Assembly.Load(tmpReferencias[i]);
                    }
                    catch
                    {
                        // An assembly that fails to load becomes null, assemblyContemNamespace
                        // then returns false, and the search goes on to the next reference.
                        tmpAssembly = null;
                    }

                    tmpContem = assemblyContemNamespace(tmpAssembly, prmNamespace);

                    if (tmpContem == true)
                    {
                        break;
                    }
                }
            }

            if (tmpContem == false)
            {
                return null;
            }
            else
            {
                return tmpAssembly;
            }
        }

        public static bool assemblyContemNamespace(Assembly prmAssembly, string prmNamespace)
        {
            bool tmpContem = false;

            // An empty namespace always gives false. A null namespace is not rejected and matches
            // types declared outside any namespace.
            if (prmAssembly != null && prmNamespace != string.Empty)
            {
                // GetTypes is not wrapped in a try, so a load failure here reaches the caller.
                foreach (Type t in prmAssembly.GetTypes())
                {
                    if (t.Namespace == prmNamespace)
                    {
                        tmpContem = true;

                        break;
                    }
                }
            }

            return tmpContem;
        }

        public static void obterVersaoAssembly(string prmNomeAssembly, out string prmVersao, out string prmBuild)
        {
            try
            {
                System.Reflection.AssemblyName tmpAssemblyName = System.Reflection.Assembly.Load(prmNomeAssembly).GetName();

                prmVersao = string.Format("{0}.{1}", tmpAssemblyName.Version.Major, tmpAssemblyName.Version.Minor);
                prmBuild = string.Format("{0}.{1}", tmpAssemblyName.Version.Build, tmpAssemblyName.Version.Revision);
            }
            catch
            {
                // If the load fails or the name is unknown, the fallback reports the assembly that
                // called obterVersaoAssemblyActual, which here is the assembly holding this
                // method, not the one requested.
                obterVersaoAssemblyActual(out prmVersao, out prmBuild);
            }
        }

        public static void obterVersaoAssemblyActual(out string prmVersao, out string prmBuild)
        {
            // GetCallingAssembly is the assembly of whichever method called this one, so the
            // result depends on where it is called from.
            System.Reflection.AssemblyName tmpAssemblyName = System.Reflection.Assembly.GetCallingAssembly().GetName();

            prmVersao = string.Format("{0}.{1}", tmpAssemblyName.Version.Major, tmpAssemblyName.Version.Minor);
            prmBuild = string.Format("{0}.{1}", tmpAssemblyName.Version.Build, tmpAssemblyName.Version.Revision);
        }

        public static void obterVersaoAssemblyObjecto(object prmObjecto, out string prmVersao, out string prmBuild)
        {
            // Both outputs start as "0.0" so that a null object still gives defined values.
            prmVersao = "0.0";
            prmBuild = "0.0";

            if (prmObjecto != null)
            {
                // The version comes from the assembly that defines the object's runtime type.
                System.Reflection.AssemblyName tmpAssemblyName = System.Reflection.Assembly.GetAssembly(prmObjecto.GetType()).GetName();

                prmVersao = string.Format("{0}.{1}", tmpAssemblyName.Version.Major, tmpAssemblyName.Version.Minor);
                prmBuild = string.Format("{0}.{1}", tmpAssemblyName.Version.Build, tmpAssemblyName.Version.Revision);
            }
        }
        #endregion
    }

    /// <summary>
    /// Only valid on properties, at most once each. CopiarPropriedades reads it from the source
    /// property only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class CopiarAttribute : Attribute
    {
        /// <summary>
        /// The false initializer is always overwritten by the constructor, so the value comes from
        /// the attribute argument: [Copiar(false)] excludes the property from copying.
        /// </summary>
        public readonly bool Copiar = false;

        public CopiarAttribute(bool prmCopiar)
        {
            this.Copiar = prmCopiar;
        }
    }
}
