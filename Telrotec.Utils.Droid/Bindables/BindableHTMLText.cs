/*
 * Renders a string as HTML into a TextView whenever Text is set. The view is fetched through the
 * supplied delegate on each set, and the parsed markup is applied as a spannable buffer.
 */
using System;
using Android.Text;
using Android.Widget;
using Java.Lang;
using static Android.Text.Html;


namespace Telrotec.Utils.Droid.Bindables
{
    public class BindableHTMLText
    {
        private readonly Func<TextView> _textView;
        private string _text;

        public BindableHTMLText(Func<TextView> textView)
        {
            _textView = textView;
        }

        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                SetState(value);
            }
        }

        private void SetState(string value)
        {
            var element = _textView.Invoke();
            var text = GetHtmlText(value);
            element.SetText(text, TextView.BufferType.Spannable);
        }

        private ICharSequence GetHtmlText(string value)
        {
            // From API 24 the overload that takes a mode is used, in legacy mode; older versions
            // only offer the one-argument overload.
            if (Utils.IsMinimumAndroidVersion(24))
            {
                return FromHtml(value, FromHtmlOptions.ModeLegacy);
            }

            return FromHtml(value);
        }
    }
}
