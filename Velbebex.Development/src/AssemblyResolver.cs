/*
 * Turns type descriptions into runtime Type objects and type handles, and answers assembly-resolve
 * requests for the assembly that holds ModuleMarker. The static constructor hooks the current
 * AppDomain's AssemblyResolve event and caches the manifest module and its handle before any
 * static member runs.
 */
using System;
using System.Reflection;

internal sealed partial class AssemblyResolver {
    private static Module module;
    private static ModuleHandle moduleHandle;

    static AssemblyResolver() {
        AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
        module = typeof(AssemblyResolver).Assembly.ManifestModule;
        moduleHandle = module.ModuleHandle;
    }

    internal static Type ResolveType(TypeSpec spec) {
        // Tries the assembly-qualified name first and then the bare name; if both miss, it throws,
        // except for the name <Module>, which returns null.
        Type type = Type.GetType(spec.FullName);
        if (type == null) {
            type = Type.GetType(spec.Name);
            if (type == null) {
                if (spec.Name != "<Module>") {
                    throw new InvalidOperationException(string.Format("babel e9 {0}", spec.FullName));
                }
            }
        }
        return type;
    }

    internal static Type[] ResolveTypes(TypeSpec[] specs, MemberDescriptor member = null) {
        Type[] types = new Type[specs.Length];
        for (int i = 0; i < specs.Length; i++) {
            types[i] = ResolveType(specs[i], member);
        }
        return types;
    }

    internal static RuntimeTypeHandle[] ToTypeHandles(Type[] types) {
        RuntimeTypeHandle[] handles = new RuntimeTypeHandle[types.Length];
        for (int i = 0; i < types.Length; i++) {
            handles[i] = types[i].TypeHandle;
        }
        return handles;
    }

    private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args) {
        // Only a request whose full name exactly equals this assembly's full name is answered;
        // returning null lets the runtime or other handlers go on searching.
        Assembly assembly = typeof(ModuleMarker).Assembly;
        if (args.Name == assembly.FullName) {
            return assembly;
        }
        return null;
    }
}
