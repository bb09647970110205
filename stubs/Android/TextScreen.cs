// Stand-in for the phone's screen and Xamarin.Forms' Android renderers: the text-mode platform. It
// runs the app's one UI loop, creates Shell's pages, answers alerts, prints the screen once the app
// is idle and takes the user's commands, one a line, from standard input.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Lottie.Forms;
using Syncfusion.SfChart.XForms;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    sealed class TextScreen : SynchronizationContext
    {
        const string Help = "Commands: tab N, tap N, type N text, pick N index, toggle N, back, quit";

        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly Thread _uiThread = Thread.CurrentThread;
        readonly Queue<AlertArguments> _alerts = new Queue<AlertArguments>();
        readonly ConditionalWeakTable<VisualElement, ITextRenderer> _renderers = new ConditionalWeakTable<VisualElement, ITextRenderer>();
        List<object> _targets = new List<object>();
        readonly Dictionary<View, List<(object Item, string Text)>> _listItems = new Dictionary<View, List<(object Item, string Text)>>();
        Application _application;
        int _operations;
        bool _quit;

        internal static TextScreen Active { get; private set; }

        internal bool IsUiThread => Thread.CurrentThread == _uiThread;

        /// <summary>Runs the phone's UI loop on this thread until the user quits; start runs first, on the loop.</summary>
        internal static int Run(Action start)
        {
            var screen = Active = new TextScreen();
            SetSynchronizationContext(screen);
            try
            {
                screen.Post(_ => start(), null);
                return screen.Loop();
            }
            finally
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(screen, Page.AlertSignalName);
                screen._queue.CompleteAdding();
                SetSynchronizationContext(null);
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            // Work posted after the phone was switched off is dropped.
            try
            {
                _queue.Add(() => d(state));
            }
            catch (InvalidOperationException)
            {
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsUiThread)
            {
                d(state);
                return;
            }
            using var done = new ManualResetEventSlim();
            Post(_ =>
            {
                try { d(state); }
                finally { done.Set(); }
            }, null);
            done.Wait();
        }

        // Async void methods started on the UI loop count as work in progress until they end.
        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        public override SynchronizationContext CreateCopy() => this;

        internal void Quit() => _quit = true;

        internal void Load(Application application)
        {
            _application = application;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => _alerts.Enqueue(alert));
            if (application.MainPage is Shell shell)
            {
                shell.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(Shell.CurrentItem) || e.PropertyName == nameof(Shell.CurrentState))
                        ShowCurrentPage();
                };
            }
            ShowCurrentPage();
            application.SendStart();
        }

        /// <summary>Shell creates no page from a ContentTemplate by itself; a platform does it for the shown content.</summary>
        void ShowCurrentPage()
        {
            if (_application.MainPage is Shell shell)
            {
                ((IVisualElementController)shell).IsPlatformEnabled = true;
                (shell.CurrentItem?.CurrentItem?.CurrentItem as IShellContentController)?.GetOrCreateContent();
            }
            if (CurrentPage is IVisualElementController page)
                page.IsPlatformEnabled = true;
        }

        Page CurrentPage => _application?.MainPage is Shell shell ? shell.CurrentPage : _application?.MainPage;

        int Loop()
        {
            while (true)
            {
                WaitIdle();
                if (_quit)
                    return 0;
                string line;
                if (_alerts.Count > 0)
                {
                    var alert = _alerts.Peek();
                    Console.WriteLine($"*** {alert.Title} ***{Environment.NewLine}{alert.Message}");
                    Console.WriteLine(alert.Accept != null ? $"yes: {alert.Accept}   no: {alert.Cancel}" : $"yes or no: {alert.Cancel}");
                    line = Console.ReadLine()?.Trim();
                    if (line == "yes" || line == "no")
                    {
                        _alerts.Dequeue().SetResult(line == "yes" && alert.Accept != null);
                        continue;
                    }
                    if (line != null && line != "quit")
                    {
                        Console.WriteLine("Answer the alert with yes or no");
                        continue;
                    }
                }
                else
                {
                    ShowCurrentPage();
                    Console.WriteLine(Render(out _targets));
                    line = Console.ReadLine()?.Trim();
                }
                if (line == null || line == "quit")
                {
                    _application?.SendSleep();
                    return 0;
                }
                Execute(line);
            }
        }

        /// <summary>
        /// Runs the loop until the app is idle: nothing queued and no async work of the UI loop left,
        /// or an alert waits. Work that runs on (a timer, an endless animation) counts as done once
        /// the screen has not changed for two seconds.
        /// </summary>
        void WaitIdle()
        {
            string last = null;
            var stable = Stopwatch.StartNew();
            while (true)
            {
                while (_queue.TryTake(out var action))
                    action();
                if (_quit || _alerts.Count > 0)
                    return;
                if (Volatile.Read(ref _operations) == 0)
                {
                    if (!_queue.TryTake(out var next, 30))
                        return;
                    next();
                    continue;
                }
                if (_queue.TryTake(out var queued, 100))
                {
                    queued();
                    continue;
                }
                var text = Render(out _);
                if (text != last)
                {
                    last = text;
                    stable.Restart();
                }
                else if (stable.ElapsedMilliseconds > 2000)
                {
                    return;
                }
            }
        }

        string Render(out List<object> targets)
        {
            var page = CurrentPage;
            var text = new StringBuilder();
            targets = new List<object>();
            _listItems.Clear();
            if (page == null)
                return "(no page)";
            text.AppendLine($"==== {page.Title} ====");
            // Lists every section as a tab, whereas Android's bottom bar shows at most five and
            // puts the rest under a More tab.
            if (_application.MainPage is Shell shell && Shell.GetTabBarIsVisible(page) && shell.CurrentItem != null)
                text.AppendLine("Tabs: " + string.Join(" | ", shell.CurrentItem.Items.Select((s, i) =>
                    s == shell.CurrentItem.CurrentItem ? $"{i + 1} [{s.Title}]" : $"{i + 1} {s.Title}")));
            text.AppendLine($"Background {Hex(page.BackgroundColor)}");
            foreach (var item in page.ToolbarItems)
                text.AppendLine($"[{Number(targets, item)}] toolbar {item.Text} {Icon((item.IconImageSource as FontImageSource)?.Glyph)}{Disabled(item.IsEnabled)}");
            if (page is ContentPage contentPage)
                Walk(contentPage.Content, "", text, targets);
            return text.ToString().TrimEnd();
        }

        void Walk(Element element, string indent, StringBuilder text, List<object> targets)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                return;
            if (element is View tappable && tappable.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                text.AppendLine($"{indent}[{Number(targets, tappable)}] tap{Disabled(IsEnabled(tappable))}");
                indent += "    ";
            }
            switch (element)
            {
                case Label label:
                    var labelText = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : Icon(label.Text);
                    if (!string.IsNullOrWhiteSpace(labelText))
                        text.AppendLine(indent + labelText);
                    return;
                case Button button:
                    text.AppendLine($"{indent}[{Number(targets, button)}] ({button.Text}){Disabled(IsEnabled(button))}");
                    return;
                case SearchBar searchBar:
                    text.AppendLine($"{indent}[{Number(targets, searchBar)}] search \"{searchBar.Text}\" ({searchBar.Placeholder})");
                    return;
                case Switch toggle:
                    text.AppendLine($"{indent}[{Number(targets, toggle)}] switch {(toggle.IsToggled ? "on" : "off")}");
                    return;
                case SfComboBox comboBox:
                    text.AppendLine($"{indent}[{Number(targets, comboBox)}] choose {comboBox.DisplayText(comboBox.SelectedItem)}: " +
                        string.Join("  ", comboBox.Items.Select((item, i) => $"{i}) {comboBox.DisplayText(item)}")));
                    return;
                case GroupableItemsView collectionView:
                    WalkItems(collectionView, collectionView.ItemsSource, collectionView.IsGrouped, collectionView.GroupHeaderTemplate, collectionView.ItemTemplate, indent, text, targets);
                    return;
                case TableView tableView:
                    // Only ViewCells are shown; TextCell, SwitchCell and the other built-in cells
                    // are skipped, whereas Android draws every cell type.
                    foreach (var cell in tableView.Root.SelectMany(section => section).OfType<ViewCell>())
                        Walk(cell.View, indent, text, targets);
                    return;
                case SfChart chart:
                    foreach (var series in chart.Series)
                        text.AppendLine($"{indent}chart {series.Label ?? "Total"}: " + string.Join(", ",
                            (series.ItemsSource ?? new object[0]).OfType<ChartDataPoint>().Select(p => $"{p.XValue} {p.YValue}")));
                    return;
                case AnimationView animation:
                    text.AppendLine($"{indent}animation {animation.Animation}");
                    return;
                case VisualElement rendered when Registrar.Registered.GetHandlerTypeForObject(rendered) != null:
                    if (!_renderers.TryGetValue(rendered, out var renderer))
                    {
                        renderer = Registrar.Registered.GetHandlerForObject<IRegisterable>(rendered, global::Android.App.Application.Context) as ITextRenderer;
                        renderer?.SetElement(rendered);
                        _renderers.Add(rendered, renderer);
                    }
                    // The native view is only printed through its ToString; it is never measured
                    // or laid out as an Android renderer's view would be.
                    text.AppendLine(indent + renderer?.NativeView);
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Walk(child, indent, text, targets);
        }

        /// <summary>Items through their template; group headers for grouped lists. Items are picked by their index.</summary>
        void WalkItems(View list, IEnumerable source, bool grouped, DataTemplate headerTemplate, DataTemplate itemTemplate, string indent, StringBuilder text, List<object> targets)
        {
            text.AppendLine($"{indent}[{Number(targets, list)}] list{Disabled(IsEnabled(list))}");
            var index = 0;
            var items = _listItems[list] = new List<(object Item, string Text)>();
            foreach (var entry in source ?? new object[0])
            {
                foreach (var item in grouped ? new[] { entry }.Concat(((IEnumerable)entry).Cast<object>()) : new[] { entry })
                {
                    var isHeader = grouped && item == entry;
                    var template = isHeader ? headerTemplate : itemTemplate;
                    // A view is made from the template for every item on each render, whereas
                    // Android's CollectionView makes views only for visible rows and reuses them.
                    var view = (template is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : template)?.CreateContent() as View;
                    var lines = new StringBuilder();
                    if (view == null)
                    {
                        lines.AppendLine(item.ToString());
                    }
                    else
                    {
                        view.Parent = list;
                        view.BindingContext = item;
                        Walk(view, "", lines, targets);
                    }
                    if (!isHeader)
                        items.Add((item, lines.ToString().Split(Environment.NewLine)[0]));
                    var prefix = isHeader ? $"{indent}  -- " : $"{indent}  {index++}) ";
                    text.AppendLine(prefix + lines.ToString().TrimEnd().Replace(Environment.NewLine, Environment.NewLine + new string(' ', prefix.Length)));
                }
            }
        }

        /// <summary>A choice is picked by the text shown for it, or else by its index.</summary>
        static int IndexOf(string argument, IList<string> texts) =>
            texts.Contains(argument) ? texts.IndexOf(argument) : int.TryParse(argument, out var index) ? index : -1;

        void Execute(string line)
        {
            var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var command = words.Length > 0 ? words[0] : "";
            if (command == "back")
            {
                // As Android's back key does: the main page decides, and Shell pops its visible page.
                _application.MainPage.SendBackButtonPressed();
                return;
            }
            if (words.Length < 2 || !int.TryParse(words[1], out var number) || number < 1)
            {
                Console.WriteLine(Help);
                return;
            }
            if (command == "tab")
            {
                var tabBar = (CurrentPage != null && Shell.GetTabBarIsVisible(CurrentPage) ? (_application.MainPage as Shell)?.CurrentItem : null);
                if (tabBar == null || number > tabBar.Items.Count)
                    Console.WriteLine($"No tab {number} here");
                else
                    ((IShellItemController)tabBar).ProposeSection(tabBar.Items[number - 1], true);
                return;
            }
            var target = number <= _targets.Count ? _targets[number - 1] : null;
            var argument = words.Length > 2 ? words[2] : "";
            switch (command, target)
            {
                case ("tap", Button button) when IsEnabled(button):
                    ((IButtonController)button).SendClicked();
                    break;
                case ("tap", ToolbarItem item) when item.IsEnabled:
                    ((IMenuItemController)item).Activate();
                    break;
                case ("tap", View view) when IsEnabled(view) && !(view is Button):
                    // Each recognizer fires on one tap whatever its NumberOfTapsRequired, whereas
                    // on Android a double-tap recognizer needs two taps.
                    foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToArray())
                        recognizer.SendTapped(view);
                    break;
                case ("type", SearchBar searchBar) when IsEnabled(searchBar):
                    searchBar.Text = argument;
                    break;
                case ("toggle", Switch toggle) when IsEnabled(toggle):
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case ("pick", SfComboBox comboBox) when IsEnabled(comboBox) && IndexOf(argument, comboBox.Items.Select(comboBox.DisplayText).ToList()) is var choice && choice >= 0 && choice < comboBox.Items.Length:
                    comboBox.SelectedIndex = choice;
                    break;
                case ("pick", SelectableItemsView collectionView) when IsEnabled(collectionView) && IndexOf(argument, _listItems[collectionView].Select(i => i.Text).ToList()) is var row && row >= 0 && row < _listItems[collectionView].Count:
                    collectionView.SelectedItem = _listItems[collectionView][row].Item;
                    break;
                default:
                    Console.WriteLine($"Cannot {line} here. {Help}");
                    break;
            }
        }

        static int Number(List<object> targets, object target)
        {
            targets.Add(target);
            return targets.Count;
        }

        /// <summary>A view takes input only while it and every parent are enabled.</summary>
        static bool IsEnabled(Element element) =>
            element == null || (!(element is VisualElement visual) || visual.IsEnabled) && IsEnabled(element.Parent);

        static string Disabled(bool enabled) => enabled ? "" : " (disabled)";

        static string Hex(Color color) =>
            color.IsDefault ? "default" : $"#{(int)Math.Round(color.R * 255):X2}{(int)Math.Round(color.G * 255):X2}{(int)Math.Round(color.B * 255):X2}";

        /// <summary>An icon font glyph is shown by the name of its resource key.</summary>
        static string Icon(string text)
        {
            if (text?.Length != 1 || text[0] < '\uE000' || text[0] > '\uF8FF')
                return text;
            return Application.Current.Resources.Where(r => Equals(r.Value, text)).Select(r => $"({r.Key})").FirstOrDefault() ?? "(icon)";
        }
    }
}
