/*
 * Builds the default UI description for an ElnebexFunction. Each input parameter becomes an
 * ElnebexUiInput whose widget is chosen by type, with a readable name derived from its id and a
 * few per-id settings. Ids in the ignored set are left out, and the rest are split into main and
 * advanced lists by IsAdvanced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnebex.Lib.Meta;
using Elnebex.Lib.Objects.Functions;
using Elnebex.Lib.Objects.Functions.Constraints;

namespace Elnebex.Lib;

public static class UiUtils
{
    private static readonly HashSet<string> UiIgnoredParameters = new()
    {
        "format",
    };

    public static ElnebexUiView GenerateDefaultView(ElnebexFunction f)
    {
        return new ElnebexUiView
        {
            FunctionId = f.Id,
            Function = f,
            Title = f.Name,
            Description = f.Description,
            InputsMain = f.Inputs
                .Where(i => !UiIgnoredParameters.Contains(i.Id))
                .Where(i => !i.IsAdvanced)
                .Select(GenerateDefaultInputWidget)
                .ToArray(),
            InputsAdvanced = f.Inputs
                .Where(i => !UiIgnoredParameters.Contains(i.Id))
                .Where(i => i.IsAdvanced)
                .Select(GenerateDefaultInputWidget)
                .ToArray(),
        };
    }

    public static ElnebexUiInput GenerateDefaultInputWidget(ElnebexParameter p)
    {
        var ui = new ElnebexUiInput
        {
            Id = p.Id,
            Type = p.Type,
            Name = ToHumanFriendlyName(p.Id),
            Description = p.SimpleDescription,
            Conf = new Dictionary<string, string>(),
            Range = p.Constraints,
            FreeRange = p.FreeConstraints ?? p.Constraints,
            Default = p.Default,
            DefaultFree = (p.DefaultFree ?? p.Default)!,
            Visibility = p.Visibility,
            WidgetKind = GetDefaultWidget(p),
            IsMonetizable = p.Monetizable,
        };

        // Every string input gets a three-line text box setting; Conf was created empty above, so
        // the null-forgiving access holds.
        if (p.Type == ElnebexType.String)
        {
            ui.Conf!["Lines"] = "3";
        }

        // Both the normal and the free range are rewritten, so the two stay consistent for
        // guidance.
        if (p.Id == "guidance")
        {
            ui.Range = ProcessGuidanceRange(ui.Range);
            ui.FreeRange = ProcessGuidanceRange(ui.FreeRange);
            ui.Conf!["Step"] = "0.1";
        }
        
        if (p.Id == "image_guidance")
        {
            ui.Conf!["Step"] = "0.01";
        }

        return ui;
    }

    /// <summary>
    /// Replaces the first float range with one that starts at 1 and keeps its maximum, and appends
    /// it at the end of the array. A null array, or one without a float range, comes back
    /// unchanged.
    /// </summary>
    private static ElnebexParameterConstraint[]? ProcessGuidanceRange(ElnebexParameterConstraint[]? range)
    {
        if (range?.FirstOrDefault(i => i is ConstraintFloatRange) is not ConstraintFloatRange myRange)
        {
            return range;
        }

        var tmp = range.ToList();
        tmp.Remove(myRange);
        tmp.Add(new ConstraintFloatRange(1, myRange.MaxValue));
        return tmp.ToArray();
    }

    /// <summary>
    /// Upper-cases the first character and turns underscores into spaces: "image_guidance" becomes
    /// "Image guidance".
    /// </summary>
    private static string ToHumanFriendlyName(string id)
    {
        var parts = id.Capitalize().Split("_");
        return string.Join(" ", parts);
    }

    public static ElnebexUiWidget GetDefaultWidget(ElnebexParameter i)
    {
        // Float parameters flagged RangeSelect are checked first, because the switch below would
        // otherwise give them a plain Slider.
        if (i.Type == ElnebexType.Float && i.HasFlag(TypeFlags.RangeSelect))
        {
            return ElnebexUiWidget.RangeSlider;
        }

        // Any type not listed throws ArgumentOutOfRangeException, which also aborts building the
        // whole view in GenerateDefaultView.
        return i.Type switch
        {
            ElnebexType.Float => ElnebexUiWidget.Slider,
            ElnebexType.Int => ElnebexUiWidget.IntSlider,
            ElnebexType.Bool => ElnebexUiWidget.CheckBox,
            ElnebexType.Seed => ElnebexUiWidget.TextBox,
            ElnebexType.String => ElnebexUiWidget.TextBox,
            ElnebexType.File => ElnebexUiWidget.File,

            ElnebexType.EnumString => ElnebexUiWidget.DropDown,
            ElnebexType.Image => ElnebexUiWidget.Image,
            _ => throw new ArgumentOutOfRangeException()
        };
    }
}
