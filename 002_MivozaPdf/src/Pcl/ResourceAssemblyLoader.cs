/*
 * Installs resource- and assembly-resolve handlers for the current AppDomain, then loads an
 * assembly whose name is derived from the executing assembly. That load is answered by
 * ResolveAssembly from a manifest resource. Resource lookups are then answered with the loaded
 * assembly when it holds a resource of the requested name. Calling Initialize is enough to run
 * this setup.
 */
using System.Reflection;
using System;
using System.IO;

namespace Mivoza.Pdf.Pcl
{
    internal class ResourceAssemblyLoader
    {
        private static readonly Assembly ResourceAssembly;

        static ResourceAssemblyLoader()
        {
            // The handlers are attached before Assembly.Load, so the load below can be resolved by
            // ResolveAssembly.
            AppDomain.CurrentDomain.ResourceResolve += new ResolveEventHandler(ResolveResource);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(ResolveAssembly);

            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            string resourceAssemblyName = GetResourceAssemblyName(executingAssembly);
            // While this load runs, ResourceAssembly is still null, so ResolveResource returns
            // null during it.
            ResourceAssembly = Assembly.Load(resourceAssemblyName);
        }

        /// <summary>
        /// Has no body. Calling it makes the runtime run the static constructor first, if it has
        /// not run yet.
        /// </summary>
        internal static void Initialize()
        {
        }

        /// <summary>
        /// Loads the resource assembly embedded in the executing assembly.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">The resolve event data.</param>
        /// <returns>The loaded assembly, or null if the request is not for the resource assembly.</returns>
        private static Assembly ResolveAssembly(object sender, ResolveEventArgs args)
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            string resourceAssemblyName = GetResourceAssemblyName(executingAssembly);

            // Requests whose name starts with the derived name are served, and any other request
            // returns null.
            if (args.Name.StartsWith(resourceAssemblyName))
            {
                Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(resourceAssemblyName);
                // Reads the manifest resource of the same name, passes it with 97L to
                // EmulatorConverter.ShowFunction, and loads the returned bytes as an assembly.
                byte[] resourceBytes = EmulatorConverter.ShowFunction(97L, manifestResourceStream);

                return Assembly.Load(resourceBytes);
            }

            return null;
        }

        /// <summary>
        /// Cuts the full name at its first comma and appends '&amp;'. For example, "Lib,
        /// Culture=neutral" becomes "Lib&amp;".
        /// </summary>
        private static string GetResourceAssemblyName(Assembly assembly)
        {
            string fullName = assembly.FullName;
            int position = fullName.IndexOf(',');
            if (position >= 0)
            {
                fullName = fullName.Substring(0, position);
            }

            return fullName + '&';
        }

        /// <summary>
        /// Returns ResourceAssembly only when one of its manifest resource names exactly matches
        /// the requested name, and null otherwise.
        /// </summary>
        private static Assembly ResolveResource(object sender, ResolveEventArgs args)
        {
            if (ResourceAssembly != null)
            {
                string[] resourceNames = ResourceAssembly.GetManifestResourceNames();
                for (int i = 0; i < resourceNames.Length; i++)
                {
                    if (resourceNames[i] == args.Name)
                    {
                        return ResourceAssembly;
                    }
                }

                return null;
            }
            return ResourceAssembly;
        }
    }
}
