// Stand-in for the WPF Toolkit DatePicker: WPF's own DatePicker.
namespace Microsoft.Windows.Controls
{
    public class DatePicker : System.Windows.Controls.DatePicker
    {
    }

    /// <summary>The toolkit's date formats, handed on to WPF's own.</summary>
    public static class DatePickerFormat
    {
        public const System.Windows.Controls.DatePickerFormat Long = System.Windows.Controls.DatePickerFormat.Long;
        public const System.Windows.Controls.DatePickerFormat Short = System.Windows.Controls.DatePickerFormat.Short;
    }
}
