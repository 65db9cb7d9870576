// Stand-in for the Odin Inspector layout attributes (groups, titles, labels): inspector markup, no effect at run time.
using System;

namespace Sirenix.OdinInspector
{
    public class FoldoutGroupAttribute : Attribute
    {
        /// <summary>
        /// The group name is dropped here, while Odin's group attributes keep it as the group's ID.
        /// </summary>
        public FoldoutGroupAttribute(string groupName)
        {
        }
    }

    public class HorizontalGroupAttribute : Attribute
    {
        public HorizontalGroupAttribute(string group, float width = 0)
        {
            Width = width;
        }

        public float Width { get; set; }
        public float MinWidth { get; set; }
    }

    public class VerticalGroupAttribute : Attribute
    {
        public VerticalGroupAttribute(string groupId)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ShowIfGroupAttribute : Attribute
    {
        public ShowIfGroupAttribute(string path, bool animate = true)
        {
        }

        public string MemberName { get; set; }
        public object Value { get; set; }
    }

    public class TitleAttribute : Attribute
    {
        /// <summary>
        /// Only HorizontalLine is kept; title, subtitle, alignment and bold are dropped, unlike
        /// Odin, which stores them all on the attribute.
        /// </summary>
        public TitleAttribute(string title, string subtitle = null, TitleAlignments titleAlignment = TitleAlignments.Left, bool horizontalLine = true, bool bold = true)
        {
            HorizontalLine = horizontalLine;
        }

        public bool HorizontalLine { get; set; }
    }

    public class IndentAttribute : Attribute
    {
        public IndentAttribute(int indentLevel = 1)
        {
        }
    }

    public class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute(float order)
        {
        }
    }

    public class PropertySpaceAttribute : Attribute
    {
    }

    public class HideMonoScriptAttribute : Attribute
    {
    }

    public class HideLabelAttribute : Attribute
    {
    }

    public class LabelTextAttribute : Attribute
    {
        public LabelTextAttribute(string text)
        {
        }
    }

    public class LabelWidthAttribute : Attribute
    {
        public LabelWidthAttribute(float width)
        {
        }
    }

    public class SuffixLabelAttribute : Attribute
    {
        public SuffixLabelAttribute(string label, bool overlay = false)
        {
        }
    }

    public class GUIColorAttribute : Attribute
    {
        public GUIColorAttribute(float r, float g, float b, float a = 1f)
        {
        }

        public GUIColorAttribute(string getColor)
        {
        }
    }

    public class InlinePropertyAttribute : Attribute
    {
    }
}
