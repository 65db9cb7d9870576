// Stand-in for the Odin Inspector drawer attributes (buttons, lists, sliders, editors): inspector markup, no effect at run time.
using System;

namespace Sirenix.OdinInspector
{
    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute()
        {
        }

        /// <summary>
        /// The name is ignored here, while Odin's ButtonAttribute keeps it for the button's label.
        /// </summary>
        public ButtonAttribute(string name)
        {
        }

        public bool Expanded { get; set; }
        public ButtonStyle Style { get; set; }
    }

    public class InlineButtonAttribute : Attribute
    {
        public InlineButtonAttribute(string action, string label)
        {
        }
    }

    public class InlineEditorAttribute : Attribute
    {
        public InlineEditorAttribute(InlineEditorModes inlineEditorMode = InlineEditorModes.GUIOnly, InlineEditorObjectFieldModes objectFieldMode = InlineEditorObjectFieldModes.Boxed)
        {
        }

        public InlineEditorAttribute(InlineEditorObjectFieldModes objectFieldMode)
        {
        }
    }

    public class ListDrawerSettingsAttribute : Attribute
    {
        public bool Expanded { get; set; }
        public bool HideAddButton { get; set; }
        public bool HideRemoveButton { get; set; }
        public bool DraggableItems { get; set; }
        public bool AlwaysAddDefaultValue { get; set; }
        public bool ShowPaging { get; set; }
        public int NumberOfItemsPerPage { get; set; }
        public string CustomAddFunction { get; set; }
        public string CustomRemoveElementFunction { get; set; }
        public string OnBeginListElementGUI { get; set; }
    }

    public class TableListAttribute : Attribute
    {
    }

    public class MinMaxSliderAttribute : Attribute
    {
        /// <summary>
        /// Only ShowFields is kept and the two range bounds are dropped, unlike Odin, which stores
        /// the range on the attribute.
        /// </summary>
        public MinMaxSliderAttribute(float minValue, float maxValue, bool showFields = false)
        {
            ShowFields = showFields;
        }

        public bool ShowFields { get; set; }
    }

    public class MinValueAttribute : Attribute
    {
        public MinValueAttribute(double minValue)
        {
        }

        public MinValueAttribute(string expression)
        {
        }
    }

    public class MaxValueAttribute : Attribute
    {
        public MaxValueAttribute(double maxValue)
        {
        }

        public MaxValueAttribute(string expression)
        {
        }
    }

    public class ProgressBarAttribute : Attribute
    {
        public ProgressBarAttribute(double min, double max, float r, float g, float b)
        {
        }
    }

    public class PreviewFieldAttribute : Attribute
    {
        public PreviewFieldAttribute(ObjectFieldAlignment alignment)
        {
        }
    }

    public class ValueDropdownAttribute : Attribute
    {
        public ValueDropdownAttribute(string valuesGetter)
        {
        }
    }
}
