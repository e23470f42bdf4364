/*
 * Names the files embedded in the assembly (two text files, an icon and two PNG images), each tied
 * to its resource name by an attribute.
 */
using SharpAccessory.Resources;

namespace SharpAccessory.GenericBusinessClient.Resources
{
    enum InternalResource
    {
        [EmbeddedResource("English.txt")]
        English,

        [EmbeddedResource("German.txt")]
        German,

        [EmbeddedResource("Icon.ico")]
        Icon,

        [EmbeddedResource("Icon_32.png")]
        Icon_32,

        [EmbeddedResource("Notification.png")]
        Notification
    }
}
