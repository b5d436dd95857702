namespace ZENRITIX.Data.Model
{
    public enum TagGroup
    {
        System = 1,
        User = 2,
        Diconde = 10
    }
}
