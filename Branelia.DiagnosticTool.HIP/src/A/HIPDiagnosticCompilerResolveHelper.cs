/*
 * Hooks the current AppDomain's assembly and resource resolve events once, from a static
 * constructor that the empty Init method triggers, and loads an assembly stored as a manifest
 * resource of the executing assembly. The constructor and both handlers derive the same resource
 * name from the executing assembly's simple name plus two ampersands. Assembly requests whose name
 * starts with that name are served from the embedded bytes. Resource requests are answered by the
 * assembly loaded at startup if it lists the resource.
 */
using System;
using System.Reflection;

namespace A {
    class HIPDiagnosticCompilerResolveHelper {
        private static readonly Assembly resourceAssembly;//Static so that only be created once
        static HIPDiagnosticCompilerResolveHelper() {
            // The handlers are registered before the Assembly.Load below, so that loading by the
            // embedded name can be answered by CurrentDomain_AssemblyResolve.
            AppDomain.CurrentDomain.ResourceResolve += CurrentDomain_ResourceResolve;
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

            var assembly = Assembly.GetExecutingAssembly();
            var name = GetEmbedName(assembly);

            resourceAssembly = Assembly.Load(name);
        }

        /// <summary>
        /// Empty method, so that the class constructor can be called externally
        /// </summary>
        internal static void Init() { }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args) {
            var assembly = Assembly.GetExecutingAssembly();
            var name = GetEmbedName(assembly);

            //Check if the embedded assembly is requested
            if (args.Name.StartsWith(name)) {
                var stream = assembly.GetManifestResourceStream(name);
                var bytes = stream.ReadToEnd(97);

                return Assembly.Load(bytes);
            }

            return null;
        }

        private static string GetEmbedName(Assembly assembly) {
            var fullName = assembly.FullName;
            var commaIndex = fullName.IndexOf(',');

            if (commaIndex >= 0) {
                fullName = fullName.Substring(0, commaIndex);
            }

            return fullName + '&' + '&';
        }

        private static Assembly CurrentDomain_ResourceResolve(object sender, ResolveEventArgs args) {
            // Returns null until the static constructor has set resourceAssembly, and whenever the
            // name is not listed, which leaves the request unresolved.
            if (resourceAssembly == null)
                return null;

            //Find if resource exists in external assembly
            foreach (var name in resourceAssembly.GetManifestResourceNames()) {
                if (name == args.Name)
                    return resourceAssembly;
            }

            return null;
        }
    }
}
