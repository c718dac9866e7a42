// Stand-in for MaterialDesignThemes' PackIcon: the kinds the views name, drawn as a text glyph.
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// Five kinds here; the library's enum has thousands.
    /// </summary>
    public enum PackIconKind
    {
        Web,
        Close,
        HelpCircleOutline,
        Cog,
        InformationOutline
    }

    public class PackIcon : Control
    {
        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
            nameof(Kind), typeof(PackIconKind), typeof(PackIcon), new PropertyMetadata(PackIconKind.Web, (s, e) => ((PackIcon)s).Glyph = GlyphOf((PackIconKind)e.NewValue)));

        public static readonly DependencyProperty GlyphProperty = DependencyProperty.Register(
            nameof(Glyph), typeof(string), typeof(PackIcon), new PropertyMetadata(GlyphOf(PackIconKind.Web)));

        static PackIcon()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(typeof(PackIcon)));
        }

        public PackIconKind Kind
        {
            get => (PackIconKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }

        public string Glyph
        {
            get => (string)GetValue(GlyphProperty);
            private set => SetValue(GlyphProperty, value);
        }

        /// <summary>
        /// Each kind becomes a text character here, while the library's PackIcon draws each kind as
        /// vector path geometry.
        /// </summary>
        private static string GlyphOf(PackIconKind kind)
        {
            switch (kind)
            {
                case PackIconKind.Close: return "\u2715";
                case PackIconKind.HelpCircleOutline: return "?";
                case PackIconKind.Cog: return "\u2699";
                case PackIconKind.InformationOutline: return "\u2139";
                default: return "\u2302";
            }
        }
    }
}
