using System;
using System.Linq;
using System.Reflection;

namespace FolderSelect
{
    /// <summary>
    /// Reaches the internal types and members of one loaded assembly by name. Type names are
    /// given below the assembly's namespace, nested types joined by '.'.
    /// </summary>
    public class Reflector
    {
        private const BindingFlags AnyMember = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        private readonly string _namespace;
        private readonly Assembly _assembly;

        public Reflector(string assemblyName)
        {
            _namespace = assemblyName;
            _assembly = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == assemblyName);
        }

        public Type GetType(string typeName)
        {
            return _assembly.GetType(_namespace + "." + typeName.Replace('.', '+'), true);
        }

        public object New(string typeName, params object[] parameters)
        {
            return Activator.CreateInstance(GetType(typeName), AnyMember, null, parameters, null);
        }

        public object Call(object obj, string func, params object[] parameters)
        {
            return CallAs(obj.GetType(), obj, func, parameters);
        }

        public object CallAs(Type type, object obj, string func, params object[] parameters)
        {
            return type.GetMethod(func, AnyMember).Invoke(obj, parameters);
        }

        /// <summary>
        /// As CallAs, with the caller's own array, so out parameters can be read from it after
        /// the call.
        /// </summary>
        public object CallAs2(Type type, object obj, string func, object[] parameters)
        {
            return CallAs(type, obj, func, parameters);
        }

        public object GetEnum(string typeName, string name)
        {
            return GetType(typeName).GetField(name).GetValue(null);
        }
    }
}
