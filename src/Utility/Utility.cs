/*
 * Checks whether a path is compiled into the assembly's WPF resources by listing the keys of its
 * "<assembly name>.g" resource set. ResourceExists lowercases the path before comparing, so
 * callers can pass upper-case file names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace PitBoardManager.Utility
{
    public class Utility
    {
        public static bool ResourceExists(string resourcePath)
        {
            return ResourceExists(Assembly.GetExecutingAssembly(), resourcePath);
        }

        public static bool ResourceExists(Assembly assembly, string resourcePath)
        {
            return GetResourcePaths(assembly).Contains(resourcePath.ToLowerInvariant());
        }

        public static IEnumerable<object> GetResourcePaths(Assembly assembly)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            string resourceName = assembly.GetName().Name + ".g";
            var resourceManager = new ResourceManager(resourceName, assembly);

            // Each call builds a new ResourceManager and walks the keys. The finally block
            // releases the manager when enumeration ends or the enumerator is disposed, as
            // Contains does when it stops early on a match.
            try
            {
                var resourceSet = resourceManager.GetResourceSet(culture, true, true);

                foreach (System.Collections.DictionaryEntry resource in resourceSet)
                {
                    yield return resource.Key;
                }
            }
            finally
            {
                resourceManager.ReleaseAllResources();
            }
        }
    }
}
