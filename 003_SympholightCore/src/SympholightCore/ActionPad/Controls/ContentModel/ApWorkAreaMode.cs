/*
 * Work area presets whose member names encode the size as WorkArea, width, X, height;
 * ApTabImpl.OnWorkAreaChanged parses that name into a size, so renaming a member changes the size
 * it yields. Each description repeats the size as "width x height" followed by the screen it
 * targets. WorkAreaCustom carries no size and marks a size that was set by hand.
 */
using System.ComponentModel;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
    public enum ApWorkAreaMode
    {
        [Description("640 x 480 (Media Engine 2 Front + GTS)")] WorkArea640X480,
        [Description("320 x 460 iPhone")] WorkArea320X460,
        [Description("480 x 300 iPhone")] WorkArea480X300,
        [Description("640 x 920 iPhone 4")] WorkArea640X920,
        [Description("960 x 600 iPhone 4")] WorkArea960X600,
        [Description("640 x 1096 iPhone 5")] WorkArea640X1096,
        [Description("1136 x 600 iPhone 5")] WorkArea1136X600,
        [Description("768 x 1004 iPAD 1 + 2 + Mini")] WorkArea768X1004,
        [Description("1024 x 744 iPAD 1 + 2 + Mini")] WorkArea1024X744,
        [Description("1536 x 2000 iPAD 3")] WorkArea1536X2000,
        [Description("2048 x 1500 iPAD 3")] WorkArea2048X1500,
        [Description("800 x 1232 Samsung Galaxy Tab 10.1")] WorkArea800X1232,
        [Description("1280 x 752 Samsung Galaxy Tab 10.1")] WorkArea1280X752,
        [Description("800 x 600 (8\")")] WorkArea800X600,
        [Description("1024 x 768 (15\", 17\")")] WorkArea1024X768,
        [Description("1280 x 1024 (17\")")] WorkArea1280X1024,
        [Description("1440 x 900 (19\" Wide)")] WorkArea1440X900,
        [Description("1680 x 1050 (20\" Wide)")] WorkArea1680X1050,
        [Description("1600 x 1200 (21\")")] WorkArea1600X1200,
        [Description("1920 x 1200 (24\" Wide)")] WorkArea1920X1200,
        /// <summary>
        /// Its name yields a single part when split on 'X', which is how OnWorkAreaChanged tells it
        /// apart from the presets.
        /// </summary>
        [Description("Custom")] WorkAreaCustom
    }
}
