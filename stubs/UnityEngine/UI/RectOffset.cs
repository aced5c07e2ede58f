// Stand-in for UnityEngine.RectOffset: the four edge offsets a layout group pads by.
namespace UnityEngine
{
    public class RectOffset
    {
        public int left, right, top, bottom;
    }
}
