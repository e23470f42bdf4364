/*
 * Message kinds exchanged with plugins, backed by int and numbered implicitly from zero in
 * declaration order.
 */
namespace SharpAccessory.GenericBusinessClient.Plugging
{
    /// <summary>
    /// Inserting or reordering members shifts the numbers of every member after the change.
    /// </summary>
    public enum PluginMessages : int
    {
        ActivateCallback,
        ActivePlugin,

        BannerBackColor,
        BroadcastContext,

        Control,
        CreateSnapshot,

        Exit,

        FindPlugin,
        FindPlugins,

        GiveFeedback,

        Hide,
        HomepageInfo,
        Homepages,

        InitializeProperties,

        Load,

        PreviewCmdKey,
        ProcessCmdKey,
        ProgramClosing,

        Ready,
        Release,
        Resize,

        Scale,
        Show,
        ShowNotification,
        ShowPlugin,

        Text,
        TextChanged,
        ToolBarRenderer,
        ToolButtons
    }
}
