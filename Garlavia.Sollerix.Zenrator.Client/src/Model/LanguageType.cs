namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    /// <summary>
    /// Enumerated language text values supported for use
    /// </summary>
    public enum LanguageType
    {
        /// <summary>
        /// Numbering starts at 1, so a zero value matches no language.
        /// </summary>
        English = 1,
        Spanish,
        French,
        German,
        Italian,
        Portuguese,
        Chinese,
        Russian,
        Japanese
    }
}
