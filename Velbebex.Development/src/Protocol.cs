/// <summary>
/// An array type with a given number of dimensions.
/// </summary>
internal sealed class MultiDimArrayType : ElementTypeBase {
    /// <summary>
    /// The number of dimensions of the array.
    /// </summary>
    private int rank;
    /// <summary>
    /// Built on first use by GetRankSuffix and kept afterwards. Rank is set only in the
    /// constructor, so the cache stays valid.
    /// </summary>
    private string rankSuffix;

    /// <summary>
    /// The number of dimensions of the array.
    /// </summary>
    public int Rank => rank;

    /// <summary>
    /// The kind of this type specification.
    /// </summary>
    public override TypeKind Kind => TypeKind.Array;

    /// <summary>
    /// Always true for this type specification.
    /// </summary>
    public override bool IsByRef => true;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public MultiDimArrayType(TypeSpec element, int rank) : base(element) => this.rank = rank;

    /// <summary>
    /// The element name followed by the rank brackets.
    /// </summary>
    public override string Name => string.Concat(base.Name, GetRankSuffix());

    /// <summary>
    /// Builds and caches the bracket suffix, with one comma between each two dimensions.
    /// </summary>
    /// <returns>The bracket suffix of the array.</returns>
    private string GetRankSuffix() {
        System.Text.StringBuilder builder;
        // A null suffix means it has not been built yet.
        int index; bool hasNext; bool missing = rankSuffix == null;
        if (missing) {
            builder = new System.Text.StringBuilder();
            builder.Append("[");
            for (index = 0; index < rank; index++) {
                // One comma goes between each two dimensions. Rank 3 gives "[,,]", while rank 1
                // and rank 0 both give "[]".
                hasNext = index < (rank - 1);
                if (hasNext) {
                    builder.Append(",");
                }
            }
            builder.Append("]");
            // Later calls return this cached string without rebuilding it.
            rankSuffix = builder.ToString();
        }
        return rankSuffix;
    }
}

/// <summary>
/// A type referenced by name, with an attached payload and index.
/// </summary>
internal class NamedTypeRef : TypeSpec {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private object payload;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int index;

    /// <summary>
    /// The value attached to the type.
    /// </summary>
    public object Payload { get => payload; set => payload = value; }

    /// <summary>
    /// The index attached to the type.
    /// </summary>
    public int Index { get => index; set => index = value; }

    /// <summary>
    /// The kind of this type specification.
    /// </summary>
    public override TypeKind Kind => TypeKind.Named;

    /// <summary>
    /// Always true for this type specification.
    /// </summary>
    public override bool IsGenericInstance => true;

    /// <summary>
    /// Default internal constructor.
    /// </summary>
    /// <param name="name">The value forwarded to the base constructor.</param>
    public NamedTypeRef(string name) : base(name) {}
}

internal sealed partial class GenericTypeInstance : ElementTypeBase {
    /// <summary>
    /// Holds the formatted argument text used by FormatArguments.
    /// </summary>
    private string argumentText;

    /// <summary>
    /// Null and an empty array both count as having no arguments, as HasArguments shows.
    /// </summary>
    public TypeSpec[] Arguments;

    public override TypeKind Kind => TypeKind.GenericInstance;

    /// <summary>
    /// Always true for this type specification.
    /// </summary>
    public override bool IsPinned => true;

    /// <summary>
    /// Whether or not any generic arguments are set.
    /// </summary>
    public bool HasArguments => (Arguments != null ? 0 : 1) == 0 && Arguments.Length > 0;

    /// <summary>
    /// The arguments are not set here. Callers assign Arguments after construction.
    /// </summary>
    public GenericTypeInstance(TypeSpec element) : base(element) {}

    /// <summary>
    /// The element name followed by the generic arguments.
    /// </summary>
    public override string Name => string.Concat(base.Name, FormatArguments());
}

internal sealed class ByRefType : ElementTypeBase {
    public override TypeKind Kind => TypeKind.ByRef;

    /// <summary>
    /// Always true for this type specification.
    /// </summary>
    public override bool IsValueType => true;

    /// <summary>
    /// The name is the element name with "&amp;" appended, for example "Int32&amp;".
    /// </summary>
    public ByRefType(TypeSpec element) : base(element) {}

    public override string Name => string.Concat(base.Name, "&");
}

internal sealed class PointerType : ElementTypeBase {
    /// <summary>
    /// The name is the element name with "*" appended, for example "Int32*".
    /// </summary>
    public PointerType(TypeSpec element) : base(element) {}

    public override TypeKind Kind => TypeKind.Pointer;

    /// <summary>
    /// Always true for this type specification.
    /// </summary>
    public override bool IsArray => true;

    /// <summary>
    /// Wrappers can nest. A pointer to a by-ref type gives "Int32&amp;*", because each layer
    /// appends to its element's name.
    /// </summary>
    public override string Name => string.Concat(base.Name, "*");
}

/// <summary>
/// Base for type specifications that wrap an element type.
/// </summary>
internal abstract class ElementTypeBase : TypeSpec {
    /// <summary>
    /// The element may be null. In that case Name and Scope are null too, but setting Scope throws.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private TypeSpec element;

    /// <summary>
    /// The wrapped element type.
    /// </summary>
#pragma warning disable
    public TypeSpec Element { get => element; set => element = value; }
#pragma warning restore

    /// <summary>
    /// The name of the element type.
    /// </summary>
#pragma warning disable
    public override string Name => ((TypeBase)Element)?.Name;
#pragma warning restore

    /// <summary>
    /// Always true for this type specification.
    /// </summary>
    public override bool IsSentinel => true;

    /// <summary>
    /// The name, followed by the assembly name when a scope is set.
    /// </summary>
#pragma warning disable
    public override string FullName => ((Scope != null ? 0 : 1) == 0) ?
    string.Concat(((TypeBase)this).Name, ", ", Scope.AssemblyName) :
            ((TypeBase)this).Name;

    /// <summary>
    /// The scope of the element type.
    /// </summary>
    public override AssemblyRef Scope { get => Element?.Scope; set => Element.Scope = value; }
#pragma warning restore

    /// <summary>
    /// Internal storage method.
    /// </summary>
    internal ElementTypeBase(TypeSpec element) { Element = element; }
}

/// <summary>
/// A type referenced by a numeric value.
/// </summary>
internal class IndexedTypeRef : TypeSpec {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int indexValue;

    /// <summary>
    /// The numeric value of the reference.
    /// </summary>
    public int Value { get => indexValue; set => indexValue = value; }

    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="value">The numeric value of the reference.</param>
    public IndexedTypeRef(int value) => Value = value;

    /// <summary>
    /// Always true for this type specification.
    /// </summary>
    public override bool IsFunctionPointer => true;
}
