/*
 * Material kinds numbered from 1: Unknown is 1, Steel is 2.
 */
namespace ZENRITIX.Data.Model
{
    public enum MaterialType
    {
        Unknown = 1,
        Steel = 2,
    }
}
