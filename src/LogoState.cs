/// <summary>
/// Logo display states passed to the pre-game panel's Show_Logo.
/// </summary>
public enum LogoState
{
	Show,
	Half,
	Hide
}
