// Part of the device (stands in for Android's alert dialogs as Xamarin.Forms' Android platform shows
// them): page alerts, action sheets and prompts stay open on the screen until the user answers.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Galnetro.Stubs.Phone
{
    sealed class Dialog
    {
        readonly AlertArguments _alert;
        readonly ActionSheetArguments _sheet;
        readonly PromptArguments _prompt;

        Dialog(AlertArguments alert, ActionSheetArguments sheet, PromptArguments prompt)
        {
            _alert = alert;
            _sheet = sheet;
            _prompt = prompt;
            Value = prompt?.InitialValue ?? string.Empty;
        }

        public static readonly List<Dialog> Open = new List<Dialog>();

        public static void Subscribe()
        {
            var subscriber = new object();
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) => Open.Add(new Dialog(args, null, null)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) => Open.Add(new Dialog(null, args, null)));
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, args) => Open.Add(new Dialog(null, null, args)));
        }

        public static Dialog Top => Open.LastOrDefault();

        /// <summary>The text typed into a prompt.</summary>
        public string Value { get; set; }

        /// <summary>What a prompt's field is called on the screen.</summary>
        public string FieldName => _prompt == null ? null : _prompt.Placeholder ?? _prompt.Title;

        IEnumerable<string> Buttons => _alert != null ? new[] { _alert.Accept, _alert.Cancel }
            : _sheet != null ? _sheet.Buttons.Concat(new[] { _sheet.Destruction, _sheet.Cancel })
            : new[] { _prompt.Accept, _prompt.Cancel };

        public string Line
        {
            get
            {
                var parts = new List<string> { _alert?.Title ?? _sheet?.Title ?? _prompt.Title };
                if (_sheet == null)
                    parts.Add(_alert?.Message ?? _prompt.Message);
                if (_prompt != null)
                    parts.Add($"{_prompt.Placeholder} = {Value}");
                parts.Add(string.Join(" ", Buttons.Where(b => b != null).Select(b => $"[{b}]")));
                return "alert: " + Screen.OneLine(string.Join(" | ", parts));
            }
        }

        /// <summary>Presses BUTTON; false when the dialog has no such button.</summary>
        public bool Answer(string button)
        {
            var pressed = Buttons.FirstOrDefault(b => b != null && string.Equals(b, button, StringComparison.OrdinalIgnoreCase));
            if (pressed == null)
                return false;
            Open.Remove(this);
            if (_alert != null)
                _alert.SetResult(pressed == _alert.Accept);
            else if (_sheet != null)
                _sheet.SetResult(pressed);
            else
                _prompt.SetResult(pressed == _prompt.Accept ? Value : null);
            return true;
        }

        /// <summary>The back key dismisses the dialog as its cancel button does.</summary>
        public void Cancel()
        {
            Open.Remove(this);
            if (_alert != null)
                _alert.SetResult(false);
            else if (_sheet != null)
                _sheet.SetResult(_sheet.Cancel);
            else
                _prompt.SetResult(null);
        }
    }
}
