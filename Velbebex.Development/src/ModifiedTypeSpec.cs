/// <summary>
/// Describes a modified type with parameter, argument and return specs; IsOptional and IsRequired
/// each set or clear only their own flag in Attributes, leaving any other bits untouched.
/// </summary>
internal class ModifiedTypeSpec : TypeBase {
    public ModifierFlags Attributes;
    public TypeSpec[] Parameters;
    public TypeSpec[] Arguments;
    public TypeSpec ReturnType;

    public bool IsOptional {
        get {
            return (Attributes & ModifierFlags.Optional) == ModifierFlags.Optional;
        }
        set {
            if (value) {
                Attributes |= ModifierFlags.Optional;
            } else {
                Attributes &= ~ModifierFlags.Optional;
            }
        }
    }

    public bool IsRequired {
        get {
            return (Attributes & ModifierFlags.Required) == ModifierFlags.Required;
        }
        set {
            if (value) {
                Attributes |= ModifierFlags.Required;
            } else {
                Attributes &= ~ModifierFlags.Required;
            }
        }
    }

    public ModifiedTypeSpec(string name) : base(name) {
    }
}
