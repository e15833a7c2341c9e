// Stand-in for Xamarin.Forms' Android platform entry (Xamarin.Forms.Forms, ExportRendererAttribute): Init
// installs a headless platform on the stand-in device; alerts and action sheets wait for the device to answer.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly object device = new object();
        static readonly List<Alert> alerts = new List<Alert>();

        public static global::Android.Content.Context Context { get; private set; }

        // An alert or action sheet the device shows, oldest first; Answer taps one of its buttons.
        public class Alert
        {
            public string Title, Message;
            public string[] Buttons;
            internal Action<string> Reply;
        }

        public static event Action<Alert> AlertShown;

        public static Alert PendingAlert { get { lock (alerts) return alerts.FirstOrDefault(); } }

        public static bool Answer(string button)
        {
            Alert alert;
            lock (alerts)
            {
                alert = alerts.FirstOrDefault();
                if (alert == null || !alert.Buttons.Contains(button)) return false;
                alerts.RemoveAt(0);
            }
            MainThread.Post(() => alert.Reply(button));
            return true;
        }

        static void Show(string title, string message, IEnumerable<string> buttons, Action<string> reply)
        {
            var alert = new Alert { Title = title, Message = message, Buttons = buttons.Where(b => b != null).ToArray(), Reply = reply };
            lock (alerts) alerts.Add(alert);
            AlertShown?.Invoke(alert);
        }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            var first = Context == null;
            Context = activity;
            if (!first) return;
            Device.PlatformServices = new PlatformServices();
            Device.Info = new ScreenInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesFile>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            MessagingCenter.Subscribe<Page, AlertArguments>(device, Page.AlertSignalName,
                (page, a) => Show(a.Title, a.Message, new[] { a.Accept, a.Cancel }, b => a.SetResult(b == a.Accept)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(device, Page.ActionSheetSignalName,
                (page, a) => Show(a.Title, null, new[] { a.Destruction }.Concat(a.Buttons).Append(a.Cancel), a.SetResult));
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }
}
