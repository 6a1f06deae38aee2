/// <summary>
/// Holds an assembly name that is set once by the constructor and only read afterwards.
/// </summary>
internal class AssemblyRef {
    private string assemblyName;

    public string AssemblyName {
        get {
            return assemblyName;
        }
    }

    public AssemblyRef(string assemblyName) {
        this.assemblyName = assemblyName;
    }
}
