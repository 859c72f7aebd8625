// Stand-in for three enums of the Extended WPF Toolkit (namespace Microsoft.Windows.Controls),
// which no registry here serves. The toolkit files under src/Microsoft use them; only the members
// they name are here.
namespace Microsoft.Windows.Controls
{
    public enum TimeFormat
    {
        Custom,
        ShortTime,
        LongTime
    }

    public enum DateTimeFormat
    {
        Custom,
        ShortTime,
        LongTime
    }

    public enum SpinDirection
    {
        Increase,
        Decrease
    }
}
