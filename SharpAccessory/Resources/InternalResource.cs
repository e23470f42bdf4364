/*
 * Names the embedded text file of each language member for EmbeddedResourceLoader.
 */
namespace SharpAccessory.Resources
{
    enum InternalResource
    {
        [EmbeddedResource("English.txt")]
        English,

        [EmbeddedResource("German.txt")]
        German
    }
}
