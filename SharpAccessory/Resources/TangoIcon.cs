namespace SharpAccessory.Resources
{
    /// <summary>
    /// Specifies an icon of the Tango icon set.
    /// </summary>
    public enum TangoIcon
    {
        [EmbeddedResource("ActionInfo16.png")]
        ActionInfo16
    }
}
