// Stand-in for Infragistics.Win, part of a commercial grid suite that no registry serves: the
// types that the Variables dialog names. Appearance settings that only style the grid are plain
// properties; UltraGrid applies BackColor and TextHAlign.
using System.Collections.Generic;
using System.Drawing;

namespace Infragistics.Win
{
    public enum UIElementBorderStyle { Solid, Dotted }

    public enum DefaultableBoolean { False, True }

    public enum GradientStyle { Vertical, Horizontal }

    public enum GradientAlignment { Element }

    public enum TextTrimming { EllipsisCharacter }

    public enum HeaderStyle { WindowsXPCommand }

    public enum HAlign { Default, Left, Center, Right }

    public class Appearance
    {
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public Color BorderColor { get; set; }
        public Color ForeColor { get; set; }
        public GradientStyle BackGradientStyle { get; set; }
        public GradientAlignment BackGradientAlignment { get; set; }
        public TextTrimming TextTrimming { get; set; }
        public string TextHAlignAsString { get; set; }
        public HAlign TextHAlign { get; set; }
    }

    /// <summary>The items a cell's drop-down offers: each a stored value and its shown text.</summary>
    public class ValueList
    {
        public ValueList()
        {
            ValueListItems = new ValueListItemsCollection();
        }

        public ValueListItemsCollection ValueListItems { get; private set; }
    }

    public class ValueListItemsCollection : List<ValueListItem>
    {
        public ValueListItem Add(object dataValue, string displayText)
        {
            ValueListItem item = new ValueListItem(dataValue, displayText);
            Add(item);
            return item;
        }
    }

    public class ValueListItem
    {
        public ValueListItem(object dataValue, string displayText)
        {
            DataValue = dataValue;
            DisplayText = displayText;
        }

        public object DataValue { get; private set; }

        public string DisplayText { get; private set; }
    }
}

namespace Infragistics.Win.UltraWinEditors
{
    public enum NumericType { Double }

    /// <summary>A cell that has one as its EditorControl takes numbers only.</summary>
    public class UltraNumericEditor
    {
        public NumericType NumericType { get; set; }
        public string MaskInput { get; set; }
        public char PromptChar { get; set; }
    }
}
