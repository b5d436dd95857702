namespace ZENRITIX.Data.Model
{
    // Values as the prefab tool writes them: prefab entries 0, category folders 700 (ObjectType.Category).
    public enum PrefabListType
    {
        CriteriaList = 0,
        Category = 700
    }
}
