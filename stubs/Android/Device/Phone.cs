// Part of the device (stands in for the phone itself): runs the UI thread and reads the user's
// commands from stdin; after each change it prints the screen to stdout.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;

namespace Galnetro.Stubs.Phone
{
    public static class Phone
    {
        const int SettleMilliseconds = 100;
        static readonly ConcurrentQueue<string> Commands = new ConcurrentQueue<string>();
        static volatile bool _inputEnded;
        static DateTime _waitUntil;
        static string _waitText;

        /// <summary>Makes the calling thread the UI thread, runs start on it and then serves the
        /// commands until quit, the end of input or the last activity finishing.</summary>
        public static void Run(Action start)
        {
            var looper = new Looper();
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    Commands.Enqueue(line);
                    looper.Wake();
                }
                _inputEnded = true;
                looper.Wake();
            }) { IsBackground = true }.Start();

            looper.Post(start);
            var busy = DateTime.UtcNow;
            while (true)
            {
                if (Guarded(() => looper.RunOne()))
                {
                    Guarded(Screen.UpdatePages);
                    busy = DateTime.UtcNow;
                    continue;
                }
                Guarded(Screen.Refresh);
                if (Activities.Count == 0)
                    return;
                var now = DateTime.UtcNow;
                if (_waitUntil > now && (_waitText == null || !Screen.Last.Contains(_waitText)))
                {
                    looper.Wait(Math.Min(50, (int)(_waitUntil - now).TotalMilliseconds + 1));
                    continue;
                }
                if (_waitText != null && !Screen.Last.Contains(_waitText))
                    Screen.Print("wait: timeout " + _waitText);
                _waitText = null;
                _waitUntil = DateTime.MinValue;
                var settle = SettleMilliseconds - (int)(now - busy).TotalMilliseconds;
                if (settle > 0)
                {
                    looper.Wait(settle);
                    continue;
                }
                if (Commands.TryDequeue(out var command))
                {
                    if (!Guarded(() => Execute(command.Trim())))
                        return;
                    busy = DateTime.UtcNow;
                    continue;
                }
                if (_inputEnded)
                    return;
                looper.Wait(1000);
            }
        }

        /// <summary>Runs UI-thread work; what escapes it is printed as a crash and the device goes on.</summary>
        static bool Guarded(Func<bool> work)
        {
            try
            {
                return work();
            }
            catch (Exception e)
            {
                while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null)
                    e = e.InnerException;
                Screen.Print($"crash: {e.GetType().Name}: {Screen.OneLine(e.Message)}");
                foreach (var frame in (e.StackTrace ?? string.Empty).Split('\n').Take(4))
                    Screen.Print("crash: " + frame.Trim());
                // On Android an exception that escapes the UI thread ends the app's process; here
                // the crash is only printed, and returning true lets the loop go on.
                return true;
            }
        }

        static void Guarded(Action work) => Guarded(() => { work(); return true; });

        /// <summary>Runs one command; false for quit.</summary>
        static bool Execute(string command)
        {
            if (command.Length == 0 || command.StartsWith("#"))
                return true;
            Screen.Print("> " + command);
            var space = command.IndexOf(' ');
            var verb = space < 0 ? command : command.Substring(0, space);
            var arg = space < 0 ? string.Empty : command.Substring(space + 1).Trim();
            switch (verb)
            {
                case "quit":
                    return false;
                case "screen":
                    Screen.Print(Screen.Last);
                    break;
                case "sleep":
                    _waitUntil = DateTime.UtcNow.AddMilliseconds(int.TryParse(arg, out var ms) ? ms : 0);
                    break;
                case "wait":
                    var words = arg.Split(' ');
                    var seconds = 20.0;
                    if (words.Length > 1 && double.TryParse(words.Last(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var given))
                    {
                        seconds = given;
                        arg = string.Join(" ", words.Take(words.Length - 1));
                    }
                    _waitText = arg;
                    _waitUntil = DateTime.UtcNow.AddSeconds(seconds);
                    break;
                case "back":
                    if (Dialog.Top != null)
                        Dialog.Top.Cancel();
                    else
                        Activities.Top?.OnBackPressed();
                    break;
                case "answer":
                    if (Dialog.Top == null || !Dialog.Top.Answer(arg))
                        NotOnScreen(arg);
                    break;
                case "push":
                    CrossFirebasePushNotification.Implementation.RaiseNotificationReceived(new Dictionary<string, object> { ["tag"] = arg });
                    break;
                case "scan":
                    Scan(arg);
                    break;
                case "tap":
                case "type":
                case "check":
                    if (Dialog.Top != null)
                        Screen.Print("device: an alert is open, answer it first");
                    else if (Screen.TopPage is Page page)
                        Touch(verb, arg, page);
                    else
                        NotOnScreen(arg);
                    break;
                default:
                    Screen.Print("device: unknown command " + verb);
                    break;
            }
            return true;
        }

        static void NotOnScreen(string text) => Screen.Print($"device: no {text} on screen");

        static void Touch(string verb, string arg, Page page)
        {
            if (verb == "tap")
            {
                var target = Screen.FindTapTarget(page, arg);
                if (target == null)
                    NotOnScreen(arg);
                else if (!((VisualElement)target).IsEnabled)
                    Screen.Print($"device: {arg} is disabled");
                else if (target is IButtonController button)
                    button.SendClicked();
                else
                    foreach (var tap in ((View)target).GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        tap.SendTapped((View)target);
                return;
            }

            var items = Screen.Items(page);
            if (verb == "check")
            {
                var item = items.FirstOrDefault(i => (i.Kind == "check" || i.Kind == "switch") && Screen.Matches(i.Text, arg));
                if (item == null)
                    NotOnScreen(arg);
                else if (!((VisualElement)item.Element).IsEnabled)
                    Screen.Print($"device: {arg} is disabled");
                else if (item.Element is CheckBox checkBox)
                    checkBox.IsChecked = !checkBox.IsChecked;
                else if (item.Element is Switch toggle)
                    toggle.IsToggled = !toggle.IsToggled;
                else if (Screen.IsTappable(item.Element))
                    foreach (var tap in ((View)item.Element).GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        tap.SendTapped((View)item.Element);
                else
                {
                    var isChecked = item.Element.GetType().GetProperty("IsChecked");
                    isChecked.SetValue(item.Element, (isChecked.GetValue(item.Element) as bool?) != true);
                }
                return;
            }

            // type FIELD VALUE: the field is the longest placeholder or label-before that starts the argument.
            var fields = items.Where(i => i.Kind == "entry")
                .SelectMany(i => new[] { (name: i.Text, item: i), (name: i.LabelBefore, item: i) })
                .Where(f => !string.IsNullOrWhiteSpace(f.name)
                    && (string.Equals(arg, f.name.Trim(), StringComparison.OrdinalIgnoreCase) || arg.StartsWith(f.name.Trim() + " ", StringComparison.OrdinalIgnoreCase)))
                .OrderByDescending(f => f.name.Trim().Length)
                .ToList();
            if (fields.Count == 0)
            {
                NotOnScreen(arg);
                return;
            }
            var field = fields[0];
            var input = (InputView)field.item.Element;
            if (!input.IsEnabled || input.IsReadOnly)
            {
                Screen.Print($"device: {field.name} is disabled");
                return;
            }
            // A real keyboard changes the text one character at a time and raises Completed only
            // when the user presses the return key; here the whole value is set in one step, and
            // Completed is then sent.
            input.Text = arg.Substring(Math.Min(arg.Length, field.name.Trim().Length)).Trim();
            (input as IEntryController)?.SendCompleted();
            (input as IEditorController)?.SendCompleted();
        }

        /// <summary>What the camera sees while the scanner page is on top.</summary>
        static void Scan(string code)
        {
            var page = Screen.TopPage;
            var scan = page?.GetType().GetMethod("Scan", new[] { typeof(string) });
            if (scan == null || !HasScannerType(page.GetType()))
                Screen.Print("camera: no scanner open");
            else if (!ZXing.Net.Mobile.Forms.Android.Platform.IsInitialized)
                Screen.Print("camera: scanner platform not initialized");
            else if (string.Equals(Environment.GetEnvironmentVariable("GALNETRO_CAMERA"), "denied", StringComparison.OrdinalIgnoreCase))
                Screen.Print("camera: permission denied");
            else
                scan.Invoke(page, new object[] { code });
        }

        static bool HasScannerType(Type type)
        {
            for (; type != null; type = type.BaseType)
                if (type.FullName == "ZXing.Net.Mobile.Forms.ZXingScannerPage")
                    return true;
            return false;
        }
    }
}
