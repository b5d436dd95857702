/*
 * Holds a two-value window option enum, numbered explicitly zero and one.
 */
namespace FloormapVS
{
    public class EditSurface
    {
        public EditSurface()
        {
        }


        public enum DefectChange_WindowOption
        {


            SurfaceOrigin = 0, ProveUp = 1
        }
    }
}
