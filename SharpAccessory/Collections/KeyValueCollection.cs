using System;

namespace SharpAccessory.Collections
{
    /// <summary>
    /// Represents a changeable, ordered collection of key value pairs.
    /// </summary>
    [Serializable]
    public class KeyValueCollection : Collection<KeyValuePair>
    {
    }
}
