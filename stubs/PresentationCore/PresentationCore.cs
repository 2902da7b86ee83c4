// Stand-in for WPF's PresentationCore, for the tests under Mono only (Mono has no WPF).
// DAL's view-model classes keep fields of these two types; Mono cannot load such a class,
// nor scan DAL's types as Entity Framework does when it builds the model, unless the field
// types resolve. Nothing here draws: code that really uses WPF is not run under Mono.
namespace System.Windows.Media
{
    public class SolidColorBrush { }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage { }
}
