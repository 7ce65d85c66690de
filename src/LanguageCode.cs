using System.Globalization;

/// <summary>
/// The device's language as a two-letter code, from the current UI culture.
/// </summary>
public class LanguageCode {

    public string GetLanguageCode() {
        return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
    }
}
