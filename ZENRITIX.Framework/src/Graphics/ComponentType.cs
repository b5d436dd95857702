/*
 * Gives each component type a sequential Id and its own single-bit BigInteger flag. Sets of
 * component types can then be joined as bit masks, with no 64-type limit.
 */
using System.Diagnostics;
using System.Numerics;
using ZENRITIX.Framework.Graphics.Interface;

namespace ZENRITIX.Framework.Graphics
{
    [DebuggerDisplay("Id:{Id}, Bit:{Bit}")]
    public sealed partial class ComponentType
    {
        private static BigInteger nextBit;
        private static int nextId;

        static ComponentType()
        {
            nextBit = 1;
            nextId = 0;
        }

        /// <summary>
        /// Each new instance takes the next id and bit, then advances both. The first gets Id 0 and
        /// Bit 1, the second Id 1 and Bit 2, and the third Id 2 and Bit 4.
        /// </summary>
        internal ComponentType()
        {
            Id = nextId;
            Bit = nextBit;
            nextId++;
            nextBit <<= 1;
        }

        public int Id { get; private set; }
        public BigInteger Bit { get; private set; }
    }
}
