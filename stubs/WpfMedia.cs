// Stand-in for two WPF types of PresentationCore, which Mono does not have. The library only
// passes them through, so they are empty here. Matrix and Point come from Mono's WindowsBase.
namespace System.Windows.Media
{
    public struct Color
    {
    }

    public struct PixelFormat
    {
    }
}
