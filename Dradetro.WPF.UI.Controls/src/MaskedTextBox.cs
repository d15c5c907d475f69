namespace Dradetro.WPF.UI.Controls
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /*****************************************************************************/
    /// <summary>
    /// TextBox that keeps its text to a mask (e.g. "00:00" for a time): typed characters fill the
    /// free positions of the mask, the literals stay in place and free positions show '_'
    /// ("__:__"). Without a Mask it behaves as a plain TextBox.
    /// </summary>
    public class MaskedTextBox : TextBox
    {
        public static readonly DependencyProperty MaskProperty =
            DependencyProperty.Register("Mask", typeof(string), typeof(MaskedTextBox), new PropertyMetadata(null, OnMaskChanged));

        private MaskedTextProvider _provider;
        private bool _isUpdating;

        /***************************************************************************/
        /// <summary>
        /// The mask, in the MaskedTextProvider syntax ('0' a required digit, '9' an optional one,
        /// other characters literals).
        /// </summary>
        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        /***************************************************************************/
        private static void OnMaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MaskedTextBox box = (MaskedTextBox)d;
            string mask = (string)e.NewValue;
            box._provider = string.IsNullOrEmpty(mask) ? null : new MaskedTextProvider(mask);
            box.ShowMask(box.Text);
        }

        /***************************************************************************/
        /// <summary>
        /// Text set from code or by a binding is laid into the mask too; text that does not fit
        /// the mask is left as it was given.
        /// </summary>
        private void ShowMask(string text)
        {
            if (_provider == null || _isUpdating)
                return;

            _provider.Clear();
            if (!string.IsNullOrEmpty(text) && !_provider.Set(text))
                return;

            SetMaskedText(_provider.ToDisplayString(), SelectionStart);
        }

        /***************************************************************************/
        private void SetMaskedText(string text, int caret)
        {
            if (Text != text)
            {
                _isUpdating = true;
                Text = text;
                _isUpdating = false;
            }
            CaretIndex = System.Math.Min(caret, Text.Length);
        }

        /***************************************************************************/
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            ShowMask(Text);
            base.OnTextChanged(e);
        }

        /***************************************************************************/
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (_provider == null)
            {
                base.OnPreviewTextInput(e);
                return;
            }

            // Each typed character overwrites the next free position; a character the mask
            // refuses stops the input.
            e.Handled = true;
            if (IsReadOnly)
                return;

            int position = SelectionStart;
            if (SelectionLength > 0)
                _provider.RemoveAt(position, position + SelectionLength - 1);

            foreach (char c in e.Text)
            {
                int editPosition = _provider.FindEditPositionFrom(position, true);
                if (editPosition < 0 || !_provider.Replace(c, editPosition))
                    break;
                position = editPosition + 1;
            }

            SetMaskedText(_provider.ToDisplayString(), position);
        }

        /***************************************************************************/
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (_provider == null || (e.Key != Key.Back && e.Key != Key.Delete))
            {
                base.OnPreviewKeyDown(e);
                return;
            }

            // Deleting removes the characters of the selection, or the one before (Back) or
            // after (Delete) the caret; the ones after it move left.
            e.Handled = true;
            if (IsReadOnly)
                return;

            int start = SelectionStart;
            int end = start + SelectionLength - 1;
            if (SelectionLength == 0)
            {
                start = e.Key == Key.Back
                    ? _provider.FindEditPositionFrom(start - 1, false)
                    : _provider.FindEditPositionFrom(start, true);
                end = start;
            }

            if (start >= 0)
            {
                _provider.RemoveAt(start, end);
                SetMaskedText(_provider.ToDisplayString(), start);
            }
        }
    }
}
