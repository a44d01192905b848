/*
 * Tests UiUtils building form views from a function's parameters. Inputs are split into main and
 * advanced lists by IsAdvanced, display names are made from ids, the widget kind follows the type
 * and flags, and widget settings go into Conf.
 */
using Elnebex.Lib.Meta;
using Elnebex.Lib.Objects.Functions;
using Elnebex.Lib.Objects.Functions.Constraints;

namespace Elnebex.Lib.Tests;

public class UiUtilsTests
{
    [Fact]
    public void GenerateDefaultView_SplitsInputsAndSetsWidgets()
    {
        // The EnumString parameter "format" ends up in neither list of the view.
        var function = new ElnebexFunction
        {
            Id = "txt2img",
            Name = "Text to image",
            Inputs = new[]
            {
                new ElnebexParameter { Id = "prompt", Type = ElnebexType.String },
                new ElnebexParameter
                {
                    Id = "guidance", Type = ElnebexType.Float,
                    Constraints = new ElnebexParameterConstraint[] { new ConstraintFloatRange(-20, 20) },
                },
                new ElnebexParameter { Id = "seed", Type = ElnebexType.Seed, IsAdvanced = true },
                new ElnebexParameter { Id = "format", Type = ElnebexType.EnumString },
            },
        };

        var view = UiUtils.GenerateDefaultView(function);

        Assert.Equal("txt2img", view.FunctionId);
        Assert.Equal(new[] { "prompt", "guidance" }, view.InputsMain.Select(i => i.Id));
        // Seed's display name is its id capitalized, and a Seed input gets a TextBox.
        Assert.Equal("Seed", Assert.Single(view.InputsAdvanced).Name);
        Assert.Equal(ElnebexUiWidget.TextBox, view.InputsAdvanced[0].WidgetKind);

        var prompt = view.InputsMain[0];
        Assert.Equal(ElnebexUiWidget.TextBox, prompt.WidgetKind);
        // A String input becomes a TextBox with 3 lines.
        Assert.Equal("3", prompt.Conf!["Lines"]);

        var guidance = view.InputsMain[1];
        Assert.Equal(ElnebexUiWidget.Slider, guidance.WidgetKind);
        Assert.Equal("0.1", guidance.Conf!["Step"]);
        // The constraint of -20 to 20 comes back as 1 to 20 in both Range and FreeRange.
        foreach (var range in new[] { guidance.Range, guidance.FreeRange })
        {
            var floatRange = Assert.IsType<ConstraintFloatRange>(Assert.Single(range!));
            Assert.Equal((1f, 20f), (floatRange.MinValue, floatRange.MaxValue));
        }
    }

    [Fact]
    public void GenerateDefaultInputWidget_NamesAndFlags()
    {
        var imageGuidance = UiUtils.GenerateDefaultInputWidget(
            new ElnebexParameter { Id = "image_guidance", Type = ElnebexType.Float, Flags = TypeFlags.RangeSelect });

        // The underscore becomes a space and the first letter is capitalized. RangeSelect turns a
        // Float into a RangeSlider with Step 0.01, where guidance above got 0.1.
        Assert.Equal("Image guidance", imageGuidance.Name);
        Assert.Equal(ElnebexUiWidget.RangeSlider, imageGuidance.WidgetKind);
        Assert.Equal("0.01", imageGuidance.Conf!["Step"]);
        // An unknown parameter type throws ArgumentOutOfRangeException.
        Assert.Throws<ArgumentOutOfRangeException>(() =>
            UiUtils.GetDefaultWidget(new ElnebexParameter { Id = "x", Type = (ElnebexType)99 }));
    }
}
