/*
 * An attribute that only stores four settable values in private fields and returns them unchanged.
 * It has no behaviour of its own, so anything that acts on it must read these values through
 * reflection.
 */
using System;

/// <summary>
/// AllowMultiple lets several instances, for example with different Feature values, sit on one
/// target, and Inherited = false keeps them from applying to derived classes.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, Inherited = false, AllowMultiple = true)]
public sealed class ObfuscationAttribute : Attribute
{
	private bool m_applyToMembers;
	private bool m_exclude;
	private string m_feature;
	private bool m_strip;

	public bool ApplyToMembers { get { return m_applyToMembers; } set { m_applyToMembers = value; } }

	public bool Exclude { get { return m_exclude; } set { m_exclude = value; } }

	public string Feature { get { return m_feature; } set { m_feature = value; } }

	public bool StripAfterObfuscation { get { return m_strip; } set { m_strip = value; } }
}
