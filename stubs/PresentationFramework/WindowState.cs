// Stand-in for WPF's PresentationFramework under Mono, which has no WPF, for the tests alone: the
// program's settings classes name System.Windows.WindowState in their members, and Mono must
// resolve that type before it can load them. The program itself runs with the real framework.
namespace System.Windows
{
    public enum WindowState
    {
        Normal,
        Minimized,
        Maximized
    }
}
