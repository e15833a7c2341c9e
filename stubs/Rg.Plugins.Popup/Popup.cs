// Stand-in for the Rg.Plugins.Popup package (popup pages shown over the app): PopupPage, ScaleAnimation and
// PopupNavigation keeping the stack of open popups.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations
{
    public enum MoveAnimationOptions { Center, Left, Top, Right, Bottom }

    public class ScaleAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; } = 0.8;
        public double ScaleOut { get; set; } = 0.8;
        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        public Easing EasingIn { get; set; } = Easing.Linear;
        public Easing EasingOut { get; set; } = Easing.Linear;
        public bool HasBackgroundAnimation { get; set; }

        /// <summary>
        /// The stub ignores PositionIn, PositionOut and HasBackgroundAnimation and only scales the
        /// content. The real ScaleAnimation also slides the content in from PositionIn and out
        /// toward PositionOut, and fades the background when HasBackgroundAnimation is set.
        /// </summary>
        public Task Appearing(View content)
        {
            content.Scale = ScaleIn;
            return content.ScaleTo(1, DurationIn, EasingIn);
        }

        public Task Disappearing(View content) => content.ScaleTo(ScaleOut, DurationOut, EasingOut);
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        public ScaleAnimation Animation { get; set; } = new ScaleAnimation();

        public event EventHandler BackgroundClicked;

        // A tap outside the popup's content.
        public async Task SendBackgroundClick()
        {
            BackgroundClicked?.Invoke(this, EventArgs.Empty);
            if (CloseWhenBackgroundIsClicked)
                await Services.PopupNavigation.Instance.RemovePageAsync(this, true);
        }

        protected virtual Task OnAppearingAnimationEndAsync() => Task.CompletedTask;
        protected virtual Task OnDisappearingAnimationBeginAsync() => Task.CompletedTask;

        internal async Task Show(bool animate)
        {
            Parent = Application.Current;
            SendAppearing();
            if (animate && Animation != null && Content != null)
                await Animation.Appearing(Content);
            await OnAppearingAnimationEndAsync();
        }

        internal async Task Hide(bool animate)
        {
            await OnDisappearingAnimationBeginAsync();
            if (animate && Animation != null && Content != null)
                await Animation.Disappearing(Content);
            SendDisappearing();
            Parent = null;
        }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupStackNavigation
    {
        readonly List<PopupPage> stack = new List<PopupPage>();
        public IReadOnlyList<PopupPage> PopupStack => stack;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            stack.Add(page);
            return page.Show(animate);
        }

        public Task PopAsync(bool animate = true)
        {
            if (stack.Count == 0)
                throw new InvalidOperationException("No popup in PopupStack");
            return RemovePageAsync(stack[stack.Count - 1], animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            while (stack.Count > 0)
                await RemovePageAsync(stack[stack.Count - 1], animate);
        }

        internal Task RemovePageAsync(PopupPage page, bool animate)
        {
            return stack.Remove(page) ? page.Hide(animate) : Task.CompletedTask;
        }
    }

    public static class PopupNavigation
    {
        public static PopupStackNavigation Instance { get; } = new PopupStackNavigation();
        public static Task PopAsync(bool animate = true) => Instance.PopAsync(animate);
    }
}
