/*
 * An internal class with no members, declared alongside an import of Cloo.
 */
using Cloo;

namespace Milabex.DSP.Filters
{
    class OpenCLDFT
    {


    }
}
