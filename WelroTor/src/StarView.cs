/*
 * A Label that draws one rating star and switches between a filled and an empty glyph when the
 * bindable IsStarred changes.
 */
using Xamarin.Forms;

namespace WelroTor
{
    /// <summary>
    /// One rating star: shows "★" when IsStarred, "☆" otherwise.
    /// </summary>
    public class StarView : Label
    {
        /// <summary>
        /// The callback fires only when the value changes, and the default is false, so the
        /// constructor sets the empty star itself.
        /// </summary>
        public static readonly BindableProperty IsStarredProperty = BindableProperty.Create(nameof(IsStarred), typeof(bool), typeof(StarView), false,
            propertyChanged: (b, o, n) => ((StarView)b).Text = (bool)n ? "★" : "☆");

        public bool IsStarred { get => (bool)GetValue(IsStarredProperty); set => SetValue(IsStarredProperty, value); }

        public StarView() { Text = "☆"; FontSize = 32; }
    }
}
