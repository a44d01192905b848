/*
 * The kinds of widget a form input can be shown with; each input stores its kind in WidgetKind.
 */
namespace Elnebex.Lib.Meta;

public enum ElnebexUiWidget
{
    RangeSlider,
    Slider,
    IntSlider,
    CheckBox,
    TextBox,
    File,
    DropDown,
    Image,
}
