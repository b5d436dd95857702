namespace ZENRITIX.Data.Model
{
    public enum MaterialType
    {
        Unknown = 1,
    }
}
