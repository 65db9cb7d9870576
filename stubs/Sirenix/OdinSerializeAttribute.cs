// Stand-in for Odin's serialization marker: inspector/serializer markup, no effect at run time.
using System;

namespace Sirenix.Serialization
{
    public class OdinSerializeAttribute : Attribute
    {
    }
}
