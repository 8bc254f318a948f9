using A;
using System.CodeDom.Compiler;

namespace SympholightCore.Templates
{
    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class ThemeStyleSheet : ThemeStyleSheetBase
    {
        public string PrimaryColor;
        public string PrimaryColorEnd;
        public string SecondaryColor;
        public string SecondaryColorEnd;
        public string TertiaryColor;
        public string TertiaryColorEnd;
        public string PrimaryGradient;
        public string SecondaryGradient;
        public string TertiaryGradient;

        public ThemeStyleSheet()
        {
            PrimaryColor = WSW.P(278144);
            PrimaryColorEnd = WSW.P(278159);
            SecondaryColor = WSW.P(278174);
            SecondaryColorEnd = WSW.P(278189);
            TertiaryColor = WSW.P(278204);
            TertiaryColorEnd = WSW.P(278219);
            UpdateGradients();
        }

        public virtual string TransformText()
        {
            Write(WSW.P(270390));
            Write(ToStringHelper.ToStringWithCulture(SecondaryGradient));
            Write(WSW.P(271848));
            Write(ToStringHelper.ToStringWithCulture(PrimaryGradient));
            Write(WSW.P(272296));
            Write(ToStringHelper.ToStringWithCulture(PrimaryColor));
            Write(WSW.P(272670));
            Write(ToStringHelper.ToStringWithCulture(PrimaryColorEnd));
            Write(WSW.P(272934));
            Write(ToStringHelper.ToStringWithCulture(SecondaryGradient));
            Write(WSW.P(272943));
            Write(ToStringHelper.ToStringWithCulture(PrimaryColor));
            Write(WSW.P(272934));
            Write(ToStringHelper.ToStringWithCulture(TertiaryGradient));
            Write(WSW.P(273149));
            Write(ToStringHelper.ToStringWithCulture(SecondaryColorEnd));
            Write(WSW.P(274613));
            Write(ToStringHelper.ToStringWithCulture(SecondaryColorEnd));
            Write(WSW.P(274979));
            Write(ToStringHelper.ToStringWithCulture(PrimaryColor));
            Write(WSW.P(275871));
            Write(ToStringHelper.ToStringWithCulture(PrimaryColor));
            Write(WSW.P(276949));
            Write(ToStringHelper.ToStringWithCulture(SecondaryColorEnd));
            Write(WSW.P(276982));
            Write(ToStringHelper.ToStringWithCulture(PrimaryColor));
            Write(WSW.P(277728));
            Write(ToStringHelper.ToStringWithCulture(PrimaryColor));
            Write(WSW.P(277751));
            Write(ToStringHelper.ToStringWithCulture(SecondaryColorEnd));
            Write(WSW.P(278131));
            return GenerationEnvironment.ToString();
        }

        public void UpdateGradients()
        {
            ThemeGradient primary = new ThemeGradient { StartColor = PrimaryColor, EndColor = PrimaryColorEnd };
            PrimaryGradient = primary.ToCssValue();
            ThemeGradient secondary = new ThemeGradient { StartColor = SecondaryColor, EndColor = SecondaryColorEnd };
            SecondaryGradient = secondary.ToCssValue();
            ThemeGradient tertiary = new ThemeGradient { StartColor = TertiaryColor, EndColor = TertiaryColorEnd };
            TertiaryGradient = tertiary.ToCssValue();
        }
    }
}
