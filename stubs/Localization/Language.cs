// Stand-in for the Localization plug-in (Language / LanguageCode): only the current language; the game's LocM holds the strings.
public enum LanguageCode
{
	EN,
	FR,
	DE,
	ES,
	IT,
	PT,
	RU,
	JA,
	KO,
	ZH
}

public static class Language
{
	static LanguageCode current = LanguageCode.EN;

	public static LanguageCode CurrentLanguage()
	{
		return current;
	}

	public static void SwitchLanguage(LanguageCode code)
	{
		current = code;
	}
}
