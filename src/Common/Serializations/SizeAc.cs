/*
 * Holds an integer width and height; the parameterless constructor leaves both zero.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations
{
    public class SizeAc
    {
        public int Height;
        public int Width;

        public SizeAc()
        {
        }

        public SizeAc(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }
}
