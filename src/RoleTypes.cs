/// <summary>
/// The part of the character that a role item changes: a face morph slot, the skin colour or the dress.
/// </summary>
public enum RoleTypes
{
	BiZi,
	Lian,
	XiaBa,
	Yan,
	Zui,
	SkinColor,
	Dress
}
