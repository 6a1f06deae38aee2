/*
 * Describes a type by name, an optional owning assembly and type arguments; the kind predicates
 * return false or the default kind unless a subclass overrides them. FullName is built on first
 * read and cached, and FormatArguments renders an argument list in nested brackets.
 */
using System.Text;

internal class TypeSpec : TypeBase {
    private AssemblyRef scope;
    private string fullName;
    public TypeSpec[] TypeArguments;

    public virtual TypeKind Kind {
        get {
            return default(TypeKind);
        }
    }

    public bool HasTypeArguments {
        get {
            return TypeArguments != null && TypeArguments.Length != 0;
        }
    }

    public virtual bool IsSentinel {
        get {
            return false;
        }
    }

    public virtual bool IsByRef {
        get {
            return false;
        }
    }

    public virtual bool IsPinned {
        get {
            return false;
        }
    }

    public virtual bool IsValueType {
        get {
            return false;
        }
    }

    public virtual bool IsGenericInstance {
        get {
            return false;
        }
    }

    public virtual bool IsArray {
        get {
            return false;
        }
    }

    public virtual bool IsFunctionPointer {
        get {
            return false;
        }
    }

    public virtual AssemblyRef Scope {
        get {
            return scope;
        }
        set {
            scope = value;
        }
    }

    public override string Name {
        get {
            return base.Name;
        }
    }

    public virtual string FullName {
        get {
            // The cache is filled once and never cleared, so a Scope or name change after the
            // first read does not show; for example, name Ns.T with assembly Lib gives "Ns.T,
            // Lib".
            if (fullName == null) {
                if (Scope == null) {
                    fullName = base.Name;
                } else {
                    fullName = string.Concat(base.Name, ", ", Scope.AssemblyName);
                }
            }
            return fullName;
        }
    }

    public TypeSpec() {
    }

    public TypeSpec(string name) : base(name) {
    }

    /// <summary>
    /// Puts each argument's FullName in its own brackets, separates them with commas and wraps the
    /// whole list in an outer pair: arguments A and B give "[[A],[B]]", a null entry gives an empty
    /// "[]" inside, and an empty array gives just "[]".
    /// </summary>
    protected string FormatArguments(TypeSpec[] arguments) {
        StringBuilder builder = new StringBuilder();
        builder.Append("[");
        for (int i = 0; i < arguments.Length; i++) {
            TypeSpec argument = arguments[i];
            if (i > 0) {
                builder.Append(",");
            }
            builder.Append("[");
            if (argument != null) {
                builder.Append(argument.FullName);
            }
            builder.Append("]");
        }
        builder.Append("]");
        return builder.ToString();
    }
}
