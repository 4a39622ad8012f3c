using System;
using System.IO;
using System.Reflection;

namespace PSTRepairWizard.Tests
{
    /// <summary>
    /// The sample files beside the project, and the window's own members by name.
    /// </summary>
    static class TestSupport
    {
        public static string Sample(string name)
        {
            string path = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../shared/samples", name));
            // The program takes paths apart at backslashes, as its dialogs give them.
            return path.Replace('/', '\\');
        }

        public static object Call(object target, string method, params object[] arguments)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public static T Field<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }
    }
}
