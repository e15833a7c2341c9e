// Stand-in for the Android phone's screen and touch, as plain text (the device console): Render shows the page
// in front with a number on each control that can be used; Do runs one console command and returns the
// screen once the app has settled.
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Diagnostics.Metrics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GoogleVisionBarCodeScanner;
using Octane.Xamarin.Forms.VideoPlayer;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Stubs
{
    public class Screen
    {
        record Row(ListView List, int Group, int Index, Cell Cell);

        static long requests;
        readonly List<object> controls = new List<object>();
        StringBuilder o;
        bool busy;

        // HTTP requests in flight, so that a screen waiting on the server is not taken as settled.
        static Screen()
        {
            var meter = new MeterListener { InstrumentPublished = (i, l) => { if (i.Name == "http.client.active_requests") l.EnableMeasurementEvents(i); } };
            meter.SetMeasurementEventCallback<long>((i, v, t, s) => Interlocked.Add(ref requests, v));
            meter.Start();
        }

        static string SdCard => Path.Combine(Phone.DataFolder, "sdcard");

        // The files in the phone's shared storage, each with the time it was written.
        static string[] Saved() => !Directory.Exists(SdCard) ? new string[0]
            : Directory.GetFiles(SdCard, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(SdCard, f) + "|" + File.GetLastWriteTimeUtc(f).Ticks).ToArray();

        static Task<T> OnMain<T>(Func<T> f)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Device.BeginInvokeOnMainThread(() => { try { done.SetResult(f()); } catch (Exception e) { done.SetException(e); } });
            return done.Task;
        }

        // The screen text once it has stayed the same for 1.1 s (the loading page waits 1 s) with no request in flight and, unless an alert
        // waits for the user, no progress shown (at most 20 s).
        public async Task<string> Settle()
        {
            var clock = Stopwatch.StartNew();
            string last = null;
            var since = TimeSpan.Zero;
            while (true)
            {
                var text = await OnMain(Render);
                if (text != last || busy && Forms.PendingAlert == null || Interlocked.Read(ref requests) > 0) { last = text; since = clock.Elapsed; }
                if (clock.Elapsed - since > TimeSpan.FromMilliseconds(1100) || clock.Elapsed.TotalSeconds > 20) return text;
                await Task.Delay(100);
            }
        }

        // Runs on the main thread: the top popup over the top modal page over the main page, and an open alert.
        public string Render()
        {
            controls.Clear();
            o = new StringBuilder();
            busy = false;
            var main = Application.Current?.MainPage;
            var page = PopupNavigation.Instance.PopupStack.LastOrDefault() ?? main?.Navigation.ModalStack.LastOrDefault() ?? main;
            if (page != null) Show(page);
            var alert = Forms.PendingAlert;
            if (alert != null)
            {
                o.AppendLine("!! " + string.Join(": ", new[] { alert.Title, alert.Message }.Where(s => !string.IsNullOrEmpty(s))));
                o.AppendLine("!! answer " + string.Join(" | ", alert.Buttons));
            }
            return o.ToString();
        }

        void Show(Page page)
        {
            var tabs = page as TabbedPage;
            if (tabs != null)
                o.AppendLine("Pestañas: " + string.Join(" | ", tabs.Children.Select((p, i) => $"{i + 1} {p.Title}{(p == tabs.CurrentPage ? "*" : "")}")));
            else if (!(page is NavigationPage))
                o.AppendLine(string.IsNullOrEmpty(page.Title) ? "====" : $"== {page.Title} ==");
            foreach (var item in page.ToolbarItems)
                Line(item, "menú: " + (string.IsNullOrEmpty(item.Text) ? Name(item.IconImageSource) : item.Text));
            if (page is IPageContainer<Page> container)
                Show(container.CurrentPage);
            else
                Walk(page);
        }

        void Line(object control, string text)
        {
            controls.Add(control);
            o.AppendLine($"[{controls.Count}] {text}");
        }

        void Walk(Element e)
        {
            if (e is VisualElement v && !v.IsVisible) return;
            if (e is View view && !(e is Button) && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                Line(view, "toque: " + string.Join(" ", Texts(view)));
                return;
            }
            switch (e)
            {
                case Button b: Line(b, "botón: " + b.Text + (b.IsEnabled ? "" : " (inactivo)")); break;
                case ImageButton b: Line(b, "botón: " + Name(b.Source)); break;
                case Entry t: Line(t, $"campo{Hint(t.Placeholder)}: " + (t.IsPassword ? new string('•', t.Text?.Length ?? 0) : t.Text)); break;
                case Editor t: Line(t, $"texto{Hint(t.Placeholder)}: " + t.Text); break;
                case SearchBar t: Line(t, $"buscar{Hint(t.Placeholder)}: " + t.Text); break;
                case Switch s: Line(s, "interruptor: " + (s.IsToggled ? "sí" : "no")); break;
                case Picker p: Line(p, $"elegir {p.Title}: {p.Items.ElementAtOrDefault(p.SelectedIndex)} ({string.Join(" | ", p.Items.Select((s, i) => $"{i} {s}"))})"); break;
                case Label l: if (Text(l) != "") o.AppendLine(Text(l)); break;
                case ActivityIndicator a when a.IsRunning: busy = true; o.AppendLine("(cargando…)"); break;
                case ProgressBar p: busy |= p.Progress > 0 && p.Progress < 1; o.AppendLine($"progreso {p.Progress:P0}"); break;
                case CameraView _: o.AppendLine("[cámara]"); break;
                case Image i when i.Source != null: o.AppendLine("imagen: " + Name(i.Source) + Size(i)); break;
                case VideoPlayer p when p.Source != null:
                    o.AppendLine("vídeo: " + (p.Source is UriVideoSource u ? Path.GetFileName(u.Uri?.LocalPath) : ((FileVideoSource)p.Source).File) + Size(p)); break;
                case ListView l: Rows(l); break;
                default:
                    var children = ((IElementController)e).LogicalChildren.AsEnumerable();
                    if (e is Grid) children = children.OrderBy(c => Grid.GetRow((BindableObject)c)).ThenBy(c => Grid.GetColumn((BindableObject)c));
                    foreach (var child in children.ToList()) Walk(child);
                    break;
            }
        }

        void Rows(ListView list)
        {
            busy |= list.IsRefreshing;
            if (list.IsPullToRefreshEnabled) Line(list, list.IsRefreshing ? "lista (actualizando…)" : "lista (refresh para actualizar)");
            // Every templated row is listed, whereas the phone shows only the rows that fit on its
            // screen.
            var items = list.TemplatedItems;
            for (var g = 0; g < items.Count; g++)
            {
                if (!list.IsGroupingEnabled) { Line(new Row(list, 0, g, items[g]), "› " + Cell(items[g])); continue; }
                o.AppendLine("-- " + Cell(items[g]) + " --");
                var group = ((ITemplatedItemsList<Cell>)items).GetGroup(g);
                for (var i = 0; i < group.Count; i++) Line(new Row(list, g, i, group[i]), "› " + Cell(group[i]));
            }
        }

        static string Cell(Cell c) => c is TextCell t ? string.Join(" · ", new[] { t.Text, t.Detail }.Where(s => !string.IsNullOrEmpty(s)))
            : c is ViewCell v ? string.Join(" · ", Texts(v.View)) : "";

        static string Hint(string placeholder) => string.IsNullOrEmpty(placeholder) ? "" : $" \"{placeholder}\"";

        static string Text(Label l) => (l.Text ?? l.FormattedText?.ToString() ?? "").Replace("\n", " / ");

        static string Size(VisualElement v) => v.WidthRequest >= 0 && v.HeightRequest >= 0 ? $" {v.WidthRequest}×{v.HeightRequest}" : "";

        static string Name(ImageSource s) => s is FileImageSource f ? f.File : s is UriImageSource u ? Path.GetFileName(u.Uri?.LocalPath) : "imagen";

        // What a tappable view or a list row shows: its texts and image names.
        static IEnumerable<string> Texts(Element e)
        {
            if (e is VisualElement v && !v.IsVisible) return Enumerable.Empty<string>();
            switch (e)
            {
                case Label l: return new[] { Text(l) }.Where(s => s != "");
                case Button b: return new[] { b.Text };
                case Image i: return new[] { Name(i.Source) };
                default: return ((IElementController)e).LogicalChildren.SelectMany(Texts);
            }
        }

        // One console command, then the settled screen (after a line on a command that could not be done); the
        // phone tells of the files saved to its shared storage meanwhile.
        public async Task<string> Do(string line)
        {
            line = (line ?? "").Trim();
            var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var command = words.FirstOrDefault() ?? "show";
            var rest = line.Substring(words.Length > 0 ? command.Length : 0).Trim();
            string said = null;
            var before = Saved();
            switch (command)
            {
                case "show": case "quit": break;
                case "answer": if (!Forms.Answer(rest)) said = "No hay alerta con el botón " + rest; break;
                case "scan": await OnMain(() => { Phone.Scan(rest); return 0; }); break;
                case "photo": Phone.NextPhoto = Path.GetFullPath(rest); break;
                case "network": Phone.IsConnected = rest != "off"; break;
                default:
                    int.TryParse(words.ElementAtOrDefault(1), out var n);
                    try { said = await OnMain(() => Touch(command, n, words.ElementAtOrDefault(2) ?? "")); }
                    catch (Exception e) { said = "Error: " + e.Message; }
                    break;
            }
            var screen = await Settle();
            foreach (var file in Saved().Except(before))
                Phone.Show("Guardado en el teléfono: " + file.Split('|')[0]);
            return said == null ? screen : said + "\n" + screen;
        }

        string Touch(string command, int n, string text)
        {
            if (Forms.PendingAlert != null) return "Hay una alerta abierta: answer " + string.Join(" | ", Forms.PendingAlert.Buttons);
            var main = Application.Current.MainPage;
            var front = main.Navigation.ModalStack.LastOrDefault() ?? main;
            if (command == "back")
            {
                if (PopupNavigation.Instance.PopupStack.Count > 0) PopupNavigation.PopAsync();
                else if (!front.SendBackButtonPressed()) return "Atrás sin efecto: Android cerraría la aplicación";
                return null;
            }
            if (command == "tab")
            {
                var page = PopupNavigation.Instance.PopupStack.Count > 0 ? null : front;
                while (page is NavigationPage nav) page = nav.CurrentPage;
                if (!(page is TabbedPage tabs) || n < 1 || n > tabs.Children.Count) return "No hay pestaña " + n;
                tabs.CurrentPage = tabs.Children[n - 1];
                return null;
            }
            var control = n >= 1 && n <= controls.Count ? controls[n - 1] : null;
            switch ((command, control))
            {
                // A disabled button answers with a line here, whereas on the phone a tap on it
                // just does nothing.
                case ("tap", Button b): if (!b.IsEnabled) return "Botón inactivo"; b.SendClicked(); break;
                case ("tap", ImageButton b): b.SendClicked(); break;
                case ("tap", ToolbarItem t): ((IMenuItemController)t).Activate(); break;
                case ("tap", Switch s): s.IsToggled = !s.IsToggled; break;
                case ("tap", Row r): r.List.NotifyRowTapped(r.Group, r.Index, r.Cell); break;
                // Every TapGestureRecognizer fires on this single tap, whatever its
                // NumberOfTapsRequired, whereas Android fires one that asks for two taps only on a
                // double tap.
                case ("tap", View v): foreach (var g in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) g.SendTapped(v); break;
                // Typing into a search bar also presses its search key, which typing on the phone
                // alone would not do.
                case ("type", SearchBar s): s.Text = text; s.OnSearchButtonPressed(); break;
                case ("type", InputView t): t.Text = text; break;
                case ("pick", Picker p): p.SelectedIndex = int.Parse(text); break;
                case ("refresh", ListView l): l.BeginRefresh(); break;
                default:
                    return !new[] { "tap", "type", "pick", "refresh" }.Contains(command) ? "Orden desconocida: " + command
                        : control == null ? $"No hay [{n}] en la pantalla" : $"No se puede {command} en [{n}]";
            }
            return null;
        }
    }
}
