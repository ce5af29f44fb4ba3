/// <summary>
/// Declares an attribute that only stores four settings, each with a default, for tools that read
/// them from metadata; nothing in this code acts on them. AllowMultiple lets one target carry
/// several instances, such as one per Feature string, and Inherited = false keeps them off derived
/// classes.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Assembly | System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Enum | System.AttributeTargets.Method | System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.Event | System.AttributeTargets.Interface | System.AttributeTargets.Parameter | System.AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
public sealed class ObfuscationAttribute : System.Attribute {
    /// <summary>
    /// Defaults to true, so the settings also reach the target's members unless a use sets
    /// ApplyToMembers = false.
    /// </summary>
    private bool m_applyToMembers = true;
    private bool m_exclude = true;
    private string m_feature = "all";
    private bool m_strip = true;

    public bool ApplyToMembers {
        get {
            return m_applyToMembers;
        }
        set {
            m_applyToMembers = value;
        }
    }

    public bool Exclude {
        get {
            return m_exclude;
        }
        set {
            m_exclude = value;
        }
    }

    public string Feature {
        get {
            return m_feature;
        }
        set {
            m_feature = value;
        }
    }

    public bool StripAfterObfuscation {
        get {
            return m_strip;
        }
        set {
            m_strip = value;
        }
    }

    public ObfuscationAttribute() {
    }
}
