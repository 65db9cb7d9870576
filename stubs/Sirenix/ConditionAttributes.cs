// Stand-in for the Odin Inspector condition and validation attributes: inspector markup, no effect at run time.
using System;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// Constructors here discard their arguments, where Odin's attributes keep the condition, value
    /// and message as public members to read back.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition, bool animate = true)
        {
        }

        public ShowIfAttribute(string condition, object optionalValue, bool animate = true)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class HideIfAttribute : Attribute
    {
        public HideIfAttribute(string condition, bool animate = true)
        {
        }

        public HideIfAttribute(string condition, object optionalValue, bool animate = true)
        {
        }
    }

    public class DisableIfAttribute : Attribute
    {
        public DisableIfAttribute(string condition)
        {
        }

        public DisableIfAttribute(string condition, object optionalValue)
        {
        }
    }

    public class HideInEditorModeAttribute : Attribute
    {
    }

    public class DisableInInlineEditorsAttribute : Attribute
    {
    }

    public class ReadOnlyAttribute : Attribute
    {
    }

    public class ShowInInspectorAttribute : Attribute
    {
    }

    public class RequiredAttribute : Attribute
    {
    }

    public class ValidateInputAttribute : Attribute
    {
        public ValidateInputAttribute(string condition, string defaultMessage = null, InfoMessageType defaultMessageType = InfoMessageType.Error)
        {
        }

        public ValidateInputAttribute(string condition, InfoMessageType infoMessageType)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InfoBoxAttribute : Attribute
    {
        public InfoBoxAttribute(string message, InfoMessageType infoMessageType)
        {
        }
    }

    public class OnValueChangedAttribute : Attribute
    {
        public OnValueChangedAttribute(string action, bool includeChildren = false)
        {
            IncludeChildren = includeChildren;
        }

        public bool IncludeChildren { get; set; }
    }

    public class OnInspectorGUIAttribute : Attribute
    {
        public OnInspectorGUIAttribute(string action, bool append = true)
        {
        }

        public string AppendMethodName { get; set; }
    }
}
