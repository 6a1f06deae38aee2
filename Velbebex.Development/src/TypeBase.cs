/// <summary>
/// Base for type descriptions: it has a settable name plus PackedValue, whose top byte is
/// ElementTag and whose low 24 bits are ElementValue; for example, 0x05000010 gives tag 5 and value
/// 16.
/// </summary>
internal class TypeBase {
    private string name;
    public TypeSpec Enclosing;

    public int PackedValue { get; set; }

    public int ElementTag {
        get {
            return PackedValue >> 24;
        }
    }

    public int ElementValue {
        get {
            return PackedValue & 0xFFFFFF;
        }
    }

    public virtual string Name {
        get {
            return name;
        }
        set {
            name = value;
        }
    }

    public TypeBase() {
        name = "";
    }

    public TypeBase(string name) {
        this.name = name;
    }
}
