namespace SharpAccessory.Globalization
{
    /// <summary>
    /// Specifies a user-interface language. The names are stored in configuration files.
    /// </summary>
    public enum Language
    {
        English,
        German
    }
}
