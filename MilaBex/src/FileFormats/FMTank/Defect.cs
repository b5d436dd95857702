/*
 * Plain data record for one defect, with a parameterless constructor and no logic.
 */
using System.Drawing;
namespace MilaBex.FileFormats.FMTank
{
    public class Defect
    {
        public string Description;
        public int LossMFL;
        public bool Overrride;
        public Point Position;
        public int RemainingWall;

        public Defect() { }
    }
}
