/// <summary>
/// Declares a sealed, non-inherited attribute that can be applied more than once to assemblies,
/// classes, structs, enums, interfaces, members, parameters and delegates. It holds three boolean
/// flags and a Feature string in plain backing fields.
/// </summary>
[AttributeUsage(AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate | AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public sealed class ObfuscationAttribute : Attribute
{
	private bool m_applyToMembers;

	private bool m_exclude;

	private string m_feature;

	private bool m_strip;

	/// <summary>
	/// Any Boolean Property
	/// </summary>
	public bool ApplyToMembers
	{
		get
		{
			return m_applyToMembers;
		}
		set
		{
			m_applyToMembers = value;
		}
	}

	/// <summary>
	/// Any Boolean Property
	/// </summary>
	public bool Exclude
	{
		get
		{
			return m_exclude;
		}
		set
		{
			m_exclude = value;
		}
	}

	/// <summary>
	/// Any String Property
	/// </summary>
	public string Feature
	{
		get
		{
			return m_feature;
		}
		set
		{
			m_feature = value;
		}
	}

	/// <summary>
	/// Any Boolean Property
	/// </summary>
	public bool StripAfterObfuscation
	{
		get
		{
			return m_strip;
		}
		set
		{
			m_strip = value;
		}
	}

	/// <summary>
	/// All three boolean properties default to true rather than false, so a bare usage turns each
	/// one on; Feature stays null unless it is set.
	/// </summary>
	public ObfuscationAttribute()
	{
		m_applyToMembers = true;
		m_exclude = true;
		m_strip = true;
	}
}
